/*
 * Plot point action that resolves a weakly referenced character asset and passes it, with the
 * current user's content mode, to RepeaterUtilities.ForceRepeaterReadyToCollect. It completes
 * without waiting a frame.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Misc/Force Repeater Ready To Collect")]
    public class ForceRepeaterReadyToCollect : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceCharacterData _characterDataAssetReference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            CharacterData characterData = _characterDataAssetReference.asset;

            // A null asset, such as an unset reference, makes the action do nothing instead of
            // calling the utility.
            if (characterData != null)
            {
                RepeaterUtilities.ForceRepeaterReadyToCollect(characterData, UserData.current.contentMode);
            }

            yield break;
        }
    }    
}
