namespace SoltaVex.GenericStore
{
	/// <summary>
	/// Which store services a load or save goes through.
	/// </summary>
	public enum StoreServiceType
	{
		Both,
		Local,
		Remote
	}
}
