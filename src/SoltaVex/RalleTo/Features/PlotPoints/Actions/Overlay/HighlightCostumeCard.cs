/*
 * Plot-point action that waits for an UpgradeCharacterCardDialog, makes the configured costume's
 * card glow and holds until the player taps the chosen part of that card. _tapTarget picks either
 * the card itself or its details button as the click that ends the highlight. The other button is
 * disabled during the wait and then restored to its earlier enabled state. After clearing the dim
 * screen and the floating finger it waits one frame, then unlocks the transforms of the
 * CustomLayoutGroup that is the card's parent.
 */
using System.Collections;
using SoltaVex.Services;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Costume Card")]
    public class HighlightCostumeCard : PlotPointAction
    {
        [SerializeField] [WeakReference] AssetReferenceCostumeData  _costumeDataAssetReference = default;
        /// <summary>
        /// Chooses which of the card's two buttons ends the highlight.
        /// </summary>
        [SerializeField]        TapTarget   _tapTarget = default;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // We need to wait until the card is available to both highlight it and expand it
            UpgradeCharacterCardDialog parentDialog = null;
            // WaitForDialog reports the dialog through this callback, and the closure stores it in
            // parentDialog, which the WaitUntil below checks each frame.
            ScreenManager.instance.WaitForDialog<UpgradeCharacterCardDialog>((UpgradeCharacterCardDialog dialog) => parentDialog = dialog );
            yield return new WaitUntil(() => parentDialog != null);

            CostumeCardDisplay card = parentDialog.GetCostumeCard(_costumeDataAssetReference.asset);
            if(card == null)
            {
                Debug.LogError("Could not find CostumeCardDisplay for CostumeData: " + _costumeDataAssetReference.asset.name);
            }
            Animator animator = card.gameObject.GetComponentInChildren<Animator>();

            animator.SetTrigger("Glow");
            plotPoint.ignoreTaps = true;

            bool complete = false;
            UnityEngine.Events.UnityAction StopGlow = delegate ()
            {
                animator.SetTrigger("StopGlow");
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            switch(_tapTarget)
            {
                case TapTarget.TapCardToEquip:
                    // The details button's enabled state is saved before it is disabled, so it
                    // goes back to what it was and is not forced on; a button that was already
                    // disabled stays disabled.
                    bool initialDetailsButtonState = card.detailsButton.enabled;
                    card.detailsButton.enabled = false;
                    card.cardButton.onClick.AddListener(StopGlow);

                    yield return new WaitUntil(() => complete == true);

                    card.cardButton.onClick.RemoveListener(StopGlow);
                    card.detailsButton.enabled = initialDetailsButtonState;
                    break;
                case TapTarget.TapDetailsButton:
                    // Mirror of the case above, with the roles of the card button and the details
                    // button swapped.
                    bool initialCardButtonState = card.cardButton.enabled;
                    card.cardButton.enabled = false;
                    card.detailsButton.onClick.AddListener(StopGlow);

                    yield return new WaitUntil(() => complete == true);

                    card.detailsButton.onClick.RemoveListener(StopGlow);
                    card.cardButton.enabled = initialCardButtonState;
                    break;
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

            // One frame passes after the cleanup before lockTransforms is cleared on the card's
            // parent CustomLayoutGroup, so the card must still sit under that parent at that
            // point.
            yield return null;

            CustomLayoutGroup layoutGroup = card.transform.parent.GetComponent<CustomLayoutGroup>();
            layoutGroup.lockTransforms = false;
        }

        /// <summary>
        /// Values for _tapTarget. Only these two have a case in the switch above, and any other
        /// value skips both waits.
        /// </summary>
        enum TapTarget
        {
            TapCardToEquip,
            TapDetailsButton
        }
    }
}
