/*
 * Polls the screen manager each frame for a dialog named after the configured prefab. It finishes
 * on the first check that finds none, and does not yield at all if no such dialog is open at the
 * start.
 */
using System;
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;


namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Dialog Close Generic")]
	public class WaitForDialogCloseGeneric : PlotPointAction
	{
		#region Variables
		[SerializeField, WeakReference]
		private AssetReferencePrefab _dialogPrefab;
		#endregion

		#region Public methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			while (true)
			{
				DialogBase dialog = ScreenManager.instance.GetDialog(_dialogPrefab.asset.name);
				if(dialog == null)
				{
					break;
				}
				yield return null;
			}
		}
		#endregion
	}		
}
