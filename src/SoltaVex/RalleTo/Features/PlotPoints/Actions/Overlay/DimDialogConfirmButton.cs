/*
 * Plot-point action that waits for a purchase-confirm dialog under the dialog container, can first
 * make its buy control non-interactable, then waits until the dialog reports it is ready to
 * duplicate and passes that control to createDuplicateAndSetDim. The dialog enum chooses between
 * the auto-collect dialog's upgradeObject and the interface's buyButton, and the bool decides
 * whether that control is disabled. If the dialog isn't IDuplicatable, or its readiness check
 * throws, the coroutine ends without dimming.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Dialog Confirm Button")]
	public class DimDialogConfirmButton : PlotPointAction
	{
		#region PRIVATE MEMBER VARIABLES

		[Header("Dialog")]
		[SerializeField]
		ActionableConfirmDialogs _confirmDialog;

		[Header("Disable Until Highlight")]
		[SerializeField]
		bool _disableButton;


		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			IConfirmPurchaseDialog purchaseDialog = null;
			// The check comes after the yield, so the loop waits one frame even when the first
			// search already finds the dialog.
			do
			{
				purchaseDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IConfirmPurchaseDialog>();
				yield return null;
			}
			while (purchaseDialog == null);

			// The automation case uses the concrete dialog's upgradeObject, not the interface's
			// buyButton.
			if (_confirmDialog == ActionableConfirmDialogs.UpgradeBusinessAutomation)
			{
				if (_disableButton)
				{
					Button button = null;
					button = (purchaseDialog as BuyAutoCollectDialog).upgradeObject.GetComponent<Button>();
					button.interactable = false;
				}
			}
			else
			{
				// A dialog with no buyButton skips the disable step but can still be dimmed below.
				if (_disableButton && null != purchaseDialog.buyButton)
				{
					purchaseDialog.buyButton.interactable = false;
				}
			}

			var duplicatableObject = purchaseDialog as IDuplicatable;
			if (duplicatableObject == null)
			{
				yield break;
			}

			// IsReadyToDuplicate throwing sets this flag, and returning true from the catch ends
			// the WaitUntil so the flag is checked right after.
			var wasErrorWaitingForDuplicate = false;
			yield return new WaitUntil(() =>
			{
				try
				{
					return duplicatableObject.IsReadyToDuplicate();
				}
				catch (System.Exception)
				{
					wasErrorWaitingForDuplicate = true;
					return true;
				}
			});

			if (wasErrorWaitingForDuplicate)
			{
				yield break;
			}

			var dimScreenScript = DimScreen.GetOrCreateDimScreen();

			if (_confirmDialog == ActionableConfirmDialogs.UpgradeBusinessAutomation)
			{
				// This cast is null-checked, so a dialog of another type skips the dim instead of
				// failing.
				var dialog = purchaseDialog as BuyAutoCollectDialog;
				if (dialog != null)
				{
					yield return dimScreenScript.createDuplicateAndSetDim(dialog.upgradeObject);
				}
			}
			else
			{
				yield return dimScreenScript.createDuplicateAndSetDim(purchaseDialog.buyButtonObject);
			}
			yield break;
		}

		#endregion

	}
}
