/*
 * Holds a plot point sequence until the player buys a chosen business. It listens to that
 * business's purchase event and blocks taps on the plot point while it waits.
 */
using UnityEngine;
using System;
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Wait For/Buy Business")]
    public class WaitForBuyBusiness : PlotPointAction
    {
        [SerializeField, WeakReference]
        private AssetReferenceBusinessData _businessDataAssetreference;
        
        #region Public Override Methods
        /// <summary>
        /// This empty override keeps the base preview from running, so nothing happens outside
        /// Perform.
        /// </summary>
        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
            // Do nothing, only after becomes ready does this plot point work
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // The listener is declared as null first so the lambda can refer to itself. It
            // unsubscribes on its first call, so the wait ends on the first purchase.
            Action<BusinessBase> listener = null;
            bool complete = false;
            listener = (BusinessBase biz) =>
            {
                plotPoint.ignoreTaps = false;
                complete = true;
                UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessDataAssetreference.asset).onPurchased -= listener;
            };
            UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessDataAssetreference.asset).onPurchased += listener;
            
            plotPoint.ignoreTaps = true;
            while (!complete)
            {
                yield return null;   
            }
        }
        #endregion
    }
}
