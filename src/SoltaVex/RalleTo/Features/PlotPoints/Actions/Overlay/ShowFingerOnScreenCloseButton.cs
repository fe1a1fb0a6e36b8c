/*
 * Attaches the shared floating finger to the close button of the business upgrade, store or
 * character screen chosen in the inspector. It first polls once per frame until the chosen screen
 * is current and reports canInteract. Only then does it read that screen's closeButton.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Screen Close Button")]
    public class ShowFingerOnScreenCloseButton : FloatingFingerPlotPointAction
    {
        //Exposed attributes
        [SerializeField]
        private ActionableCloseButtonScreens _screenID = ActionableCloseButtonScreens.BusinessUpgradeScreen;

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            bool canInteract = false;

            // canInteract is read only while the chosen screen is current. If another screen is
            // shown, it stays false and the loop waits another frame.
            while (!canInteract)
            {
                // A value outside these three cases never sets canInteract, so the loop keeps
                // waiting.
                switch (_screenID)
                {
                    case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                        if (ScreenManager.instance.currentScreenID == ScreenID.BusinessUpgrade)
                        {
                            canInteract = ScreenManager.instance.businessUpgradeScreen.canInteract;
                        }
                        break;
                    case ActionableCloseButtonScreens.StoreScreen:
                        if (ScreenManager.instance.currentScreenID == ScreenID.Store)
                        {
                            canInteract = ScreenManager.instance.storeScreen.canInteract;
                        }
                        break;
                    case ActionableCloseButtonScreens.CharacterScreen:
                        if (ScreenManager.instance.currentScreenID == ScreenID.Character)
                        {
                            canInteract = ScreenManager.instance.characterScreen.canInteract;
                        }
                        break;
                }

                // The frame is yielded even once canInteract turns true, so the finger appears on
                // the following frame.
                yield return null;
            }

            //for both cases above.
            switch(_screenID)
            {
                // Each value maps to one ScreenManager screen: BusinessUpgradeScreen to
                // businessUpgradeScreen, StoreScreen to storeScreen, CharacterScreen to
                // characterScreen. The button always comes from the live screen, with no dim
                // screen lookup.
                case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                    _parentContainer = ScreenManager.instance.businessUpgradeScreen.closeButton.transform;
                    break;
                case ActionableCloseButtonScreens.StoreScreen:
                    _parentContainer = ScreenManager.instance.storeScreen.closeButton.transform;
                    break;
                case ActionableCloseButtonScreens.CharacterScreen:
                    _parentContainer = ScreenManager.instance.characterScreen.closeButton.transform;
                    break;
            }


            // Skips setup when the close button Transform is null or destroyed.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }
    }//end of ShowFingerOnScreenCloseButton
}//end of namespace
