/*
 * Plot-point action that places the floating finger on an upgrade-character button. The player's
 * Character for the configured asset is fetched from UserData at the start, and the dim-screen
 * branch passes it to DimScreen to get the original upgrade card button. Without a dim screen it
 * polls the dialog container's direct children each frame until one has an
 * UpgradeCharacterCardDialog, then uses the first Button in that dialog's hierarchy. No click is
 * awaited, so Perform ends once the finger is set up.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Upgrade Character Button")]
    public class ShowFingerOnUpgradeCharacterButton : FloatingFingerPlotPointAction
    {
        [SerializeField] [WeakReference] AssetReferenceCharacterData _characterDataAssetReference = default;

        Transform _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Resolves the player's upgradeable Character for the configured data under
            // UpgradeableType.Character.
            Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character,
                                                                                       _characterDataAssetReference.asset);
            UpgradeCharacterCardDialog upgradeCharacterCardDialog = null;

            if(PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;

                while(!isDialogFound)
                {
                    foreach(Transform dialog in ScreenManager.instance.dialogContainer.transform)
                    {
                        upgradeCharacterCardDialog = dialog.gameObject.GetComponent<UpgradeCharacterCardDialog>();

                        if(upgradeCharacterCardDialog != null)
                        {
                            // GetComponentInChildren returns the first Button found, so the finger
                            // target depends on the dialog's hierarchy order.
                            _parentContainer = upgradeCharacterCardDialog.GetComponentInChildren<Button>().transform;
                            isDialogFound = true;
                            break;
                        }
                    }

                    // Yields on every pass, including the one that found the dialog.
                    yield return null;
                }
            }
            else
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                _parentContainer = dimScreen.GetOriginalUpgradeCharacterCardButton(character).GetComponent<Button>().transform;
            }

            // _parentContainer is a field, but both branches above assign it before this check, so
            // it reflects this run.
            if(_parentContainer != null)
            {
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }
    }
}
