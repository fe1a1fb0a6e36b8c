/*
 * Coroutine that finds the upgrade button of the business upgrade dialog and holds the plot point
 * until that button is pressed. Without a dim screen it scans the dialog container each frame
 * until an UpgradeBusinessDialog child appears. With a dim screen it asks DimScreen for the
 * original button of the configured business. Once the button is pressed, it unhooks its listener,
 * lifts the dim and destroys the floating finger.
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
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Upgrade Business Button")]
    public class HighlightUpgradeBusinessButton : PlotPointAction
    {
        /// <summary>
        /// Read only in the dim-screen branch; the live-dialog branch takes the first upgrade
        /// dialog it finds, whatever business it shows.
        /// </summary>
        [SerializeField]
        [WeakReference]
        private AssetReferenceBusinessData _businessDataAssetreference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeBusinessDialog upgradeBusinessDialog = null;
            Button button = null;

            if (PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;
                // Retries once per frame, so the action stays pending until the dialog is opened;
                // the yield also runs once on the pass that finds it.
                while (!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        upgradeBusinessDialog = child.gameObject.GetComponent<UpgradeBusinessDialog>();

                        if (upgradeBusinessDialog != null)
                        {
                            button = upgradeBusinessDialog.upgradeButton;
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
                button = dimScreen.GetOriginalUpgradeBusinessButton(_businessDataAssetreference.asset).GetComponent<Button>();
            }

            // A null button skips both the wait and the cleanup, so the dim and the finger stay in
            // place in that case.
            if(button != null)
            {
                bool complete = false;
                UnityAction StopGlow = delegate
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };

                // Taps stay ignored until StopGlow, fired by the button's onClick, clears the flag
                // and ends the wait.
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
                    GameObject.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
        }
    }
}
