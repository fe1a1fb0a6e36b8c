/*
 * Coroutine that scrolls the map screen to a configured character and waits until the scroll ends.
 * It tries the character's map panel first and falls back to the main character container. Either
 * scroll raises SequenceService's delaySequence flag, and the doneScrolling callback clears it to
 * end the wait.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/ScrollTo/Map Screen Character")]
    public class ScrollToMapScreenCharacter : PlotPointAction
    {
        [Header("Target Character Data")]
        [SerializeField]
        [WeakReference]
        private AssetReferenceCharacterData _characterDataAssetReference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            CharacterData characterData = _characterDataAssetReference.asset;

            if (characterData != null)
            {
                MapPanelItem mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelForCharacter(characterData);
                if (mapPanelItem != null)
                {
                    SequenceService.instance.delaySequence = true;
                    ScreenManager.instance.mapScreen.ScrollToFrame(mapPanelItem.gameObject, doneScrolling);
                }
                else
                {
                    // Used only when the character has no map panel item; if neither is found, no
                    // scroll starts.
                    MapMainCharacterContainer mapMainCharacterContainer = ScreenManager.instance.mapScreen.GetMapMainCharacterContainerForCharacter(characterData);
                    if(mapMainCharacterContainer != null)
                    {
                        SequenceService.instance.delaySequence = true;
                        ScreenManager.instance.mapScreen.ScrollToFrame(mapMainCharacterContainer.gameObject, doneScrolling);
                    }
                }
            }

            // Without a started scroll this action never raises the flag, so the loop finishes at
            // once unless the flag was already set.
            while (SequenceService.instance.delaySequence)
            {
                yield return null;
            }

            yield break;
        }

        void doneScrolling()
        {
            // Passed to ScrollToFrame as its completion callback; clearing the shared flag is the
            // only signal the wait loop reads.
            SequenceService.instance.delaySequence = false;
        }
    }
}
