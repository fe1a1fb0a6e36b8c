/*
 * Plot-point action that places the floating finger on an upgrade-business button, using the
 * offset, state and flip from FloatingFingerPlotPointAction. Without a dim screen it polls the
 * dialog container each frame until an UpgradeBusinessDialog appears, then takes the first Button
 * in it. With a dim screen it takes the original upgrade button for the configured business from
 * DimScreen. No click is awaited, so Perform ends as soon as the finger is set up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Services.AssetManagement;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Upgrade Business Button")]
    public class ShowFingerOnUpgradeBusinessButton : FloatingFingerPlotPointAction
    {
        /// <summary>
        /// Read only on the dim-screen path, to pick that business's button.
        /// </summary>
        [SerializeField] [WeakReference] AssetReferenceBusinessData _businessDataAssetreference = default;

        /// <summary>
        /// Because this is a field, a transform from an earlier Perform on the same instance stays
        /// until it is overwritten.
        /// </summary>
        Transform                       _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeBusinessDialog upgradeBusinessDialog = null;

            if(PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;

                while(!isDialogFound)
                {
                    // Scans only the direct children of the dialog container, and the first child
                    // with the component wins.
                    foreach(Transform dialog in ScreenManager.instance.dialogContainer.transform)
                    {
                        upgradeBusinessDialog = dialog.gameObject.GetComponent<UpgradeBusinessDialog>();

                        if(upgradeBusinessDialog != null)
                        {
                            _parentContainer = upgradeBusinessDialog.GetComponentInChildren<Button>().transform;
                            isDialogFound = true;
                            break;
                        }
                    }

                    // Yields even on the pass that found the dialog, so the finger appears one
                    // frame later.
                    yield return null;
                }
            }
            else
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                _parentContainer = dimScreen.GetOriginalUpgradeBusinessButton(_businessDataAssetreference.asset).GetComponent<Button>().transform;
            }

            if(_parentContainer != null)
            {
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }
    }
}
