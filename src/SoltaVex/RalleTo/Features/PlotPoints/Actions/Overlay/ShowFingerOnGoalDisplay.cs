/*
 * Attaches the shared floating finger to the claim button of the goal display item that matches
 * one configured goal target, finishing within the frame it starts. The button comes from the map
 * screen's goal display or, while a dim screen exists, from the DimScreen component's lookup for
 * that target.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Services;
using System;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Goal Display")]
    public class ShowFingerOnGoalDisplay : FloatingFingerPlotPointAction
    {
        //Exposed wrapped attributes
        [SerializeField, WeakReference]
        private AssetReferenceGoalTargetData _goalTargetDataAssetReference = null;

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject duplicateGoalTargetButton = null;
            Button goalTargetButton = null;

            //Configure the floating hand positioning (get original/duplicated references, apply custom positioning for this dialog)
            var mapScreen = ScreenManager.instance.mapScreen;
            var goalDisplay = mapScreen.goalDisplay;
            // This is looked up before the branch, so the goal display is queried for the target
            // even when the dim screen path is taken.
            var goalDisplayItem = goalDisplay.GetGoalDisplayFromData(_goalTargetDataAssetReference.asset);

            if (PlotPointDialog.dimScreen == null)
            {
                // GetComponent returns a component on the same GameObject, so the Transform used
                // here is that of the claim button's own object.
                goalTargetButton = goalDisplayItem.claimButton.GetComponent<Button>();
                _parentContainer = goalTargetButton.transform;
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                duplicateGoalTargetButton = dimScreen.GetOriginalGoalTargetButtonPrefab(_goalTargetDataAssetReference.asset);
                // The string form of GetComponent looks the component up by type name. The parent
                // still comes from the object's own Transform, not from this Button.
                goalTargetButton = duplicateGoalTargetButton.GetComponent("Button") as Button;
                _parentContainer = duplicateGoalTargetButton.transform;
            }

            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }//end of Perform()

    }//end of ShowFingerOnGoalDisplay

}//end of namespace
