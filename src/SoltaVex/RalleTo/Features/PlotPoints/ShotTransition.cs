namespace SoltaVex.RalleTo.Features.PlotPoints
{
	/// <summary>
	/// How a plot point moves its template to another shot: Cut jumps there at once, Pan eases
	/// in and out over the transition time, Custom follows the action's own curve.
	/// </summary>
	public enum ShotTransition
	{
		Cut,
		Pan,
		Custom
	}
}
