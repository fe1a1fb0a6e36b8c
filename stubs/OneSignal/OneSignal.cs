// Stand-in for the OneSignal push SDK for Unity (global class OneSignal): push registration and player tags are
// kept in memory on this machine; nothing is sent.
using System;
using System.Collections.Generic;

public static class OneSignal
{
	static readonly Dictionary<string, string> _tags = new Dictionary<string, string>();

	// The tags set on this player, by key.
	public static IReadOnlyDictionary<string, string> tags => _tags;

	// Whether the app asked for push notifications.
	public static bool registeredForPushNotifications { get; private set; }

	public static void SendTag(string key, string value)
	{
		_tags[key] = value;
	}

	// The app id given at start-up, and the handler for opened notifications (none arrive on this machine).
	public static string appId { get; private set; }
	public static Action<OSNotificationOpenedResult> notificationOpened { get; private set; }

	public static UnityBuilder StartInit(string id)
	{
		appId = id;
		return new UnityBuilder();
	}

	public class UnityBuilder
	{
		public UnityBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
		{
			notificationOpened = handler;
			return this;
		}

		public void EndInit()
		{
		}
	}

	public static void RegisterForPushNotifications()
	{
		registeredForPushNotifications = true;
	}
}

public class OSNotificationOpenedResult
{
	public OSNotification notification;
}

public class OSNotification
{
	public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
	public string title;
}
