/*
 * Looks up the map panel for the configured business in the map screen's business list and dims
 * around one of its buttons, chosen by the MapButtons enum. The choices are the upgrade button for
 * adding customers, the buy button, the auto-collect buy button or the collect button. An enum
 * value outside these four dims nothing, although the dim screen is still fetched first.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Map Button")]
	public class DimMapButton : PlotPointAction
	{
		#region PRIVATE INSPECTOR FIELDS   

		/// <summary>
		/// This business data is read through .asset for the panel lookup in every case.
		/// </summary>
		[SerializeField]
		[WeakReference]
		AssetReferenceBusinessData _targetBusinessDataAssetReference;

		/// <summary>
		/// Selects which of the panel's four buttons is duplicated.
		/// </summary>
		[SerializeField]
		MapButtons _mapButton;
		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			var dimScreenScript = DimScreen.GetOrCreateDimScreen();
			switch (_mapButton)
			{
				// The cases repeat the same GetMapPanel lookup and differ only in which button
				// field they read.
				case MapButtons.AddCustomerButton:
					var addCustomerPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
					yield return dimScreenScript.createDuplicateAndSetDim(addCustomerPanel.upgradeButton.gameObject);
					break;
				case MapButtons.BuyBusinessButton:
					var rentPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
					yield return dimScreenScript.createDuplicateAndSetDim(rentPanel.buyButton.gameObject);
					break;
				case MapButtons.AutomateBusinessButton:
					var autoCollectPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
					yield return dimScreenScript.createDuplicateAndSetDim(autoCollectPanel.autoCollectBuyButton.gameObject);
					break;
				case MapButtons.CollectBubble:
					var mapPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
					yield return dimScreenScript.createDuplicateAndSetDim(mapPanel.collectButton.gameObject);
					break;
			}
			yield break;
		}

		#endregion
	}
}
