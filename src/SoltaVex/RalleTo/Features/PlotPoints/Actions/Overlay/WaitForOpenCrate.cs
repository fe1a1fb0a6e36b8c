/*
 * Holds the sequence, with taps blocked, until the user data raises a crate-opened event for any
 * crate type, then unsubscribes and continues.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Open Crate")]
	public class WaitForOpenCrate : PlotPointAction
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
				UserData.current.onCrateOpened -= listener;
			};
			UserData.current.onCrateOpened += listener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
