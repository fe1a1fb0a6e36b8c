/*
 * Holds notification definitions and finds them by reference name, scanning in array order so that
 * the first match wins. GetNotificationTimeFunc chooses a delegate that computes a time value when
 * it is invoked.
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

[CreateAssetMenu(menuName = "Settings/Notifications")]
public class NotificationConfigurationData : ScriptableObject
{
	[SerializeField] private NotificationData[] _notifications;

	public CrossPlatformNotification GetNotification(string notificationName)
	{
		foreach (NotificationData notificationData in _notifications)
		{
			if (notificationData.referenceName == notificationName)
			{
				return notificationData.ToCrossPlatformNotification();
			}
		}
		return null;
	}

	public int GetNumNotificationNames()
	{
		return _notifications.Length;
	}

	/// <summary>
	/// Any index outside 0 to Length - 1 returns an empty string instead of throwing.
	/// </summary>
	public string GetNthNotificationName(int index)
	{
		if (index >= 0 && index < _notifications.Length)
		{
			NotificationData notificationData = _notifications[index];
			return notificationData.referenceName;
		}
		return string.Empty;
	}

	public long GetDefaultNotificationTime(string notificationName)
	{
		foreach (NotificationData notificationData in _notifications)
		{
			if (notificationData.referenceName == notificationName)
			{
				return notificationData.notificationDuration;
			}
		}
		return 0L;
	}

	/// <summary>
	/// "TimerTrunk" and "EventTimerTrunk" read the store timer interval, and "VideoAd" reads the ad
	/// bonus duration. Any other name falls back to the configured duration, which is 0 when the
	/// name is unknown. Each delegate reads its value when called, not when it is created.
	/// </summary>
	public Func<long> GetNotificationTimeFunc(string notificationName)
	{
		switch (notificationName)
		{
			case "TimerTrunk":
			case "EventTimerTrunk":
				return () => (long) DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds;
			case "VideoAd":
				return () => (long) DataManager.instance.adBonusData.GetBonusDuration();
			default:
				return () => GetDefaultNotificationTime(notificationName);
		}
	}
}
