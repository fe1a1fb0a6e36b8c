using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    /// <summary>
    /// Points at a chosen button of an open event dialog once the dialog is ready to duplicate.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Event Dialog Button")]
    public class ShowFingerOnEventDialogButton : FloatingFingerPlotPointAction
    {
        //Exposed attribtues
        [SerializeField]
        private ActionableEventDialogs _eventDialog = ActionableEventDialogs.LeaveDialog;

        /// <summary>
        /// Which button of the event dialog to target; only read for the leave dialog.
        /// </summary>
        [SerializeField]
        private ActionableDialogButtons _eventDialogButton = ActionableDialogButtons.Confirm;

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            IEventDialog eventDialog = null;
            Button button = null;

            //HACK: Wait till the dialog pops up
            do
            {
                // Polled every frame with no timeout; the yield also runs on the frame the dialog
                // is found.
                eventDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IEventDialog>();
                yield return null;
            } while (eventDialog == null);

            //Configure the floating hand positioning (get original/duplicated references, apply custom positioning for this dialog)
            var dimScreen = PlotPointDialog.dimScreen != null ? PlotPointDialog.dimScreen.GetComponent<DimScreen>() : null;
            // Only the leave dialog is handled; any other dialog choice leaves the button null and
            // ends the step.
            if (_eventDialog == ActionableEventDialogs.LeaveDialog)
            {
                if (_eventDialogButton == ActionableDialogButtons.Cancel)
                {
                    button = (eventDialog as EventLeaveDialog).GetCancelButton().GetComponent<Button>();
                }
                else if (_eventDialogButton == ActionableDialogButtons.Close)
                {
                    button = (eventDialog as EventLeaveDialog).GetCloseButton().GetComponent<Button>();
                }
                else if (_eventDialogButton == ActionableDialogButtons.Confirm)
                {
                    button = (eventDialog as EventLeaveDialog).GetConfirmButton().GetComponent<Button>();
                }
            }

            // No matching button ends the step without a finger.
            if (button == null) yield break;

            //Properly configure the floating hand
            _parentContainer = button.transform;

            //HACK: Wait until the dialog is ready to duplicate
            IDuplicatable iDuplicatable = eventDialog as IDuplicatable;
            // A dialog that is not IDuplicatable ends the step before the finger is placed.
            if (iDuplicatable == null) yield break;
            // Waits with no timeout until the dialog reports it is ready.
            yield return new WaitUntil(() => iDuplicatable.IsReadyToDuplicate());

            //Find or Create the floating finger
            if (_parentContainer != null)
            {
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }//end of Perform()

    }//end of ShowFingerOnEventDialogButton

}//end of namespace
