using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Show/Notification Popup")]
    public class ShowNotificationPopup : PlotPointAction
    {
        [Header("Text")]
        [SerializeField]
        private LocalizableString _text;

        [Header("Notification Name")]
        [SerializeField]
        private string _notificationName = string.Empty;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Taps are blocked and restored in the same frame, and complete is already true before
            // the wait. WaitUntil therefore returns on its first check.
            plotPoint.ignoreTaps = true;
            bool complete = false;

            plotPoint.ignoreTaps = false;
            complete = true;

            yield return new WaitUntil(() => complete);
        }
    }    
}
