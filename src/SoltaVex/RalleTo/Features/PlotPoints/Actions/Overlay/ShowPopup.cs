/*
 * Coroutine that opens an FTUEDialog with a localized title, content and button text plus a button
 * delay. It keeps plot point taps ignored until that dialog closes.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Show/Popup")]
    public class ShowPopup : PlotPointAction
    {
        [SerializeField]
        private LocalizableString _title;

        [SerializeField]
        private LocalizableString _content;
        
        [SerializeField]
        private LocalizableString _button;

        /// <summary>
        /// Seconds value passed through to FTUEDialog.Initialize along with the three localized
        /// strings.
        /// </summary>
        [SerializeField]
        private float _buttonShowSeconds;
        
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            plotPoint.ignoreTaps = true;
            bool complete = false;

            ScreenManager.instance.ShowDialogAsync<FTUEDialog>("FTUEDialog", true, false, (FTUEDialog dialog) =>
            {
                dialog.Initialize(_title.GetLocalized(), _content.GetLocalized(), _button.GetLocalized(), _buttonShowSeconds);
                // Completion is tied to onClosed, so the step waits for the player to dismiss the
                // popup.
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
