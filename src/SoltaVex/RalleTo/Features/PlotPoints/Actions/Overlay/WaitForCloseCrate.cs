/*
 * Holds the sequence, with taps blocked, until the user data raises a crate-closed event for any
 * crate type, then unsubscribes and lets the sequence continue.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Close Crate")]
	public class WaitForCloseCrate : PlotPointAction
	{
		#region Public Methods
		/// <summary>
		/// This empty override keeps the base preview from running anything.
		/// </summary>
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			// Do nothing, only after becomes ready does this plot point work
		}

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			Action<CrateType> listener = null;
			bool complete = false;
			listener = (CrateType crateType) =>
			{
				plotPoint.ignoreTaps = false;
				complete = true;
				UserData.current.onCrateClosed -= listener;
			};
			UserData.current.onCrateClosed += listener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
