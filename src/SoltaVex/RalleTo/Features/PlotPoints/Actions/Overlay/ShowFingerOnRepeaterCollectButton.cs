/*
 * Attaches the shared floating finger to the collect button of the map character for one
 * configured character. This happens only when that character's map container exists and its map
 * character is a MapRepeaterCharacter. Each failed check ends the action quietly, and the dim
 * screen is never consulted.
 */
using System.Collections;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Repeater Collect Button")]
    public class ShowFingerOnRepeaterCollectButton : FloatingFingerPlotPointAction
    {
        //Private attributes
        [SerializeField, WeakReference]
        private AssetReferenceCharacterData _characterDataAssetReference = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            var characterData = _characterDataAssetReference.asset;
            if(characterData != null)
            {
                var mapMainCharacter = ScreenManager.instance.mapScreen.GetMapMainCharacterContainerForCharacter(characterData);
                if(mapMainCharacter != null)
                {
                    // The as cast gives null for any other map character type, which skips the
                    // finger.
                    var repeaterMapMainCharacter = mapMainCharacter.mapCharacter as MapRepeaterCharacter;
                    if(repeaterMapMainCharacter != null)
                    {
                        // The offset passed below uses the two-argument Vector3 constructor, which
                        // sets z to 0, so only _x and _y carry over.
                        var parentContainer = repeaterMapMainCharacter.collectButton.transform;

                        //Find or Create the floating finger
                        FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                        //Setup the floating finger
                        floatingFingerScript.Setup(parentContainer, new Vector3(_x, _y), _fingerState, _flip);
                    }
                }
            }

            // Completes in one frame whether or not a finger was placed.
            yield break;
        }
    }//end of ShowFingerOnRepeaterCollectButton
}//end of namespace
