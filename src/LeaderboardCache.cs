/*
 * One cache slot keyed by an event id and user id, holding bucket data and user data, stored by
 * LeaderboardCacheRegistry through JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class LeaderboardCache
{
    [SerializeField] private string _eventId;
    [SerializeField] private string _userId;
    [SerializeField] public BucketData bucketData;
    [SerializeField] public GlobalUserData user;
    
    public LeaderboardCache(string eventId, string userId)
    {
        _eventId = eventId;
        _userId = userId;
    }

    /// <summary>
    /// An overload taking the two keys, not object.Equals; both keys must match.
    /// </summary>
    public bool Equals(string eventId, string userId)
    {
        return _eventId.Equals(eventId) && _userId.Equals(userId);
    }
}
