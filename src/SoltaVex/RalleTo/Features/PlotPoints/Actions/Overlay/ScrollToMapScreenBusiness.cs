/*
 * Coroutine that scrolls the map screen to the panel of a configured business and waits for the
 * scroll to finish. It raises SequenceService's delaySequence flag before it starts the scroll.
 * The doneScrolling callback lowers the flag, which ends the wait loop.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/ScrollTo/Map Screen Business")]
    public class ScrollToMapScreenBusiness : PlotPointAction
    {
        [Header("Target Business Data")]
        [SerializeField]
        [WeakReference]
        private AssetReferenceBusinessData _targetBusinessDataAssetreference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            BusinessData businessData = _targetBusinessDataAssetreference.asset;

            if (businessData != null)
            {
                MapPanelItem mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelItem(businessData);
                if (mapPanelItem != null)
                {
                    SequenceService.instance.delaySequence = true;
                    ScreenManager.instance.mapScreen.ScrollToFrame(mapPanelItem.gameObject, doneScrolling);
                }
            }

            // If no business or panel is found, this action never raises the flag, so the loop
            // exits at once unless the flag was already set.
            while (SequenceService.instance.delaySequence)
            {
                yield return null;
            }

            yield break;
        }

        void doneScrolling()
        {
            SequenceService.instance.delaySequence = false;
        }
    }
}
