/*
 * Holds badge prefabs for an event, each with the platforms it may appear on and an anchored
 * position, plus a visibility window stored as two date strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using SoltaVex.Services.AssetManagement;

[CreateAssetMenu(menuName = "Events/Event Badge Data")]
public class EventBadgeData : ScriptableObject
{
    [SerializeField]
    private EventBadge[] _badges;

    /// <summary>
    /// Parsed on every read with DateTime.TryParse under the invariant culture (month before day).
    /// </summary>
    [Tooltip("MM/dd/YYYY hh:mm:ss AM")]
    [SerializeField]
    private string _badgeVisibilityStartTime = "6/6/2017 00:00:00 AM";
    
    [Tooltip("MM/dd/YYYY hh:mm:ss AM")]
    [SerializeField]
    private string _badgeVisibilityEndTime = "6/7/2017 00:00:00 AM";
    
    public DateTime badgeVisibilityStartTime { 
        get {
            // If the string cannot be parsed, TryParse overwrites the out value with
            // DateTime.MinValue, so the result is MinValue and not the initial MaxValue.
            DateTime startTime = DateTime.MaxValue;
            DateTime.TryParse(_badgeVisibilityStartTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out startTime);
            return startTime; 
        }
    }
    
    public DateTime badgeVisibilityEndTime { 
        get { 
            DateTime stopTime = DateTime.MaxValue;
            DateTime.TryParse(_badgeVisibilityEndTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out stopTime);
            return stopTime; 
        }
    }
    
    /// <summary>
    /// Exposes the serialized array itself, so callers see the same fixed-size array.
    /// </summary>
    public IList<EventBadge> badges { 
        get { return _badges; }
    }
    
    [Serializable]
    public class EventBadge
    {
        [SerializeField]
        [WeakReference]
        private AssetReferencePrefab _badge;

        [SerializeField]
        private RuntimePlatform[] _validPlatforms;

        [SerializeField]
        private Vector2 _anchoredPosition = Vector2.zero;

        public GameObject badge { get { return _badge.asset; } }

        public Vector2 anchoredPosition { get { return _anchoredPosition; } }

        /// <summary>
        /// Compares the running Application.platform with each listed platform; an empty list means
        /// the badge is valid nowhere.
        /// </summary>
        public bool IsValidPlatform()
        {
            foreach (var platform in _validPlatforms)
            {
                if (Application.platform == platform)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
