namespace SoltaVex.Core
{
	/// <summary>
	/// A condition with no arguments, checked again each time it is called.
	/// </summary>
	public delegate bool Predicate();
}
