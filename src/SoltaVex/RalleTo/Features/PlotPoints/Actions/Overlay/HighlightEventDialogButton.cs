/*
 * Waits for an event dialog under the dialog container, picks one of its buttons by the serialized
 * dialog and button choices, and makes the player click it. Without a dim overlay only
 * EventLeaveDialog is handled: its Cancel, Close or Confirm button is chosen and made
 * non-interactable. With an overlay, DimScreen supplies the original button for the chosen dialog.
 * The coroutine then waits until the dialog, seen as IDuplicatable, reports it is ready,
 * re-enables the button, triggers Attracting and waits for the click. Cleanup removes the
 * listener, the dim and the floating finger.
 */
using UnityEngine.Serialization;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Event Dialog Button")]
    public class HighlightEventDialogButton : PlotPointAction
    {
        /// <summary>
        /// Selects which dialog the overlay branch asks DimScreen for. The non-overlay branch acts
        /// only when this is EventLeaveDialog.
        /// </summary>
        [SerializeField] private ActionableEventDialogs _eventDialog;
        /// <summary>
        /// Picks the EventLeaveDialog button. A value other than Cancel, Close or Confirm leaves
        /// button null.
        /// </summary>
        [SerializeField] private ActionableDialogButtons _eventDialogButton;

        public HighlightEventDialogButton()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            IEventDialog eventDialog = null;
            UnityEngine.UI.Button button = null;

            // The null check comes after the yield, so at least one frame passes even when the
            // dialog is already present.
            do
            {
                // Find the Event dialog on the Dialog canvas (the Dialog prefab)
                eventDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IEventDialog>();

                yield return null;
            }
            while (eventDialog == null);

            if (PlotPointDialog.dimScreen == null)
            {
                if (_eventDialog == ActionableEventDialogs.EventLeaveDialog)
                {
                    if (_eventDialogButton == ActionableDialogButtons.Cancel)
                    {
                        // The as-cast gives null if the IEventDialog found is some other dialog
                        // type, so the serialized choice has to match the dialog on screen.
                        button = (eventDialog as EventLeaveDialog).GetCancelButton().GetComponent<UnityEngine.UI.Button>();
                    }
                    else if (_eventDialogButton == ActionableDialogButtons.Close)
                    {
                        button = (eventDialog as EventLeaveDialog).GetCloseButton().GetComponent<UnityEngine.UI.Button>();
                    }
                    else if (_eventDialogButton == ActionableDialogButtons.Confirm)
                    {
                        button = (eventDialog as EventLeaveDialog).GetConfirmButton().GetComponent<UnityEngine.UI.Button>();
                    }

                    // Disable the button until we're ready to enable it again
                    if (null != button)
                    {
                        button.interactable = false;
                    }
                }
            }
            else
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                var buttonObject = dimScreen.GetOriginalEventDialogButton(_eventDialog);
                // If there is no original button for this dialog, the action ends here without
                // touching ignoreTaps.
                if (buttonObject == null)
                {
                    yield break;
                }
                button = buttonObject.GetComponent<UnityEngine.UI.Button>();
            }

            var duplicatable = eventDialog as IDuplicatable;
            // A dialog that does not implement IDuplicatable ends the action here, before the
            // button is re-enabled or highlighted.
            if (duplicatable == null)
            {
                yield break;
            }

            // The button is re-enabled only after IsReadyToDuplicate returns true, so it stays
            // unclickable until then.
            yield return new WaitUntil(() => duplicatable.IsReadyToDuplicate());

            if (null != button)
            {
                button.interactable = true;
            }

            if (button != null)
            {
                UnityEngine.Animator animator = button.GetComponent<Animator>();
                bool complete = false;
                UnityEngine.Events.UnityAction stop = () =>
                {
                    if (null != animator)
                    {
                        animator.SetTrigger("Normal");
                    }
                    plotPoint.ignoreTaps = false; complete = true;
                };

                if (null != animator)
                {
                    animator.SetTrigger("Attracting");
                }

                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(stop);

                // WaitUntil checks the flag once per frame, as the polling loops in the other
                // highlight actions do.
                yield return new WaitUntil(() => complete);

                button.onClick.RemoveListener(stop);
                if (PlotPointDialog.dimScreen != null)
                {
                    var dimScreenRemove = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dimScreenRemove.removeDim();
                }

                if (PlotPointDialog.floatingFinger != null)
                {
                    UnityEngine.Object.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
            yield break;
        }
    }
}
