using System;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Core;
using System.Linq;

/// <summary>
/// Maps string tags to a state check and the triggers that re-run it. Subscribers are told only
/// when the result changes.
/// </summary>
public class NotificationManager : MonoBehaviour
{
		public enum NotificationTrigger
	{
		CashChanged,
		HashCoinsChanged,
		AdReady
	}
	class NotificationItem
	{
		public List<NotificationTrigger> triggers;
		public Func<bool> evaluate;
		public Action<bool> callback;
		/// <summary>
		/// Null until first delivered, so the next check always notifies.
		/// </summary>
		public bool? state;
		public NotificationItem(Func<bool> evaluate, List<NotificationTrigger> triggers)
		{
			this.evaluate = evaluate;
			this.triggers = triggers;
		}
	}
	private static NotificationManager _instance;
	private Dictionary<string, NotificationItem> _registeredNotifications = new Dictionary<string, NotificationItem>();
	private Dictionary<NotificationTrigger, List<string>> _registeredNotificationTriggerMap = new Dictionary<NotificationTrigger, List<string>>();
	public static NotificationManager instance
	{ 
		get {
			if (_instance == null)
			{
				// Found lazily in the scene; stays null if none exists.
				_instance = GameObject.FindObjectOfType<NotificationManager>();
			}
			return _instance;
		} 
	}

	/// <summary>
	/// Must run before RegisterNotification, since the trigger lists are created here. A second
	/// call throws on the duplicate dictionary keys.
	/// </summary>
	public void Initialize()
	{
		// initialize event handlers
		UserData.current.onCashChanged += HandleCashChanged;
		UserData.current.onHashCoinsChanged += HandleHashCoinsChanged;
		AdMediation.instance.onVideoAvailabilityChanged += HandleVideoAvailabilityChanged;

		// initialize trigger map
		_registeredNotificationTriggerMap.Add(NotificationTrigger.CashChanged, new List<string>());
		_registeredNotificationTriggerMap.Add(NotificationTrigger.HashCoinsChanged, new List<string>());
		_registeredNotificationTriggerMap.Add(NotificationTrigger.AdReady, new List<string>());
	}
	void HandleCashChanged(UserData user, double value)
	{
		// check on notifications that trigger on cash changed
		CheckNotifications(_registeredNotificationTriggerMap[NotificationTrigger.CashChanged]);
	}
	void HandleHashCoinsChanged(UserData user, double value)
	{
		// check on notifications that trigger on hashcoin changed
		CheckNotifications(_registeredNotificationTriggerMap[NotificationTrigger.HashCoinsChanged]);
	}
	void HandleVideoAvailabilityChanged(bool available)
	{
		// if video is available, check on those notifications
		if (available)
		{
			// Only ads becoming available trigger a recheck; losing availability does not.
			CheckNotifications(_registeredNotificationTriggerMap[NotificationTrigger.AdReady]);
		}
	}
	void CheckNotifications(List<string> tagList)
	{
		for (int i = 0; i < tagList.Count; i++)
		{
			// Every tag in the list must be registered, which Register and Unregister keep in
			// sync.
			NotificationItem item = _registeredNotifications[tagList[i]];
			bool newState =  item.evaluate();
			// if this state was already calculated and this was from an update triggering the recalculate
			// then don't invoke the notifications because we don't care about changes to the same state
			if (item.state.HasValue && newState == item.state)
			{
				continue;
			}
			// invoke callback for notification change
			if(item.callback != null)
			{
				// State is stored only when there is a subscriber, so a later subscriber receives
				// a freshly computed value.
				item.state = newState;
				item.callback(item.state.Value);
			}
			
		}
	}
	public void RegisterNotification(Func<bool> evaluate, string tag, List<NotificationTrigger> triggers)
	{
		// A duplicate tag is ignored, and the first evaluate and triggers are kept.
		if (!_registeredNotifications.ContainsKey(tag))
		{
			_registeredNotifications.Add(tag, new NotificationItem(evaluate, triggers));
			// setup trigger map
			for (int i = 0; i < triggers.Count; i++)
			{
				// Each trigger must be one of the keys added in Initialize.
				_registeredNotificationTriggerMap[triggers[i]].Add(tag);
			}
			
		}
	}
	public void UnregisterNotification(string tag)
	{
		if (_registeredNotifications.ContainsKey(tag))
		{
			for (int i = 0; i < _registeredNotifications[tag].triggers.Count; i++)
			{
				_registeredNotificationTriggerMap[_registeredNotifications[tag].triggers[i]].Remove(tag);
			}
			_registeredNotifications.Remove(tag);
		}
	}
	public void SubscribeNotification(string tag, Action<bool> callback)
	{
		if (_registeredNotifications.ContainsKey(tag))
		{
			// The check runs right away, but a new subscriber gets a call only if the state is
			// unset or has changed.
			_registeredNotifications[tag].callback += callback;
			// check notification
			CheckNotifications(new List<string>() { tag });
		}
	}
	public void UnsubscribeNotification(string tag, Action<bool> callback)
	{
		if (_registeredNotifications.ContainsKey(tag))
		{
			// The stored state is kept, so resubscribing does not repeat an unchanged value.
			_registeredNotifications[tag].callback -= callback;
		}
	}
	public bool IsNotificationRegistered(string tag)
	{
		return _registeredNotifications.ContainsKey(tag);
	}
	/// <summary>
	/// Evaluates the notification tag. Return false if not found
	/// </summary>
	/// <returns><c>true</c>, if state was checked, <c>false</c> otherwise.</returns>
	/// <param name="tag">Tag.</param>
	public bool CheckNotificationState(string tag)
	{
		if (_registeredNotifications.ContainsKey(tag))
		{
			// Evaluates directly, without updating state or invoking callbacks.
			return _registeredNotifications[tag].evaluate();
		}
		return false;
	}
}
