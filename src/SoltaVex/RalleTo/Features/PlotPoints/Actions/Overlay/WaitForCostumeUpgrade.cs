/*
 * Holds the sequence, with taps blocked, until a chosen costume the user owns is upgraded.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Costume Upgrade")]
	public class WaitForCostumeUpgrade : PlotPointAction
	{
		#region Variables
		[SerializeField, WeakReference]
		private AssetReferenceCostumeData _costumeDataAssetReference;
		#endregion

		#region Public Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			bool complete = false;
			IUpgradeable costume = UserData.current.GetUpgradeableFromData(UpgradeableType.Costume, _costumeDataAssetReference.asset);
			// A costume the user does not own has no upgradeable. In that case the error is logged
			// and the action ends without waiting or blocking taps.
			if (costume == null)
			{
				Debug.LogError("WaitForCostumeUpgrade was set to a Costume the user does not have: " + _costumeDataAssetReference.asset.name);
				yield break;
			}
			Action<IUpgradeable> listener = null;
			listener = (IUpgradeable upgraded) =>
			{
				// Only an upgrade whose data asset matches the configured costume ends the wait;
				// any other call leaves the listener in place.
				if (upgraded.GetDataAsset() == _costumeDataAssetReference.asset)
				{
					plotPoint.ignoreTaps = false;
					complete = true;
					costume.onUpgraded -= listener;
				}
			};
			costume.onUpgraded += listener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
