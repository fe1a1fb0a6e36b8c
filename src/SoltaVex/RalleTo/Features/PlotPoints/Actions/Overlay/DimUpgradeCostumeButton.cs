/*
 * Registers a ScreenManager.WaitForDialog callback that stores the UpgradeCostumeDialog it
 * receives. It polls each frame until that callback has fired, waits for the dialog's
 * IsReadyToDuplicate, then dims around its upgrade button.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Upgrade Costume Button")]
	public class DimUpgradeCostumeButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			UpgradeCostumeDialog parentDialog = null;
			ScreenManager.instance.WaitForDialog((UpgradeCostumeDialog dialog) =>
			{
				parentDialog = dialog;
			});

			// The callback's closure writes parentDialog, so this wait ends once the callback has
			// run.
			yield return new WaitUntil(() =>
			{
				return parentDialog != null;
			});

			var dimScreenScript = DimScreen.GetOrCreateDimScreen();

			yield return new WaitUntil(() =>
			{
				return parentDialog.IsReadyToDuplicate();
			});

			yield return dimScreenScript.createDuplicateAndSetDim(parentDialog.upgradeButton.gameObject);
		}
	}
}
