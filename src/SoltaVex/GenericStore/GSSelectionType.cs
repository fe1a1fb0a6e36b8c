namespace SoltaVex.GenericStore
{
	/// <summary>
	/// Which copy of the save a load should keep: the backend's, the device's, not decided yet, or
	/// unknown (no answer).
	/// </summary>
	public enum GSSelectionType
	{
		UNKNOWN,
		UNDECIDED,
		REMOTE,
		LOCAL
	}
}
