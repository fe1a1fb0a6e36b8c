/*
 * Holds the sequence, with taps blocked, until a chosen business has been collected from a set
 * number of times.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Collect")]
	public class WaitForCollect : PlotPointAction
	{
		#region Variables
		[SerializeField, WeakReference]
		private AssetReferenceBusinessData _businessDataAssetreference;
		/// <summary>
		/// Number of collections required. With 3, the third onCollected call ends the wait; any
		/// value of 1 or less ends it on the first.
		/// </summary>
		[SerializeField]
		private int _count = 1;
		#endregion

		#region Public Override Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			// Only collections made after Perform starts are counted.
			int count = 0;
			Action<Business> listener = null;
			bool complete = false;
			listener = (Business biz) =>
			{
				count++;
				if (count >= _count)
				{
					plotPoint.ignoreTaps = false;
					complete = true;
					UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessDataAssetreference.asset).onCollected -= listener;
				}
			};
			UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessDataAssetreference.asset).onCollected += listener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
