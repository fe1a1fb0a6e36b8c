/*
 * Waits until no character-reveal or business-sparkle sequence is running. It then raises the
 * reward tracker's layer with ElevateRewardLayer(true) and dims around the tracker.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Event Tracker")]
	public class DimEventTracker : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			// The map screen and goal display are read once, before the wait. The loop re-reads
			// only the sequence flags.
			var mapScreen = ScreenManager.instance.mapScreen;
			var goalDisplay = mapScreen.goalDisplay;
			while (ScreenManager.instance.inCharacterRevealSequence || ScreenManager.instance.inBusinessSparkleSequence || ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive())
			{
				yield return null;
			}
			var dimScreenScript = DimScreen.GetOrCreateDimScreen();
			goalDisplay.rewardTracker.ElevateRewardLayer(true);
			yield return dimScreenScript.createDuplicateAndSetDim(goalDisplay.rewardTracker.gameObject);
			yield break;
		}
	}
}
