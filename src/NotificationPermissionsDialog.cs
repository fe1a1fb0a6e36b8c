/*
 * Asks the player to allow notifications. Awake localizes the title and the yes button.
 * Initialize, called by the opener, supplies the body text, the notification name and a function
 * that gives its time. Pressing yes or back requests permission and logs whether registration is
 * in place. If it is and the time is positive, the notification is scheduled, and the dialog then
 * closes.
 */
using System;
using SoltaVex;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.Notifications;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPermissionsDialog : DialogBase
{
	[SerializeField]
	TextMeshProUGUI _titleText;

	[SerializeField]
	TextMeshProUGUI _contentText;

    [SerializeField]
    Button _yesButton;

    string _notificationName;
    Func<long> _notificationTimeFunc;

    void Awake()
    {
        _titleText.text = DataManager.instance.uiLocalizationSettings.notificationDialogTitle.GetLocalized();
        _yesButton.onClick.AddListener(OnYesButtonClicked);

        TextMeshProUGUI yesText = _yesButton.GetComponentInChildren<TextMeshProUGUI>();
        if (yesText != null)
        {
            yesText.text = DataManager.instance.uiLocalizationSettings.doIt.GetLocalized();
        }
    }

    public void Initialize(string content, string notificationName, Func<long> notificationTimeFunc)
    {
        _contentText.text = content;
        _notificationName = notificationName;
        _notificationTimeFunc = notificationTimeFunc;
    }

    private void OnYesButtonClicked()
    {
        LocalNotificationService.instance.RequestNotificationPermission();
        // Registration is checked right after the request, and the result decides both the logged
        // event and whether anything is scheduled.
        bool shouldScheduleNotification = NotificationUtils.IsRegisteredForRemoteNotifications();
        if (shouldScheduleNotification)
        {
            Mentor.Instance.SendEvent(new TPBActionEvent("Notification Permissions Granted", "NotificationPermissionsDialog"));

            // A missing time function gives 0, and any time of 0 or below schedules nothing.
            long targetTime = (_notificationTimeFunc != null) ? _notificationTimeFunc.Invoke() : 0;
            if (targetTime > 0)
            {
                LocalNotificationService.instance.ScheduleNotification(_notificationName, targetTime, 5.0f);
            }
        }
        else
        {
            Mentor.Instance.SendEvent(new TPBActionEvent("Notification Permissions Denied", "NotificationPermissionsDialog"));
        }

        Close();
    }

    /// <summary>
    /// Back is handled the same as yes.
    /// </summary>
    protected override void HandleBackButtonPressed()
    {
        OnYesButtonClicked();
    }
}
