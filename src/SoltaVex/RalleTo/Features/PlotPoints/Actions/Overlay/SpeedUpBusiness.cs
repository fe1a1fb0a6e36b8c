/*
 * Plot point action that finds the current user's Business for the configured business data and
 * calls SpeedUp on it. It finishes without waiting a frame.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction ("Overlay Actions/Misc/Speed Up Business")]
    public class SpeedUpBusiness : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceBusinessData _businessDataAssetreference;

        /// <summary>
        /// Left empty, so a preview run of this action changes nothing.
        /// </summary>
        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            IUpgradeable upgreadable = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessDataAssetreference.asset);
            upgreadable.SpeedUp();

            yield break;
        }
    }    
}
