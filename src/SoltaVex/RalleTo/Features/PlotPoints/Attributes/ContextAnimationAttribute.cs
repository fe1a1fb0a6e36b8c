/*
 * Empty PropertyAttribute that marks animation fields, as on PlayAnimationState.
 */
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Attributes
{
	public class ContextAnimationAttribute : PropertyAttribute { }
}
