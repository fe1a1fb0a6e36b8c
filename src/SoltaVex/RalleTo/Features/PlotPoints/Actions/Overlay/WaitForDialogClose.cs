/*
 * Finds an open dialog of a selected kind among the dialog container's children, waits for it to
 * close with taps blocked, then lets the sequence continue.
 */
using System;
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;


namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Dialog Close")]
	public class WaitForDialogClose : PlotPointAction
	{
		#region Variables
		[SerializeField]
		private ActionableCloseDialogs _dialog;
		#endregion

		#region Public methods
		/// <summary>
		/// This empty override keeps the base preview from running anything.
		/// </summary>
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			// Do nothing, only after becomes ready does this plot point start 
		}

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			DialogBase dialog = null;

			// Searches once per frame until a matching dialog exists. The yield also runs on the
			// frame the dialog is found, so the close listener is attached one frame later.
			while (dialog == null)
			{
				dialog = GetActionableDialog(_dialog);
				yield return null;
			}

			Action<DialogBase> listener = null;
			bool complete = false;
			listener = (DialogBase closedDialog) =>
			{
				plotPoint.ignoreTaps = false;
				complete = true;
				dialog.onClosed -= listener;
			};
			dialog.onClosed += listener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the first child that has the component for the requested kind.
		/// AutoCollectBusinessDialog is the only kind matched; any other kind returns null, and
		/// Perform then searches again next frame.
		/// </summary>
		private DialogBase GetActionableDialog(ActionableCloseDialogs actionableDialog)
		{
			foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
			{
				switch (actionableDialog)
				{
					case ActionableCloseDialogs.AutoCollectBusinessDialog:
						BuyAutoCollectDialog dialog = child.gameObject.GetComponent<BuyAutoCollectDialog>();
						if (dialog != null)
						{
							return dialog;
						}
						else
						{
							continue;
						}
				}
			}

			return null;
		}
		#endregion
	}		
}
