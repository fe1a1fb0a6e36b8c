/*
 * Immediately dims around the map screen's multiplier button through createDuplicateAndSetDim,
 * without waiting for any screen state or checking that the button exists.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Multiplier Button")]
	public class DimMultiplierButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			var dimScreenScript = DimScreen.GetOrCreateDimScreen();
			yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.mapScreen.multiplierButton.gameObject);
			yield break;
		}
	}
}
