/*
 * Immediately dims around the map screen's event button container through
 * createDuplicateAndSetDim, with no wait for screen state and no checks.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Event Button")]
	public class DimEventButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			var dimScreenScript = DimScreen.GetOrCreateDimScreen();
			yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.mapScreen.eventButtonContainer.gameObject);
			yield break;
		}
	}
}
