/*
 * Plot-point action that makes one currency bar, or all three, glow and holds the plot point until
 * one of them is interacted with. Instead of a Button listener it hands StopGlow to each bar's
 * SetInteractionOverride, and after the wait it passes null to the same bars to clear it. Bars
 * come from HudManager, or from the DimScreen's GetOriginal…BarPrefab methods when a dim screen is
 * active. StopGlow is created before the bars are looked up but captures the three prefab
 * variables, so it sees the values the switch assigns.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Currency Bar")]
    public class HighlightCurrencyBar : PlotPointAction
    {
        /// <summary>
        /// Chooses the switch case. All fills all three prefab variables, and each single case
        /// fills only currencyBarPrefab.
        /// </summary>
        [SerializeField] CurrencyBars _currencyBar = default;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject currencyBarPrefab = null;
            GameObject currencyBarPrefab2 = null;
            GameObject currencyBarPrefab3 = null;

            // One variable is shared by all bars. After the glow setup it holds the last Animator
            // assigned, so StopGlow looks up each bar's Animator itself to send "Normal".
            Animator animator = null;

            bool complete = false;
            // The delegate reads the three variables when it runs, not when it is created, and
            // skips null slots, so in single-bar mode only one animator is sent Normal.
            System.Action StopGlow = delegate ()
            {
                foreach(GameObject bar in new[] { currencyBarPrefab, currencyBarPrefab2, currencyBarPrefab3 })
                {
                    Animator barAnimator = bar != null ? bar.GetComponent<Animator>() : null;
                    if(null != barAnimator)
                        barAnimator.SetTrigger("Normal");
                }
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            // With a dim screen, each case asks the DimScreen for the original bar, so the
            // override is set on the same object that the cleanup switch later clears.
            switch(_currencyBar)
            {
                case CurrencyBars.CashBar:
                    if(PlotPointDialog.dimScreen == null)
                        currencyBarPrefab = HudManager.instance.cashBar.gameObject;
                    else
                    {
                        DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                        currencyBarPrefab = dimScreen.GetOriginalCashBarPrefab();
                    }

                    // SetInteractionOverride takes a System.Action, which is why StopGlow is
                    // declared as Action and not as UnityAction.
                    currencyBarPrefab.GetComponent<CashBar>().SetInteractionOverride(StopGlow);
                    break;
                case CurrencyBars.LiquorBar:
                    if(PlotPointDialog.dimScreen == null)
                        currencyBarPrefab = HudManager.instance.liquorBar.gameObject;
                    else
                    {
                        DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                        currencyBarPrefab = dimScreen.GetOriginalLiquorsBarPrefab();
                    }

                    currencyBarPrefab.GetComponent<LiquorsBar>().SetInteractionOverride(StopGlow);
                    break;
                case CurrencyBars.HashCoinsBar:
                    if(PlotPointDialog.dimScreen == null)
                        currencyBarPrefab = HudManager.instance.hashCoinBar.gameObject;
                    else
                    {
                        DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                        currencyBarPrefab = dimScreen.GetOriginalHashCoinBarPrefab();
                    }

                    currencyBarPrefab.GetComponent<HashCoinBar>().SetInteractionOverride(StopGlow);
                    break;
                // The same StopGlow goes to all three bars here, so interacting with any one of
                // them ends the highlight and resets all three animators.
                case CurrencyBars.All:
                    if(PlotPointDialog.dimScreen == null)
                    {
                        currencyBarPrefab = HudManager.instance.cashBar.gameObject;
                        currencyBarPrefab2 = HudManager.instance.liquorBar.gameObject;
                        currencyBarPrefab3 = HudManager.instance.hashCoinBar.gameObject;
                    }
                    else
                    {
                        DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                        currencyBarPrefab = dimScreen.GetOriginalCashBarPrefab();
                        currencyBarPrefab2 = dimScreen.GetOriginalLiquorsBarPrefab();
                        currencyBarPrefab3 = dimScreen.GetOriginalHashCoinBarPrefab();
                    }

                    currencyBarPrefab.GetComponent<CashBar>().SetInteractionOverride(StopGlow);
                    currencyBarPrefab2.GetComponent<LiquorsBar>().SetInteractionOverride(StopGlow);
                    currencyBarPrefab3.GetComponent<HashCoinBar>().SetInteractionOverride(StopGlow);
                    break;
            }

            // Glow starts only after the switch, and a bar without an Animator is skipped. Every
            // case of the switch sets currencyBarPrefab, so only the second and third variables
            // are null-checked.
            animator = currencyBarPrefab.GetComponent<Animator>();
            if(null != animator)
                animator.SetTrigger("Glowing");

            if(null != currencyBarPrefab2)
            {
                animator = currencyBarPrefab2.GetComponent<Animator>();
                if(null != animator)
                    animator.SetTrigger("Glowing");
            }

            if(null != currencyBarPrefab3)
            {
                animator = currencyBarPrefab3.GetComponent<Animator>();
                if(null != animator)
                    animator.SetTrigger("Glowing");
            }

            // ignoreTaps is set only after every glow has started, and StopGlow clears it again.
            plotPoint.ignoreTaps = true;

            // Polls each frame with no timeout until a bar interaction runs StopGlow.
            while(!complete)
            {
                yield return null;
            }

            // Mirrors the setup switch on the same _currencyBar value, so each override that was
            // set is cleared with null. The two switches must stay in step, or a bar keeps calling
            // a finished StopGlow.
            switch(_currencyBar)
            {
                case CurrencyBars.CashBar:
                    currencyBarPrefab.GetComponent<CashBar>().SetInteractionOverride(null);
                    break;
                case CurrencyBars.LiquorBar:
                    currencyBarPrefab.GetComponent<LiquorsBar>().SetInteractionOverride(null);
                    break;
                case CurrencyBars.HashCoinsBar:
                    currencyBarPrefab.GetComponent<HashCoinBar>().SetInteractionOverride(null);
                    break;
                case CurrencyBars.All:
                    currencyBarPrefab.GetComponent<CashBar>().SetInteractionOverride(null);
                    currencyBarPrefab2.GetComponent<LiquorsBar>().SetInteractionOverride(null);
                    currencyBarPrefab3.GetComponent<HashCoinBar>().SetInteractionOverride(null);
                    break;
            }

            if(PlotPointDialog.dimScreen != null)
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreen.removeDim();
            }

            if(PlotPointDialog.floatingFinger != null)
            {
                Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
