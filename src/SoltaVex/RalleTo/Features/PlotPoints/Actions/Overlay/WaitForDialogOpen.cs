/*
 * Asks the screen manager to report when a dialog named after the configured prefab opens, then
 * waits until the callback has stored a non-null dialog; taps are not blocked.
 */
using System;
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;


namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Dialog Open")]
	public class WaitForDialogOpen : PlotPointAction
	{
		#region Variables
		[SerializeField, WeakReference]
		private AssetReferencePrefab _dialogPrefab;
		#endregion

		#region Public Override methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			DialogBase dialog = null;

			ScreenManager.instance.WaitForDialog(_dialogPrefab.asset.name, (dialogOpened) =>
			{
				dialog = dialogOpened;
			});

			yield return new WaitUntil(() => dialog != null);
		}
		#endregion
	}		
}
