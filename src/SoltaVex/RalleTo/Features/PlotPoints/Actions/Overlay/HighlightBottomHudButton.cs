/*
 * Plot-point action that picks one bottom HUD button from the serialized _bottomHudButton choice,
 * makes it glow and holds the plot point until it is clicked. When PlotPointDialog.dimScreen
 * exists, the target comes from DimScreen.GetOriginalBottomHudButtonPrefab for the matching
 * ScreenID instead of from HudManager, so the listener goes on the object the dim screen returns.
 * The wait, the listener removal and the cleanup of the dim and the finger follow the same order
 * as the other highlight actions.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Bottom Hud Button")]
    public class HighlightBottomHudButton : PlotPointAction
    {
        /// <summary>
        /// Selects which switch case below supplies the button, and is set in the inspector.
        /// </summary>
        [SerializeField] BottomHudButtons _bottomHudButton = default;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;

            // Each case follows one pattern: with no dim screen it uses the live HudManager
            // button, otherwise it asks the DimScreen for the original button of the matching
            // screen, e.g. StoreScreenButton maps to ScreenID.Store.
            switch(_bottomHudButton)
            {
                case BottomHudButtons.BusinessUpgradeScreenButton:
                    if(PlotPointDialog.dimScreen == null)
                        buttonPrefab = HudManager.instance.businessScreenButton;
                    else
                    {
                        DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                        buttonPrefab = dimScreen.GetOriginalBottomHudButtonPrefab(ScreenID.BusinessUpgrade);
                    }
                    
                    break;
                case BottomHudButtons.CharacterUpgradeScreenButton:
                    if(PlotPointDialog.dimScreen == null)
                        buttonPrefab = HudManager.instance.characterScreenButton;
                    else
                    {
                        DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                        buttonPrefab = dimScreen.GetOriginalBottomHudButtonPrefab(ScreenID.Character);
                    }
                    
                    break;
                case BottomHudButtons.StoreScreenButton:
                    if(PlotPointDialog.dimScreen == null)
                        buttonPrefab = HudManager.instance.storeScreenButton;
                    else
                    {
                        DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                        buttonPrefab = dimScreen.GetOriginalBottomHudButtonPrefab(ScreenID.Store);
                    }
                    
                    break;
            }

            // Button and Animator are read from the same GameObject, so the chosen object must
            // carry both components.
            Button button = buttonPrefab.GetComponent<Button>();
            Animator animator = buttonPrefab.GetComponent<Animator>();

            bool complete = false;
            UnityEngine.Events.UnityAction StopGlow = delegate ()
            {
                animator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            animator.SetTrigger("Glowing");
            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);

            // Polls once per frame until StopGlow sets complete, with no timeout, so the plot
            // point stays here until the button is clicked.
            while(!complete)
            {
                yield return null;
            }

            // Unity's overloaded null comparison also treats a destroyed Button as null, so a
            // button destroyed during the wait is skipped here.
            if(button != null)
            {
                button.onClick.RemoveListener(StopGlow);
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
