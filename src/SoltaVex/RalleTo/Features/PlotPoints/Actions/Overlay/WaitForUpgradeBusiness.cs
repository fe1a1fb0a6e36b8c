/*
 * Holds the sequence, with taps blocked, until a chosen business reaches at least a set level.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Upgrade Business")]
	public class WaitForUpgradeBusiness : PlotPointAction
	{
		#region Variables
		[SerializeField, WeakReference]
		private AssetReferenceBusinessData _businessDataAssetreference;
		[SerializeField]
		private int _level;
		#endregion

		#region Public Override Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessDataAssetreference.asset);
			// If the business is not in user data, the action ends at once and taps stay
			// unblocked.
			if (business != null)
			{
				plotPoint.ignoreTaps = true;
				Func<bool> complete = () =>
				{
					// Checked every frame. With _level 3, level 2 keeps waiting and level 3 or
					// higher ends the wait, so a business already at that level passes the first
					// check.
					return business.level >= _level;
				};
				yield return new WaitUntil(complete);
				plotPoint.ignoreTaps = false;
			}
		}
		#endregion
	}
}
