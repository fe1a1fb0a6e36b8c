/*
 * Plot-point action that waits for a confirm-purchase dialog in the dialog container, finds its
 * confirm button and plays an Attracting animation on it until it is clicked. Without a dim screen
 * the button is the dialog's buyButton, or for UpgradeBusinessAutomation the upgradeObject of a
 * BuyAutoCollectDialog. With a dim screen it is the original button that DimScreen returns for
 * _confirmDialog and the dialog's data. Before highlighting, the action waits for the dialog, as
 * an IDuplicatable, to report IsReadyToDuplicate, then makes the button interactable.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Dialog Confirm Button")]
    public class HighlightDialogConfirmButton : PlotPointAction
    {
        [SerializeField] ActionableConfirmDialogs _confirmDialog = default;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            IConfirmPurchaseDialog purchaseDialog = null;

            // The loop yields after every lookup, so even a dialog that is already present costs
            // one frame. It ends once GetComponentInChildren finds any IConfirmPurchaseDialog
            // under the container.
            do
            {
                purchaseDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IConfirmPurchaseDialog>();

                yield return null;

            }while(purchaseDialog == null);

            Button button = null;
            if(PlotPointDialog.dimScreen == null)
            {
                if(_confirmDialog == ActionableConfirmDialogs.UpgradeBusinessAutomation)
                {
                    // The as-cast gives null when the found dialog is not a BuyAutoCollectDialog,
                    // so this setting expects that dialog type.
                    BuyAutoCollectDialog buyAutoCollectDialog = purchaseDialog as BuyAutoCollectDialog;
                    button = buyAutoCollectDialog.upgradeObject.GetComponent<Button>();
                }
                else
                    button = purchaseDialog.buyButton;
            }
            else
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                GameObject originalButton = dimScreen.GetOriginalDialogConfirmButton(_confirmDialog, purchaseDialog.data);

                // If the DimScreen has no matching original button, the action ends at once, with
                // no highlight and no dim or finger cleanup.
                if(originalButton == null)
                {
                    yield break;
                }

                button = originalButton.GetComponent<Button>();
            }

            IDuplicatable duplicatable = purchaseDialog as IDuplicatable;

            // A dialog that does not implement IDuplicatable also ends the action here, before any
            // animation starts.
            if(duplicatable == null)
            {
                yield break;
            }

            yield return new WaitUntil(() => duplicatable.IsReadyToDuplicate() == true);

            // A non-interactable Button never raises onClick, so it is switched on for the click
            // that ends the wait below.
            button.interactable = true;

            if(button != null)
            {
                Animator animator = button.GetComponent<Animator>();

                bool complete = false;
                UnityEngine.Events.UnityAction stop = delegate ()
                {
                    animator.SetTrigger("Normal");
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };

                animator.SetTrigger("Attracting");
                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(stop);

                yield return new WaitUntil(() => complete == true);

                button.onClick.RemoveListener(stop);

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
}
