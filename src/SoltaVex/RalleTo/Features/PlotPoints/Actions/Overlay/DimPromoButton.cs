/*
 * Waits until the map screen is current and no reveal or sparkle sequence is running. It then dims
 * around the HUD's promo attract button only if PromoService has an active promo.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Promo Button")]
	public class DimPromoButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			while (ScreenManager.instance.currentScreenID != ScreenID.Map || ScreenManager.instance.inCharacterRevealSequence || ScreenManager.instance.inBusinessSparkleSequence || ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive())
			{
				yield return null;
			}

			// The promo is checked once, after the wait, so a promo that starts later is not
			// picked up by this run.
			if (PromoService.instance.GetActivePromo() != null)
			{
				var dimScreenScript = DimScreen.GetOrCreateDimScreen();
				yield return dimScreenScript.createDuplicateAndSetDim(HudManager.instance.promoAttractButton.gameObject);
			}

			yield break;
		}
	}
}
