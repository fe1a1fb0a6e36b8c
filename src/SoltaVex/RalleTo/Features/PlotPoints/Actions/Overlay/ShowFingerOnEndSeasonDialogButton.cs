/*
 * Attaches the shared floating finger to the yes button of an end-season dialog. Without a dim
 * screen, it scans the dialog container's direct children each frame until one holds an
 * EndSeasonDialog. With a dim screen, it takes the button from the DimScreen component at once,
 * without waiting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/End Season Dialog Button")]
    public class ShowFingerOnEndSeasonDialogButton : FloatingFingerPlotPointAction
    {
        //Private attributes
        private Transform _parentContainer = null; 

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            EndSeasonDialog endSeasonDialog = null;

            if(PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;

                // Keeps polling until a matching child turns up. Only direct children of the
                // container are inspected, not deeper descendants.
                while (!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        endSeasonDialog = child.gameObject.GetComponent<EndSeasonDialog>();

                        if (endSeasonDialog != null)
                        {
                            _parentContainer = endSeasonDialog.yesButton.transform;
                            isDialogFound = true;
                            break;
                        }
                    }

                    // A frame is yielded even after a match, so the finger is placed one frame
                    // after the dialog is found.
                    yield return null;
                }
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                // The DimScreen lookup runs immediately, and the dialog container is never
                // searched on this path.
                _parentContainer = dimScreen.GetOriginalEndSeasonDialogButton().transform;
            }

            //For both cases above.
            if (_parentContainer != null)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }
    }//end of ShowFingerOnEndSeasonDialogButton
}//end of namespace
