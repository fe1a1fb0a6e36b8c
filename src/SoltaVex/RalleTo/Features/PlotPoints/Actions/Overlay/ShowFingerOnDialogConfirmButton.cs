using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Services;
using System.Collections.Generic;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    /// <summary>
    /// Points at a button of the open purchase confirm dialog, after the dialog exists and reports
    /// it is ready to duplicate.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Dialog Confirm Button")]
    public class ShowFingerOnDialogConfirmButton : FloatingFingerPlotPointAction
    {
        //Exposed attribtues
        [SerializeField]
        private ActionableConfirmDialogs _confirmDialog = ActionableConfirmDialogs.PurchaseItemIAP;

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            IConfirmPurchaseDialog  purchaseDialog = null;

            //HACK: Wait till the dialog pops up
            do
            {
                // Searched every frame under the dialog container; the yield runs even after it is
                // found, so at least one frame passes here.
                purchaseDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IConfirmPurchaseDialog>();
                yield return null;
            } while (purchaseDialog == null);

            //Configure the floating hand positioning (get original/duplicated references, apply custom positioning for this dialog)
            var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
            // Assumes PlotPointDialog.dimScreen is set; this step has no branch for a missing dim
            // screen.
            GameObject no_Button_Prefab_GameObject = dimScreen.GetOriginalDialogConfirmButton(_confirmDialog, purchaseDialog.data);
            // No button for this dialog type and data ends the step without a finger.
            if (no_Button_Prefab_GameObject == null) yield break;

            //Properly configure the floating hand
            _parentContainer = no_Button_Prefab_GameObject.transform;

            //HACK: Wait until the dialog is ready to duplicate
            IDuplicatable iDuplicatable = purchaseDialog as IDuplicatable;
            // A dialog that is not IDuplicatable ends the step even though its button was found.
            if (iDuplicatable == null) yield break;
            // The finger is placed only once the dialog reports ready, with no timeout.
            yield return new WaitUntil(() => iDuplicatable.IsReadyToDuplicate());

            //Find or Create the floating finger
            if(_parentContainer != null)
            {
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }//end of Perform()

    }//end of ShowFingerOnDialogConfirmButton

}//end of namespace
