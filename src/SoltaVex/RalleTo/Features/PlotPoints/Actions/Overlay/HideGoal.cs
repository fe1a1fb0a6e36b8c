/*
 * Plot point action that calls HideGoal on the goal service singleton and finishes at once,
 * without waiting on any frame or callback.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Misc/Hide Goal")]
    public class HideGoal : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GoalService.instance.HideGoal();
            yield break;
        }
    }    
}
