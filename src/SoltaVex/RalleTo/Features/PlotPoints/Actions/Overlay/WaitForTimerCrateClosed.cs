/*
 * Guides the player through a timer trunk. While it waits for the timer crate to close, error
 * dialogs are hidden and failed opens are forced through; both changes are undone when the crate
 * closes.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Timer Trunk Closed")]
	public class WaitForTimerCrateClosed : PlotPointAction
	{
		#region Public Methods
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			// Do nothing, only after becomes ready does this plot point work
		}

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			Action<CrateType> crateClosedListener = null;
			Action<TimerTrunkCard, TimerTrunkCard.OpenResult> timerTrunkCardPressedListener = null;
			bool complete = false;

			// This static flag is shared by all trunk cards and is set back to true only when the
			// timer crate closes.
			TimerTrunkCard.showErrorDialogs = false;

			timerTrunkCardPressedListener = (TimerTrunkCard card, TimerTrunkCard.OpenResult result) =>
			{
				// Cooldown, clock and connection failures force the trunk open so the guided step
				// cannot stall. A successful open needs no extra handling.
				switch (result)
				{
					case TimerTrunkCard.OpenResult.Cooldown:
					case TimerTrunkCard.OpenResult.ClockError:
					case TimerTrunkCard.OpenResult.ConnectionError:
						card.ForceOpenTrunk();
					break;
					case TimerTrunkCard.OpenResult.Success:
					break;
				}
			};

			crateClosedListener = (CrateType crateType) =>
			{
				// Closing a crate of any other type is ignored, and both listeners stay attached.
				if (crateType == CrateType.Timer)
				{
					plotPoint.ignoreTaps = false;
					complete = true;
					TimerTrunkCard.showErrorDialogs = true;
					UserData.current.onCrateClosed -= crateClosedListener;
					TimerTrunkCard.OnTimerTrunkCardPressed -= timerTrunkCardPressedListener;
				}
			};
			UserData.current.onCrateClosed += crateClosedListener;
			TimerTrunkCard.OnTimerTrunkCardPressed += timerTrunkCardPressedListener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
