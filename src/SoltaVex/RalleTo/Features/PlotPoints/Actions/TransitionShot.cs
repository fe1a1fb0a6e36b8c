/*
 * Asks the plot point delegate to move to a named shot using the chosen transition, time and
 * custom curve, and runs whatever enumerator the delegate returns.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[PlotPointListedAction]
	public class TransitionShot : PlotPointAction
	{
		#region Variables
		[SerializeField, ContextShot]
		private string _shot;
		[SerializeField]
		private ShotTransition _transition;
		[SerializeField]
		private AnimationCurve _customCurve;
		/// <summary>
		/// Defaults to half a second.
		/// </summary>
		[SerializeField]
		private float _transitionTime = 0.5f;
		#endregion

		#region PlotPointAction Functions
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			return plotPoint.TransitionShot(_shot, _transition, _transitionTime, _customCurve);
		}
		#endregion
	}
}
