/*
 * Coroutine that optionally equips a forced costume on the configured character data, then opens
 * the character upgrade card dialog for the user's matching Character. It keeps taps ignored only
 * until the dialog has been shown.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Show/Upgrade Character Dialog")]
    public class ShowUpgradeCharacterDialog : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        AssetReferenceCharacterData _characterDataReference;

        [SerializeField]
        [WeakReference]
        AssetReferenceCostumeData _forceEquipCostume;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            plotPoint.ignoreTaps = true;
            bool complete = false;

            CostumeData forcedCostume = _forceEquipCostume.asset;
            // With no forced costume set, the character data is left unchanged.
            if (forcedCostume != null)
            {
                _characterDataReference.asset.EquipCostume(forcedCostume);
            }

            // Set before the dialog opens; this action never resets keepOverlayActive.
            ScreenManager.instance.keepOverlayActive = true;
            ScreenManager.instance.ShowDialogAsync<UpgradeCharacterCardDialog>("UpgradeCharacterCardDialog", true, false, (UpgradeCharacterCardDialog dialog) =>
            {
                // The Character is looked up inside the callback, after any forced costume has
                // already been equipped.
                Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _characterDataReference.asset);
                dialog.Show(character);

                plotPoint.ignoreTaps = false;
                complete = true;
            });

            yield return new WaitUntil(() => complete);
        }
    }    
}
