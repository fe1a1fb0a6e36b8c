/*
 * Waits until the selected screen is current and reports canInteract, then highlights that
 * screen's close button and waits for the player to click it. The serialized _screenID picks
 * business upgrade, store or character, in both the waiting switch and the button switch. Without
 * a dim overlay the screen's own closeButton is used. With one, DimScreen supplies the original
 * close button prefab for the matching ScreenID. The click clears ignoreTaps and ends the
 * per-frame wait, and cleanup removes the listener, dim and floating finger.
 */
using UnityEngine.Serialization;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Screen Close Button")]
    public class HighlightScreenCloseButton : PlotPointAction
    {
        /// <summary>
        /// Each switch maps this to a ScreenID: BusinessUpgradeScreen to BusinessUpgrade,
        /// StoreScreen to Store and CharacterScreen to Character.
        /// </summary>
        [SerializeField] private ActionableCloseButtonScreens _screenID;

        public HighlightScreenCloseButton()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            bool canInteract = false;
            // canInteract is updated only while the matching screen is current, so the loop keeps
            // yielding while any other screen is shown. Once it is true, the loop exits and the
            // flag is not checked again.
            while (!canInteract)
            {
                switch (_screenID)
                {
                    case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                        if (ScreenManager.instance.currentScreenID == ScreenID.BusinessUpgrade)
                        {
                            canInteract = ScreenManager.instance.businessUpgradeScreen.canInteract;
                        }
                        break;
                    case ActionableCloseButtonScreens.StoreScreen:
                        if(ScreenManager.instance.currentScreenID == ScreenID.Store)
                        {
                            canInteract = ScreenManager.instance.storeScreen.canInteract;
                        }
                        break;
                    case ActionableCloseButtonScreens.CharacterScreen:
                        if(ScreenManager.instance.currentScreenID == ScreenID.Character)
                        {
                            canInteract = ScreenManager.instance.characterScreen.canInteract;
                        }
                        break;

                }
                // Yielding after each check lets a frame pass between polls, so the loop waits
                // instead of spinning.
                yield return null;
            }

            GameObject buttonPrefab = null;
            UnityEngine.UI.Button button = null;
            // The button is chosen by the same _screenID, not by whichever screen is current now.
            switch (_screenID)
            {
                case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        button = ScreenManager.instance.businessUpgradeScreen.closeButton;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dimScreen.GetOriginalScreenCloseButtonPrefab(ScreenID.BusinessUpgrade);
                        button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                    }
                    break;
                case ActionableCloseButtonScreens.StoreScreen:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        button = ScreenManager.instance.storeScreen.closeButton;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dimScreen.GetOriginalScreenCloseButtonPrefab(ScreenID.Store);
                        button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                    }
                    break;
                case ActionableCloseButtonScreens.CharacterScreen:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        button = ScreenManager.instance.characterScreen.closeButton;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dimScreen.GetOriginalScreenCloseButtonPrefab(ScreenID.Character);
                        button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                    }
                    break;
            }

            Animator animator = null;

            // A null button skips the highlight entirely. ignoreTaps is left as it was and no
            // cleanup runs.
            if (button != null)
            {
                bool complete = false;

                // The click only clears ignoreTaps and ends the wait. No Normal trigger is set, so
                // the animator keeps its Glowing trigger.
                UnityEngine.Events.UnityAction StopGlow = () =>
                { plotPoint.ignoreTaps = false; complete = true; };

                animator = button.gameObject.GetComponent("Animator") as Animator;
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
                // The dim and the floating finger are removed only after the click, and only
                // inside this branch.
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
        }
    }
}
