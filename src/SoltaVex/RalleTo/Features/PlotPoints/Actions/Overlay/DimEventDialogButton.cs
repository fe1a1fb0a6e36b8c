/*
 * Waits for an IEventDialog under the dialog container, stops early if it isn't IDuplicatable, and
 * waits until it is ready to duplicate. Only when the inspector selects EventLeaveDialog does it
 * pick the cancel, close or confirm button and dim around it. Any other dialog setting ends
 * without dimming.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Event Dialog Button")]
	public class DimEventDialogButton : PlotPointAction
	{
		#region PRIVATE INSPECTOR FIELDS   

		[Header("Dialog")]
		[SerializeField]
		ActionableEventDialogs _eventDialog;

		[Header("Button")]
		[SerializeField]
		ActionableDialogButtons _eventDialogButton;
		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			IEventDialog eventDialog = null;
			// This stays null unless one of the three button cases matches.
			Button button = null;
			do
			{
				// The check comes after the yield, so the loop yields one frame even when the
				// dialog is already present.
				eventDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IEventDialog>();
				yield return null;
			}
			while (eventDialog == null);

			var duplicatableObject = eventDialog as IDuplicatable;
			if (duplicatableObject == null)
			{
				yield break;
			}


			yield return new WaitUntil(() =>
			{
				return duplicatableObject.IsReadyToDuplicate();
			});

			// This call comes before the dialog-type check, so it runs even when nothing ends up
			// dimmed.
			var dimScreenScript = DimScreen.GetOrCreateDimScreen();

			if (_eventDialog == ActionableEventDialogs.EventLeaveDialog)
			{
				// Each case casts the dialog to EventLeaveDialog and takes the Button component
				// from the result of the chosen getter.
				switch (_eventDialogButton)
				{
					case ActionableDialogButtons.Cancel:
						button = (eventDialog as EventLeaveDialog).GetCancelButton().GetComponent<Button>();
						break;
					case ActionableDialogButtons.Close:
						button = (eventDialog as EventLeaveDialog).GetCloseButton().GetComponent<Button>();
						break;
					case ActionableDialogButtons.Confirm:
						button = (eventDialog as EventLeaveDialog).GetConfirmButton().GetComponent<Button>();
						break;
				}

				yield return dimScreenScript.createDuplicateAndSetDim(button.gameObject);
			}
			yield break;
		}

		#endregion
	}
}
