/*
 * Attaches the shared floating finger to the multiplier button, completing in one frame. The
 * button comes from the map screen when no dim screen exists, and from the DimScreen component's
 * multiplier button prefab otherwise.
 */
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Multiplier Button")]
    public class ShowFingerOnMultiplierButton : FloatingFingerPlotPointAction
    {
        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject multiplierButton = null;
            Button multiplierButtonUI = null;

            // When a dim screen is present, the parent comes from its DimScreen component rather
            // than from the live map button.
            if(PlotPointDialog.dimScreen == null)
            {
                _parentContainer = ScreenManager.instance.mapScreen.multiplierButton.transform;
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                multiplierButton = dimScreen.GetOriginalMultiplierButtonPrefab();
                _parentContainer = multiplierButton.transform;
            }

            // Skips setup when the Transform is null or destroyed.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            // No yield occurs, so the enumerator finishes on its first step.
            yield break;
        }
    }//end of ShowFingerOnMultiplierButton
}//end of namespace
