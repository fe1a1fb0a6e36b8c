namespace SoltaVex.GenericStore
{
	/// <summary>
	/// The parts of the save, each a root object of its own (see GenericStore.GetRootNodeNameByCategory).
	/// </summary>
	public enum Category
	{
		User,
		PermanentProgression,
		EventProgression
	}
}
