/*
 * Highlights the HUD's promo attract button and waits for a click, but only while PromoService
 * reports an active promo; otherwise the action ends at once. Without a dim overlay the Button is
 * on the live promoAttractButton's container. With one, DimScreen supplies the original promo
 * prefab, and the Button is on the container of its PromoAttract. Glowing marks the button. A
 * click sets Normal, clears ignoreTaps and ends the per-frame wait, then the listener, dim and
 * floating finger are removed.
 */
namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;
    using RalleTo;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Promo Button")]
    public class HighlightPromoButton : PlotPointAction
    {
        public HighlightPromoButton()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonparent = null;
            GameObject buttonPrefab = null;
            UnityEngine.UI.Button button = null;
            Animator animator = null;
            bool complete = false;

            UnityEngine.Events.UnityAction StopGlow = () =>
            {
                animator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            // The promo check happens once, at the start. If the promo is inactive, ignoreTaps is
            // never set and there is nothing to clean up.
            if (PromoService.instance.IsPromoActive())
            {
                if (PlotPointDialog.dimScreen == null)
                {
                    button = HudManager.instance.promoAttractButton.container.GetComponent<UnityEngine.UI.Button>();
                }
                else
                {
                    var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    buttonparent = dimScreen.GetOriginalPromoButtonPrefab();

                    // The original prefab is the PromoAttract parent, so the Button is found on
                    // its container object, which matches the live path.
                    PromoAttract promoAttractObject = buttonparent.GetComponent<PromoAttract>();
                    buttonPrefab = promoAttractObject.container;
                    button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                }

                animator = button.GetComponent("Animator") as Animator;
                animator.SetTrigger("Glowing");

                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);

                while (!complete)
                {
                    yield return null;
                }

                if (button != null)
                {
                    button.onClick.RemoveListener(StopGlow);
                }

                if (PlotPointDialog.dimScreen != null)
                {
                    var dimScreenRemove = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dimScreenRemove.removeDim();
                }

                if (PlotPointDialog.floatingFinger != null)
                {
                    UnityEngine.Object.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
            else
            {
                // Ending here completes the coroutine without yielding any frames.
                yield break;
            }
        }
    }
}
