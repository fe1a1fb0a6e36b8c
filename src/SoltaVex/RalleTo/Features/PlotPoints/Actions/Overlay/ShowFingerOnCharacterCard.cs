/*
 * Waits until the character screen is current, then attaches the shared floating finger to the
 * card display of one configured character. The card comes from the character screen or, while a
 * dim screen exists, from the DimScreen component. The lookup happens after the wait, so it sees
 * the screen as it is once shown.
 */
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Character Card")]
    public class ShowFingerOnCharacterCard : FloatingFingerPlotPointAction
    {
        //Exposed attributes
        [SerializeField, WeakReference]
        private AssetReferenceCharacterData _characterDataAssetReference = null;

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            while (ScreenManager.instance.currentScreenID != ScreenID.Character)
            {
                yield return null;
            }

            var characterData = _characterDataAssetReference.asset;
            // A null asset, such as an unset reference, ends the coroutine without touching the
            // container or the finger.
            if(characterData != null)
            {
                if(PlotPointDialog.dimScreen == null)
                {
                    _parentContainer = ScreenManager.instance.characterScreen.GetCardDisplayFromCharacter(characterData).transform;
                }
                else
                {
                    var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    _parentContainer = dimScreen.GetOriginalCardDisplay(characterData).transform;
                }

                // This is false for a null or destroyed Transform, and the finger is then left as
                // it was.
                if (_parentContainer)
                {
                    //Find or Create the floating finger
                    FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                    //Setup the floating finger
                    floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
                }
            }
        }
    }//end of ShowFingerOnCharacterCard
}//end of namespace
