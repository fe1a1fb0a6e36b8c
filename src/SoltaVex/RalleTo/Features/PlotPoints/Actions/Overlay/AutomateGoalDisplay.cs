/*
 * Plot point action that passes its serialized flag to the goal service's AutomateDisplay call. It
 * finishes in the same frame, because Perform yields break right after the call.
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
    [PlotPointListedAction("Overlay Actions/Misc/Automate Goal Display")]
    public class AutomateGoalDisplay : PlotPointAction
    {
        /// <summary>
        /// Value handed to AutomateDisplay; it is false unless set in the inspector.
        /// </summary>
        [SerializeField]
        private bool _automate;
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GoalService.instance.AutomateDisplay(_automate);
            yield break;
        }
    }
}
