/*
 * Keeps map notifications keyed by any object, each with a target to scroll to and a rect to pin
 * an icon to. Refresh runs on start, on each map scroll and after each change; it finds the
 * nearest notification above and below the panel to drive the up and down arrows, releases icons
 * whose pin is off screen, and drops entries whose scroll target is gone. Icons come from a pool
 * that grows on demand, and FixedUpdate moves each claimed icon onto its pin every physics step.
 * Pressing an arrow plays a sound and scrolls the map to the notification found by the last
 * Refresh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Core;

public class MapNotificationsPanel : MonoBehaviour
{
	// a MapNotification has a scrollTo property that allows the map's scroll to render this item on screen
	private class MapNotification
	{
		public object notificationData;
		public GameObject scrollTo;
		public RectTransform pinTo;
		public MapNotificationsPanel panel;

		public MapNotification(object notificationObject, GameObject scrollTo, RectTransform pinTo, MapNotificationsPanel panel)
		{
			this.notificationData = notificationObject;
			this.scrollTo = scrollTo;
			// Without an explicit pin, the scroll target's own RectTransform is used, so scrollTo
			// must not be null here.
			this.pinTo = pinTo ?? scrollTo.GetComponent<RectTransform>();
			this.panel = panel;
		}
	}

	#region Inspector Settings
	[SerializeField] private MapScreen _mapScreen;
	#endregion

	#region Inspector Variables
	[SerializeField] private GameObject _upArrow;
	[SerializeField] private GameObject _downArrow;
	[SerializeField] private GameObject _notificationIconPrefab;
	#endregion

	#region Instance Variables
	private bool _hidden;
	private MapNotification _closestAbove;
	private MapNotification _closestBelow;

	private RectTransform _rectTransformCache;
	private Canvas _canvasCache;
	private List<GameObject> _notificationIconsCache = new List<GameObject>();

	private Dictionary<MapNotification, GameObject> _claimedNotificationIcons = new Dictionary<MapNotification, GameObject>();

	private Dictionary<object, MapNotification> _mapNotifications = new Dictionary<object, MapNotification>();
	// A collection we use internally while refreshing to make sure we discard bogus MapNotification entries
	private List<object> _notifcationDataToTrim = new List<object>();
	#endregion

	#region Public Methods
	public void AddNotification(object notificationData, GameObject scrollTo, RectTransform pinTo = null)
	{
		MapNotification mapNotification = new MapNotification(notificationData, scrollTo, pinTo, this);
		// Dictionary.Add throws on a duplicate key, so callers check IsNotificationRegistered
		// first.
		_mapNotifications.Add(notificationData, mapNotification);
		Refresh();
	}

	public bool IsNotificationRegistered(object notificationData)
	{
		return _mapNotifications.ContainsKey(notificationData);
	}

	public void RemoveNotification(object notificationData)
	{
		// The indexer throws KeyNotFoundException if the key was never added.
		ReleaseNotificationIcon(_mapNotifications[notificationData]);
		_mapNotifications.Remove(notificationData);
		Refresh();
	}

	public void RemoveAllNotifications()
	{
		foreach(KeyValuePair<object, MapNotification> entry in _mapNotifications)
		{
			ReleaseNotificationIcon(entry.Value);
		}
		// No Refresh follows, so the arrows keep their state until the next scroll or change.
		_mapNotifications.Clear();
	}
	#endregion

	#region Private Methods
	#region UnityMessages
	private RectTransform _rectTransform
	{
		get
		{
			if(_rectTransformCache == null)
			{
				_rectTransformCache = GetComponent<RectTransform>();
			}
			return _rectTransformCache;
		}
	}

	private Canvas _canvas
	{
		get
		{
			if(_canvasCache == null)
			{
				_canvasCache = GetComponentInParent<Canvas>();
			}
			return _canvasCache;
		}
	}

	private void Start ()
	{
		_mapScreen.onScrollMap += Refresh;
		Refresh();
	}

	private void OnDestroy()
	{
		_mapScreen.onScrollMap -= Refresh;
	}

	private GameObject ClaimNotificationIcon(MapNotification notification)
	{
		// if we already claimed
		if(_claimedNotificationIcons.ContainsKey(notification))
		{
			// A notification that already holds an icon gets the same one back.
			return _claimedNotificationIcons[notification];
		}

		// make sure we have enough cached objects
		if(_notificationIconsCache.Count - _claimedNotificationIcons.Count == 0)
		{
			int iconsToMakeTotal = Mathf.Max(1, Mathf.CeilToInt(_notificationIconsCache.Count * 1.5f));
			while(_notificationIconsCache.Count < iconsToMakeTotal)
			{
				GameObject newIcon = Instantiate(_notificationIconPrefab);
				newIcon.transform.SetParent(_rectTransform, false);
				newIcon.transform.SetAsFirstSibling(); // so that the tween graphic renders on top
				_notificationIconsCache.Add(newIcon);
			}
		}

		// toggle
		IEnumerable<GameObject> unclaimedIcons = _notificationIconsCache.Except(_claimedNotificationIcons.Values);
		GameObject icon = unclaimedIcons.First();
		_claimedNotificationIcons.Add(notification, icon);
		icon.SetActive(true);

		foreach(GameObject unusedIcon in unclaimedIcons)
		{
			if(unusedIcon != icon)
			{
				unusedIcon.SetActive(false);
			}
		}

		return icon;
	}

	private void ReleaseNotificationIcon(MapNotification notification)
	{
		if(_claimedNotificationIcons.ContainsKey(notification))
		{
			// Releasing hides the icon and returns it to the pool by dropping it from the claimed
			// map.
			_claimedNotificationIcons[notification].SetActive(false);
			_claimedNotificationIcons.Remove(notification);
		}
	}

	private void FixedUpdate()
	{
		foreach(KeyValuePair<MapNotification, GameObject> entry in _claimedNotificationIcons)
		{
			Rect fullWorldRect = entry.Key.pinTo.GetWorldRect();
			// Each claimed icon sits at the min corner of the rect that GetWorldRect returns for
			// its pin.
			entry.Value.transform.position = fullWorldRect.min;
		}
	}

	private void Refresh()
	{
		// Starting at MaxValue lets the first candidate on each side win.
		float closestDistanceAboveSoFar = float.MaxValue;
		float closestDistanceBelowSoFar = float.MaxValue;
		_closestAbove = _closestBelow = null;

		Rect screenRect = _rectTransform.GetScreenRect(_canvas.worldCamera);
		// The whole screen in pixels, used to test whether a pin is visible at all.
		Rect coveredScreenRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);

		foreach(MapNotification notification in _mapNotifications.Values)
		{
			// A destroyed target compares equal to null; such entries are only queued here because
			// removing from the dictionary while enumerating it throws.
			bool mapNotificationWithValidData = notification.scrollTo != null && notification.scrollTo.transform != null;
			if(!mapNotificationWithValidData)
			{
				_notifcationDataToTrim.Add(notification.notificationData);
				continue;
			}

			// convert the scroll-to's worldspace location into a panel-size-relative normalized screen space
			Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(_canvas.worldCamera, notification.scrollTo.transform.position);
			Vector2 normalized = screenPosition.NormalizeWithin(screenRect);

			// notification is below the bottom edge of the panel
			float distanceFromBottomEdge = 0f - normalized.y;
			// The code treats normalized y from 0 to 1 as inside the panel. For example, y = -0.3
			// gives a distance of 0.3 below, and y = 1.2 gives 0.2 above; the smallest distance on
			// each side wins.
			if(distanceFromBottomEdge > 0f)
			{
				if(distanceFromBottomEdge < closestDistanceBelowSoFar)
				{
					closestDistanceBelowSoFar = distanceFromBottomEdge;
					_closestBelow = notification;
				}
			}

			// notification is above the top edge of the panel
			float distanceFromTopEdge = normalized.y - 1f;
			if(distanceFromTopEdge > 0f)
			{
				if(distanceFromTopEdge < closestDistanceAboveSoFar)
				{
					closestDistanceAboveSoFar = distanceFromTopEdge;
					_closestAbove = notification;
				}
			}

			// release the icon of a notification whose pin point is off screen
			Rect notificationWorldRect = notification.pinTo.GetScreenRect(_canvas.worldCamera);
			// A pin that does not overlap the screen loses its icon, which goes back to the pool.
			bool isPinPointVisibleOnMap = notificationWorldRect.Overlaps(coveredScreenRect);
			if(!isPinPointVisibleOnMap)
			{
				ReleaseNotificationIcon(notification);
			}
		}

		// discard the entries found invalid above
		foreach(object notificationObject in _notifcationDataToTrim)
		{
			_mapNotifications.Remove(notificationObject);
		}
		// empty the collection
		_notifcationDataToTrim.Clear();

		// Each arrow shows only when the arrows are not hidden and a notification lies on that
		// side.
		_upArrow.SetActive(!_hidden && _closestAbove != null);
		_downArrow.SetActive(!_hidden && _closestBelow != null);
	}
	#endregion
	#region Public Methods
	public void ShowArrows(bool show)
	{
		// Stores the flag and refreshes at once so the arrows update immediately.
		_hidden = !show;
		Refresh();
	}
	public void HandlePressUpArrow()
	{
		//Play Sound
		if(_closestAbove != null)
		{
			SoltaVex.Singleton<AudioController>.instance.PlaySound(DataManager.instance.audioConfigurationData.redArrow.asset, 1f);
			_mapScreen.ScrollToFrame(_closestAbove.scrollTo);
		}
	}

	public void HandlePressDownArrow()
	{
		//Play Sound
		if(_closestBelow != null)
		{
			SoltaVex.Singleton<AudioController>.instance.PlaySound(DataManager.instance.audioConfigurationData.redArrow.asset, 1f);
			_mapScreen.ScrollToFrame(_closestBelow.scrollTo);
		}
	}
	#endregion
	#endregion
}
