using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    /// <summary>
    /// Targets a costume card in the upgrade character card dialog, either the whole card or its
    /// details button.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Costume Selector")]
    public class ShowFingerOnCostumeSelector : FloatingFingerPlotPointAction
    {

        /// <summary>
        /// When true, the finger goes on the card's details button instead of the whole card.
        /// </summary>
        [Header("On Button Below"), SerializeField]
        private bool _onDetailsButton = false;


        [Header("Costume Data"), SerializeField, WeakReference]
        private AssetReferenceCostumeData _costumeDataAssetReference = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            //Find the UpgradeCharacterCardDialog
            UpgradeCharacterCardDialog parentDialog = null;
            // The callback only stores the dialog; the WaitUntil below is what holds the step
            // until it arrives.
            ScreenManager.instance.WaitForDialog<UpgradeCharacterCardDialog>((dialog) =>
            {
                parentDialog = dialog;
            });

            // No timeout: if the dialog never opens, the step never ends.
            yield return new WaitUntil(() => parentDialog != null);


            // find card
            var card = parentDialog.GetCostumeCard(_costumeDataAssetReference.asset);
            // A missing card logs an error and ends the step without a finger.
            if (card == null)
            {
                Debug.LogError("Could not find CostumeCardDisplay for CostumeData: " + _costumeDataAssetReference.asset.name);
                yield break;
            }

            // set card container (the button below, which enables/disables the details) or the full card
            Transform cardContainer = _onDetailsButton ? card.detailsButton.transform : card.transform;

            // find or create floating finger
            FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

            // position it correctly on the container
            floatingFingerScript.Setup(cardContainer, new Vector2(_x, _y), _fingerState, _flip);
        }
    }//end of ShowFingerOnCostumeSelector
}//end of namespace
