/*
 * Attaches the shared floating finger to the promo button only while PromoService reports an
 * active promo; otherwise the action does nothing. The button comes from the HUD's promo attract
 * button container, or from the DimScreen component while a dim screen exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using SoltaVex.Services;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Promo Button")]
    public class ShowFingerOnPromoButton : FloatingFingerPlotPointAction
    {

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject promoButton = null;

            //If the current promo is active
            if (PromoService.instance.IsPromoActive())
            {
                //Determine which type of button to finger
                if (PlotPointDialog.dimScreen == null)
                {
                    // In this branch, the container of the promo attract button, not the button
                    // component itself, becomes the finger's parent.
                    _parentContainer = HudManager.instance.promoAttractButton.container.transform;
                }
                else
                {
                    var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    promoButton = dimScreen.GetOriginalPromoButtonPrefab();
                    _parentContainer = promoButton.transform;
                }

                // This is false for null or destroyed Transforms, which skips setup.
                if (_parentContainer)
                {
                    //Find or Create the floating finger
                    FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                    //Setup the floating finger
                    floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
                }
            }

            // Ends without waiting a frame, and an inactive promo reaches here directly.
            yield break;
        }
    }//end of ShowFingerOnPromoButton

}//end of namespace
