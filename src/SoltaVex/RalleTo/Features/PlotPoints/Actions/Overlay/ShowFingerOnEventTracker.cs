/*
 * Attaches the shared floating finger to the reward tracker of the map screen's goal display, and
 * completes in the same frame. While a dim screen exists, it uses the DimScreen component's event
 * tracker object instead.
 */
using System.Collections;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Event Tracker")]
    public class ShowFingerOnEventTracker : FloatingFingerPlotPointAction
    {
        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject expeditionTrackerButton = null;

            // These are read before the branch, so the map screen and its goal display are
            // accessed even when the dim screen path is used.
            var mapScreen = ScreenManager.instance.mapScreen;
            var goalDisplay = mapScreen.goalDisplay;

            if (PlotPointDialog.dimScreen == null)
            {
                _parentContainer = goalDisplay.rewardTracker.transform;
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                expeditionTrackerButton = dimScreen.GetOriginalEventTrackerPrefab();
                _parentContainer = expeditionTrackerButton.transform;
            }

            // Skips the finger when the chosen Transform is null or destroyed.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            // No frames are waited, so the finger is placed in the frame the action starts.
            yield break;
        }
    }//end of ShowFingerOnEventTracker
}//end of namespace
