/*
 * Plot-point action that waits for the character screen, then makes the card for the configured
 * character glow and holds until the card's button is clicked. The card display comes from the
 * character screen or, under a dim screen, from DimScreen.GetOriginalCardDisplay. If the character
 * asset is null the method ends with no highlight and no cleanup. If the card is not found it
 * skips the wait but still clears the dim and the finger.
 */
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Character Card")]
    public class HighlightCharacterCard : PlotPointAction
    {
        [SerializeField] [WeakReference] AssetReferenceCharacterData _characterDataAssetReference = default;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            while(ScreenManager.instance.currentScreenID != ScreenID.Character)
            {
                yield return null;
            }

            // A null asset skips the whole block below, including the dim and finger cleanup at
            // its end.
            CharacterData characterData = _characterDataAssetReference.asset;

            if(characterData != null)
            {
                Animator animator = null;
                Button button = null;

                bool complete = false;
                // animator is captured by the closure and assigned only after a card is found.
                // StopGlow runs only from the button listener, which is added after that
                // assignment.
                UnityEngine.Events.UnityAction StopGlow = delegate ()
                {
                    animator.SetTrigger("StopGlow");
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
                ICardDisplay cardDisplay = null;

                if(PlotPointDialog.dimScreen == null)
                {
                    cardDisplay = ScreenManager.instance.characterScreen.GetCardDisplayFromCharacter(characterData);
                }
                else
                {
                    DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                    cardDisplay = dimScreen.GetOriginalCardDisplay(characterData);
                }

                if(cardDisplay != null)
                {
                    // Animator and Button are the first ones found in the card's hierarchy, so the
                    // glow and the click target depend on child order. The triggers here are Glow
                    // and StopGlow, not the Glowing and Normal used on HUD buttons.
                    animator = cardDisplay.gameObject.GetComponentInChildren<Animator>();
                    button = cardDisplay.gameObject.GetComponentInChildren<Button>();
                    animator.SetTrigger("Glow");
                    plotPoint.ignoreTaps = true;
                    button.onClick.AddListener(StopGlow);
                }
                else
                {
                    complete = true;
                }

                while(!complete)
                {
                    yield return null;
                }

                // button is null only on the not-found path, where no listener was added.
                if(button != null)
                {
                    button.onClick.RemoveListener(StopGlow);
                }

                if(PlotPointDialog.dimScreen != null)
                {
                    DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dimScreen.removeDim();
                }

                if(PlotPointDialog.floatingFinger != null)
                {
                    Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
        }
    }
}
