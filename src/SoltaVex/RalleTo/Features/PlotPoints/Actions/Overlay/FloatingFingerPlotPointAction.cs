/*
 * Abstract base that holds the inspector settings shared by the floating-finger actions: finger
 * state, x and y values and a flip flag, which subclasses pass to FloatingFinger.Setup.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	public abstract class FloatingFingerPlotPointAction : PlotPointAction
	{
		#region PRIVATE MEMBER VARIABLES

		[Header("Finger State")]
		[SerializeField]
		protected FloatingFingerState _fingerState;

		[Header("x")]
		[SerializeField]
		protected float _x;

		[Header("y")]
		[SerializeField]
		protected float _y;

		[Header("Flip")]
		[SerializeField]
		protected bool _flip;

		#endregion
	}
}
