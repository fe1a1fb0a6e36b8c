/*
 * Coroutine that finds the upgrade button of the character upgrade card dialog and blocks plot
 * point taps until that button is clicked. Without a dim screen it polls the dialog container each
 * frame for an UpgradeCharacterCardDialog. With a dim screen it asks DimScreen for the original
 * button of the user's Character built from the configured data. After the click it removes its
 * listener, lifts the dim and destroys the floating finger.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Upgrade Character Button")]
    public class HighlightUpgradeCharacterButton : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceCharacterData _characterDataAssetReference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Resolved up front, though only the dim-screen branch reads it; the lookup searches
            // the current user's upgradeables by type and data asset.
            Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _characterDataAssetReference.asset);
            UpgradeCharacterCardDialog upgradeCharacterCardDialog = null;
            Button button = null;

            if (PlotPointDialog.dimScreen == null)
            {                
                bool isDialogFound = false;
                // Loops until a matching dialog child exists, yielding one frame per pass,
                // including the pass that finds it.
                while (!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        upgradeCharacterCardDialog = child.gameObject.GetComponent<UpgradeCharacterCardDialog>();

                        if (upgradeCharacterCardDialog != null)
                        {
                            // The first matching child wins, and its upgradeButton wrapper
                            // supplies the Button.
                            button = upgradeCharacterCardDialog.upgradeButton.button; 
                            isDialogFound = true;
                            break;
                        }
                    }
                    yield return null;
                }
            }
            else
            {
                DimScreen dimScreen;
                dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                button = dimScreen.GetOriginalUpgradeCharacterCardButton(character).GetComponent<Button>();
            }

            // When no button is found, neither the wait nor the cleanup runs.
            if(button != null)
            {
                bool complete = false;
                UnityAction StopGlow = delegate
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };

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
                    DimScreen dimScreen;
                    dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dimScreen.removeDim();
                }

                if (PlotPointDialog.floatingFinger != null)
                {
                    // The shared static field is set to null after Destroy, so the null check here
                    // and in the other highlight actions skips it next time.
                    MonoBehaviour.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
        }
    }
}
