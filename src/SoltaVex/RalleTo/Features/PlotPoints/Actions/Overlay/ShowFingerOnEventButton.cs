/*
 * Attaches the shared floating finger to the map screen's event button, all within one frame. It
 * uses the map screen's event button container when no dim screen exists, and the DimScreen
 * component's event button prefab otherwise.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Event Button")]
    public class ShowFingerOnEventButton : FloatingFingerPlotPointAction
    {
        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject duplicateEventButton = null;
            Button eventButton = null;

            if(PlotPointDialog.dimScreen == null)
            {
                _parentContainer = ScreenManager.instance.mapScreen.eventButtonContainer.transform;
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                // The returned object itself becomes the parent, while the live branch uses the
                // container that holds the button.
                duplicateEventButton = dimScreen.GetOriginalEventButtonPrefab();
                _parentContainer = duplicateEventButton.transform;
            }

            // This is false for a null or destroyed Transform, which skips the finger setup.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }//end of ShowFingerOnEventButton
}//end of namespace
