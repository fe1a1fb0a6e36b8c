/*
 * Scans the dialog container's direct children each frame until one has an
 * UpgradeCharacterCardDialog. It waits until that dialog is ready to duplicate, then dims around
 * its upgrade button.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Upgrade Character Button")]
	public class DimUpgradeCharacterButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			UpgradeCharacterCardDialog upgradeCharacterCardDialog = null;
			bool isDialogFound = false;
			while (!isDialogFound)
			{
				// Only direct children are inspected, so a dialog nested one level deeper would
				// never be found.
				foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
				{
					upgradeCharacterCardDialog = child.gameObject.GetComponent<UpgradeCharacterCardDialog>();
					if (upgradeCharacterCardDialog != null)
					{
						isDialogFound = true;
						break;
					}
				}

				yield return null;
			}

			if (upgradeCharacterCardDialog != null)
			{
				var dimScreenScript = DimScreen.GetOrCreateDimScreen();

				yield return new WaitUntil(() =>
				{
					return upgradeCharacterCardDialog.IsReadyToDuplicate();
				});

				yield return dimScreenScript.createDuplicateAndSetDim(upgradeCharacterCardDialog.upgradeButton.gameObject);
			}
		}
	}
}
