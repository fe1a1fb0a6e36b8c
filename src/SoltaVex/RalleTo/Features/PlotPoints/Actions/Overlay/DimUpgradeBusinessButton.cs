/*
 * Scans the dialog container's direct children each frame until one has an UpgradeBusinessDialog.
 * It waits for that dialog's IsReadyToDuplicate, then dims around its upgrade button.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Upgrade Business Button")]
	public class DimUpgradeBusinessButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			UpgradeBusinessDialog upgradeBusinessDialog = null;
			bool isDialogFound = false;
			while (!isDialogFound)
			{
				foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
				{
					upgradeBusinessDialog = child.gameObject.GetComponent<UpgradeBusinessDialog>();
					if (upgradeBusinessDialog != null)
					{
						isDialogFound = true;
						// This break leaves only the foreach. The while loop ends through the
						// flag, after the frame yield below.
						break;
					}
				}

				yield return null;
			}

			if (upgradeBusinessDialog != null)
			{
				var dimScreenScript = DimScreen.GetOrCreateDimScreen();

				yield return new WaitUntil(() =>
				{
					return upgradeBusinessDialog.IsReadyToDuplicate();
				});

				yield return dimScreenScript.createDuplicateAndSetDim(upgradeBusinessDialog.upgradeButton.gameObject);
			}
		}
	}
}
