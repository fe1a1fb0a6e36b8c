/*
 * Scans the direct children of the dialog container each frame until one carries an
 * EndSeasonDialog. It then waits for that dialog's IsReadyToDuplicate and dims around its
 * yesButton. Dialogs nested deeper than one level are never found.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim End Season Dialog Button")]
	public class DimEndSeasonDialogButton : PlotPointAction
	{
		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			EndSeasonDialog endSeasonDialog = null;
			bool isDialogFound = false;
			while (!isDialogFound)
			{
				foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
				{
					endSeasonDialog = child.gameObject.GetComponent<EndSeasonDialog>();
					if (endSeasonDialog != null)
					{
						isDialogFound = true;
						break;
					}
				}

				// This yield runs even after a match, so the dim starts at least one frame after
				// the dialog is found.
				yield return null;

			}

			if (endSeasonDialog != null)
			{
				var dimScreenScript = DimScreen.GetOrCreateDimScreen();

				yield return new WaitUntil(() =>
				{
					return endSeasonDialog.IsReadyToDuplicate();
				});

				yield return dimScreenScript.createDuplicateAndSetDim(endSeasonDialog.yesButton);
			}
		}

		#endregion
	}
}
