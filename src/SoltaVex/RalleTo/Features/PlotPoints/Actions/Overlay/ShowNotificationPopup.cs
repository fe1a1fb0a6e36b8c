/*
 * Coroutine that shows the notification permission dialog. It passes the dialog localized text,
 * the configured notification name, and the time function that the notification configuration data
 * returns for that name.
 */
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
            // Taps are blocked while the permission dialog asks; its yes schedules the named
            // notification at the time its configuration gives. The step ends when it closes.
            plotPoint.ignoreTaps = true;
            bool complete = false;

            ScreenManager.instance.ShowDialogAsync<NotificationPermissionsDialog>(DialogConstants.NOTIFICATION_PERMISSIONS_DIALOG, true, false, dialog =>
            {
                dialog.Initialize(_text.GetLocalized(), _notificationName, DataManager.instance.notificationConfigurationData.GetNotificationTimeFunc(_notificationName));
                dialog.onClosed += closedDialog =>
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
            });

            yield return new WaitUntil(() => complete);
        }
    }    
}
