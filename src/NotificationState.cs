/*
 * Persists scheduled notifications as a list of id, name and fire-time records, plus a flag for
 * whether permission was already requested. AddStoredNotification appends entries, and entries are
 * looked up linearly by name or by id and removed by name. Callers can also walk the list by
 * position with GetNumStoredNotifications and the Nth accessors.
 */
using System.Collections.Generic;
using System;
using SoltaVex.GenericStore;

public class NotificationState : GSObject {

    private class StoredNotification : GSObject {
        public StoredNotification(string notificationId, string notificationName, DateTime notificationFireTime)
        {
            this.notificationId = notificationId;
            this.notificationName = notificationName;
            this.notificationFireTime = notificationFireTime;
        }

        /// <summary>
        /// The parameterless constructor leaves every property at its default: empty strings and
        /// DateTime.MinValue.
        /// </summary>
        public StoredNotification()
        {
        }

        public string notificationId
        {
            get { return GetProperty(string.Empty, "notificationId"); }
            set { SetProperty(value, "notificationId"); }
        }

        public string notificationName
        {
            get { return GetProperty(string.Empty, "notificationName"); }
            set { SetProperty(value, "notificationName"); }
        }

        public DateTime notificationFireTime
        {
            get { return GetProperty(DateTime.MinValue, "notificationFireTime"); }
            set { SetProperty(value, "notificationFireTime"); }
        }
    }

    public bool permissionRequested
    {
        get { return GetProperty(false, "permissionRequested"); }
        set { SetProperty(value, "permissionRequested"); }
    }

    private List<StoredNotification> _storedNotifications
    {
        get { return GetListProperty<StoredNotification> ("storedNotifications"); }
        set { SetListProperty ("storedNotifications", value); }
    }

    public void AddStoredNotification(string notificationId, string notificationName, DateTime notificationFireTime)
    {
        // Appends without checking for an existing name or id, so the same name can be stored more
        // than once.
        AddItemToListProperty (new StoredNotification (notificationId, notificationName, notificationFireTime), "storedNotifications");
    }

    public void RemoveStoredNotification(string notificationName)
    {
        // Only the first entry whose name matches is removed, and any later entries with that name
        // remain. With no match, nothing is removed.
        StoredNotification targetMatch = _storedNotifications.Find (delegate(StoredNotification notif) {
            return notif.notificationName == notificationName;
        });

        if (targetMatch != null)
        {
            RemoveItemFromListProperty (targetMatch, "storedNotifications");
        }
    }

    public string GetIdForStoredNotification(string notificationName)
    {
        // Returns the id of the first entry with this name, or an empty string when no entry
        // matches.
        foreach (StoredNotification notif in _storedNotifications)
        {
            if (notif.notificationName == notificationName)
            {
                return notif.notificationId;
            }
        }

        return string.Empty;
    }

    public string GetNameForStoredNotification(string notificationId)
    {
        // The reverse of the lookup above: returns the name of the first entry with a matching id,
        // otherwise an empty string.
        foreach (StoredNotification notif in _storedNotifications)
        {
            if (notif.notificationId == notificationId)
            {
                return notif.notificationName;
            }
        }

        return string.Empty;
    }

    public int GetNumStoredNotifications()
    {
        return _storedNotifications.Count;
    }

    public string GetNthStoredNotificationName(int index)
    {
        // An out-of-range index returns an empty string instead of throwing. The id and fire-time
        // accessors below follow the same rule, with DateTime.MinValue for the time.
        if (index >= 0 && index < _storedNotifications.Count)
        {
            return _storedNotifications [index].notificationName;
        }

        return string.Empty;
    }

    public string GetNthStoredNotificationId(int index)
    {
        if (index >= 0 && index < _storedNotifications.Count)
        {
            return _storedNotifications [index].notificationId;
        }

        return string.Empty;
    }

    public DateTime GetNthStoredNotificationFireTime(int index)
    {
        if (index >= 0 && index < _storedNotifications.Count)
        {
            return _storedNotifications [index].notificationFireTime;
        }

        return DateTime.MinValue;
    }
}
