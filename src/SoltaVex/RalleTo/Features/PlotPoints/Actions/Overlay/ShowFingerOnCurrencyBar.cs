/*
 * Attaches the shared floating finger to one HUD currency bar chosen in the inspector, completing
 * within a single frame. For each bar, the HUD manager's live bar is used when no dim screen
 * exists, and the DimScreen component's matching lookup is used otherwise.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Currency Bar")]
    public class ShowFingerOnCurrencyBar : FloatingFingerPlotPointAction
    {
        /// <summary>
        /// Selects which bar is targeted. All points the finger at the cash bar, the same target as
        /// CashBar.
        /// </summary>
        [Header("Currency Bar"), SerializeField]
        CurrencyBars _currencyBar = CurrencyBars.CashBar;

        /// <summary>
        /// Kept on the instance between runs, so a _currencyBar value matched by no case leaves
        /// whatever an earlier run stored here, or null on a first run.
        /// </summary>
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Each case makes the same choice: a null dim screen means the HUD bar itself,
            // otherwise the DimScreen component's method for that bar is called.
            switch (_currencyBar)
            {
                case CurrencyBars.CashBar:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        _parentContainer = HudManager.instance.cashBar.transform;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        _parentContainer = dimScreen.GetOriginalCashBarPrefab().transform;
                    }
                    break;
                case CurrencyBars.LiquorBar:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        _parentContainer = HudManager.instance.liquorBar.transform;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        _parentContainer = dimScreen.GetOriginalLiquorsBarPrefab().transform;
                    }
                    break;
                case CurrencyBars.HashCoinsBar:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        _parentContainer = HudManager.instance.hashCoinBar.transform;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        _parentContainer = dimScreen.GetOriginalHashCoinBarPrefab().transform;
                    }
                    break;
                // Uses exactly the CashBar targets, and no other bar is considered for All.
                case CurrencyBars.All:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        _parentContainer = HudManager.instance.cashBar.transform;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        _parentContainer = dimScreen.GetOriginalCashBarPrefab().transform;
                    }
                    break;
            }

            // Skips the finger when no container was found or it has been destroyed.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            // Ends the coroutine without waiting a frame, so everything above runs on the first
            // MoveNext.
            yield break;
        }
    }//end of ShowFingerOnCurrencyBar
}//end of namespace
