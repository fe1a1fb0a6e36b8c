// Stand-in for VoxelBusters Native Plugins' local notifications (VoxelBusters.NativePlugins: NotificationService,
// CrossPlatformNotification, NotificationType): notifications are scheduled and listed in memory on this machine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
	[Flags]
	public enum NotificationType
	{
		None = 0,
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	public class CrossPlatformNotification
	{
		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string TickerText { get; set; }
		}

		public string AlertBody { get; set; }
		public string SoundName { get; set; }
		public DateTime FireDate { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }

		// Given when the notification is scheduled.
		internal string id;

		public string GetNotificationID()
		{
			return id;
		}
	}

	public class NotificationService
	{
		public static event Action<CrossPlatformNotification> DidLaunchWithLocalNotificationEvent;
		public static event Action<CrossPlatformNotification> DidReceiveLocalNotificationEvent;

		readonly List<CrossPlatformNotification> _scheduled = new List<CrossPlatformNotification>();

		// The kinds of notification the player allowed.
		public NotificationType registeredTypes { get; private set; }

		// Notifications waiting for their fire date or shown and not yet cleared, soonest first.
		public IList<CrossPlatformNotification> scheduledNotifications => _scheduled.OrderBy(n => n.FireDate).ToList();

		public void RegisterNotificationTypes(NotificationType notificationTypes)
		{
			registeredTypes = notificationTypes;
		}

		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			if (notification.id == null)
			{
				notification.id = Guid.NewGuid().ToString("N");
			}
			if (!_scheduled.Contains(notification))
			{
				_scheduled.Add(notification);
			}
			return notification.id;
		}

		public void CancelLocalNotification(string notificationID)
		{
			_scheduled.RemoveAll(n => n.id == notificationID);
		}

		// Clears the notifications already shown: those whose fire date has passed.
		public void ClearNotifications()
		{
			DateTime now = DateTime.Now;
			_scheduled.RemoveAll(n => n.FireDate <= now);
		}
	}
}
