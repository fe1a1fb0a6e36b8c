/*
 * Holds the sequence, with taps blocked, until the goal service reports that a goal is ready, then
 * unsubscribes.
 */
using System;
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;


namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Goal Complete")]
	public class WaitForGoalComplete : PlotPointAction
	{
		#region Public methods
		/// <summary>
		/// This empty override keeps the base preview from running anything.
		/// </summary>
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			// Do nothing, only after becomes ready does this plot point start 
		}

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			Action<GoalTargetData> listener = null;
			bool complete = false;
			// The goal that became ready is not checked, so the first ready event for any goal
			// ends the wait.
			listener = (GoalTargetData goalTargetData) =>
			{
				plotPoint.ignoreTaps = false;
				complete = true;
				GoalService.instance.onGoalReady -= listener;
			};
			GoalService.instance.onGoalReady += listener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
