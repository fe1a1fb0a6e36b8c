/*
 * Extends promo data with a duration, a reminder notification time and the reference names of the
 * reminder and last-chance notifications. Each serialized time span is converted to TimeSpan when
 * read.
 */
using System;
using SoltaVex.Core;
using UnityEngine;

[CreateAssetMenu( menuName = "Data/Promos/Timed Promo Data" )]
public class TimedPromoData : PromoData
{
    /// <summary>
    /// Defaults to zero. The duration property converts it to TimeSpan on each read.
    /// </summary>
    [SerializeField]
    protected SerializableTimeSpan _duration = SerializableTimeSpan.zero;

    /// <summary>
    /// Defaults to zero, like the duration, and is exposed as a TimeSpan through
    /// reminderNotificationTime.
    /// </summary>
    [SerializeField]
    protected SerializableTimeSpan _reminderNotificationTime = SerializableTimeSpan.zero;

    [SerializeField]
    protected string _reminderNotificationReferenceName = string.Empty;

    [SerializeField]
    protected string _lastChanceNotificationReferenceName = string.Empty;

    public TimeSpan duration
    {
        get
        {
            return ( TimeSpan )_duration;
        }
    }

    public TimeSpan reminderNotificationTime
    {
        get
        {
            return ( TimeSpan )_reminderNotificationTime;
        }
    }

    public string reminderNotificationReferenceName
    {
        get
        {
            return _reminderNotificationReferenceName;
        }
    }

    public string lastChanceNotificationReferenceName
    {
        get
        {
            return _lastChanceNotificationReferenceName;
        }
    }
}
