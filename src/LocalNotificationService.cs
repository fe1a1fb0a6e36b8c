/*
 * Schedules, cancels and reacts to local notifications through the native plugin's
 * NotificationService. It keeps a name-to-ID record of each scheduled notification in the current
 * user's notification state so it can be cancelled by name later. Awake subscribes to the plugin's
 * launch and receive events, and a launch notification that arrives before Initialize is held and
 * replayed at the end of Initialize. Each handled notification is passed to listeners, and launch
 * ones are also reported to Mentor, then cancelled and removed from the record.
 */
using SoltaVex.Services.Mentor;
using Debug = SoltaVex.Core.Debug;
using GenericStore = SoltaVex.GenericStore.GenericStore;
using System;
using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class LocalNotificationService : ServiceBase, IResettable
{
    public event Action<CrossPlatformNotification> onLaunchedWithNotification = delegate { };
    public event Action<CrossPlatformNotification> onReceivedNotification = delegate { };

    public static LocalNotificationService instance { get { return _instance; } }

    /// <summary>
    /// Only clears the static reference; the plugin event subscriptions stay until OnDestroy.
    /// </summary>
    void IResettable.Reset() { _instance = null; }

    void Awake()
    {
        _instance = this;
        _instance.RegisterForReset();
        NotificationService.DidLaunchWithLocalNotificationEvent += OnLaunchedWithLocalNotification;
        NotificationService.DidReceiveLocalNotificationEvent += OnReceivedLocalNotification;
    }

	public override void Initialize()
	{
		base.Initialize();

        // this has to be done before requesting permissions, scheduling notifications, etc.
        NPBinding.NotificationService.ClearNotifications();

        RequestNotificationPermission ();

        // A launch notification that fired before initialization is replayed here once: listeners
        // are notified, Mentor gets an event carrying the stored name for its ID, then the
        // notification is cancelled and dropped from the record before the cache is cleared.
        if (_cachedLaunchNotification != null)
        {
            if (onLaunchedWithNotification != null)
            {
                onLaunchedWithNotification(_cachedLaunchNotification);
            }

            string notificationId = UserData.current.notificationState.GetNameForStoredNotification(_cachedLaunchNotification.GetNotificationID());
            Mentor.Instance.SendEvent(new PushNotificationEvent(PushNotificationEvent.NotificationType.Local, notificationId, string.Empty));

            RemoveNotificationById(_cachedLaunchNotification.GetNotificationID());
            _cachedLaunchNotification = null;
        }

        _initialized = true;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        NotificationService.DidLaunchWithLocalNotificationEvent -= OnLaunchedWithLocalNotification;
        NotificationService.DidReceiveLocalNotificationEvent -= OnReceivedLocalNotification;
    }

    /**
     * Methods
     */
    public void RequestNotificationPermission(){
		UserData.current.notificationState.permissionRequested = true;

		//Note: Notification permission prompt will be displayed on iOS 10+ devices. 
		//iOS devices below iOS 10 do not have a concept of requesting notification access and hence this method doesn't have any impact on those devices.
		NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
		// Besides the local notification types registered above, this also registers for remote
		// push through OneSignal.
		OneSignal.RegisterForPushNotifications(); 
	}

	public void ScheduleNotification(string notificationName, long notifyInSeconds){
		// Cancelling any earlier notification with this name first keeps at most one pending per
		// name, and this happens even when the configuration has no entry and nothing new is
		// scheduled.
		RemoveNotificationByName(notificationName);

		//Create and schedule local notification.
		CrossPlatformNotification notification = DataManager.instance.notificationConfigurationData.GetNotification(notificationName);
		if(notification != null){
			// The fire time is the local clock plus the offset, so notifyInSeconds 3600 schedules
			// it one hour from now.
			notification.FireDate = DateTime.Now.AddSeconds(notifyInSeconds);
			NPBinding.NotificationService.ScheduleLocalNotification(notification);

			//Vital: Save notification to cancel it at later point in time
			UserData.current.notificationState.AddStoredNotification(notification.GetNotificationID(), notificationName, notification.FireDate);
		}

	}

    public void ScheduleNotification(string notificationName, long notifyInSeconds, float delay)
    {
        // Example: delay 5 and notifyInSeconds 60 fire about 65 seconds after this call, since the
        // offset is counted from when the wait ends. The coroutine runs on this component, so it
        // stops if its GameObject is destroyed or deactivated first.
        StartCoroutine(ScheduleNotificationCoroutine(notificationName, notifyInSeconds, delay));
    }

    public void CancelNotification(string notificationName)
    {
        try
        {
            if (string.IsNullOrEmpty(notificationName) == false)
                RemoveNotificationByName(notificationName);
        }
        catch (Exception e)
        {
            // Null or empty names are skipped, and failures while cancelling are logged and not
            // rethrown.
            Debug.LogError("LocalNotifService.CancelNotification: exception occured [" + e.Message + "].");
        }
    }

    private IEnumerator ScheduleNotificationCoroutine(string notificationName, long notifyInSeconds, float delay)
    {
        if (delay > 0.0f) // if there is a delay then waits
        {
            yield return new WaitForSeconds(delay);
        }

        this.ScheduleNotification(notificationName, notifyInSeconds);
    }

	private void RemoveNotificationByName(string notificationName){
		string notificationID = UserData.current.notificationState.GetIdForStoredNotification(notificationName);

		// Looks up the plugin ID from the stored name, cancels it with the plugin, then deletes
		// the stored record.
		NPBinding.NotificationService.CancelLocalNotification(notificationID);
		UserData.current.notificationState.RemoveStoredNotification(notificationName);
	}

    private void RemoveNotificationById(string notificationId)
    {
        NPBinding.NotificationService.CancelLocalNotification(notificationId);

        string notificationName = UserData.current.notificationState.GetNameForStoredNotification(notificationId);
        UserData.current.notificationState.RemoveStoredNotification(notificationName);
    }

	private void OnLaunchedWithLocalNotification(CrossPlatformNotification notification)
	{
		if(_initialized)
		{
			if(onLaunchedWithNotification != null)
			{
				onLaunchedWithNotification(notification);
			}

			string notificationId = UserData.current.notificationState.GetNameForStoredNotification(notification.GetNotificationID());
			Mentor.Instance.SendEvent(new PushNotificationEvent(PushNotificationEvent.NotificationType.Local, notificationId, string.Empty));
			
			RemoveNotificationById(notification.GetNotificationID());
		}
		else
		{
            // Before Initialize has run the notification is only cached, and a second early launch
            // notification would replace the first.
            _cachedLaunchNotification = notification;
		}
	}

	private void OnReceivedLocalNotification(CrossPlatformNotification notification)
	{
        if (onReceivedNotification != null)
        {
            onReceivedNotification(notification);
        }

		// Received notifications are passed to listeners and then cancelled and removed from the
		// stored record, without a Mentor event.
		RemoveNotificationById(notification.GetNotificationID());
	}

    private int _cachedPushNotifCount;


    /**
     * Fields
     */
    static LocalNotificationService _instance;

    private bool _initialized = false;
    private CrossPlatformNotification _cachedLaunchNotification = null;
}
