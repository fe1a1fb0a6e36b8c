/*
 * Coroutine that opens the new goal dialog for the configured goal target and holds the plot
 * point, with taps ignored, until that dialog closes.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Show/New Goal")]
    public class ShowNewGoal : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceGoalTargetData _goalTargetDataAssetReference;
        
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            plotPoint.ignoreTaps = true;
            bool complete = false;

            ScreenManager.instance.ShowDialogAsync<NewGoalDialog>("NewGoalDialog", true, false, (NewGoalDialog dialog) =>
            {
                dialog.Setup(_goalTargetDataAssetReference.asset);
                // Subscribing to onClosed inside the load callback ties completion to the player
                // closing the dialog, not to the dialog appearing.
                dialog.onClosed += (closedDialog) =>
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
            });

            yield return new WaitUntil(() => complete);
        }
    }    
}
