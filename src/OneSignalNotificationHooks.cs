using SoltaVex.Services.Mentor;

/// <summary>
/// Starts the OneSignal push service with the build's app id and reports each push notification
/// the player opens to Mentor, as local notifications are reported by LocalNotificationService.
/// </summary>
public static class OneSignalNotificationHooks
{
    private const string SOURCE = "OneSignal";

    private static bool _isInitialized;

    public static void Initialize(string appId)
    {
        if (_isInitialized)
        {
            return;
        }

        if (string.IsNullOrEmpty(appId))
        {
            UnityEngine.Debug.LogWarning("OneSignalNotificationHooks: no OneSignal app id is set, push notifications are off.");
            return;
        }

        OneSignal.StartInit(appId)
            .HandleNotificationOpened(result =>
            {
                bool hasPayload = result != null && result.notification != null && result.notification.payload != null;
                ReportNotificationOpened(hasPayload ? result.notification.payload.title : string.Empty);
            })
            .EndInit();
        _isInitialized = true;
    }

    /// <summary>
    /// name is the title of the opened push notification.
    /// </summary>
    private static void ReportNotificationOpened(string name)
    {
        Mentor.Instance.SendEvent(new PushNotificationEvent(PushNotificationEvent.NotificationType.Remote, name, SOURCE));
    }
}
