/*
 * Lazily loaded singleton that keeps a list of LeaderboardCache entries and stores it as one JSON
 * string in PlayerPrefs. On first access it reads the saved JSON, and falls back to an empty
 * registry if the key is missing or loading fails. The SetCache overloads find or create the entry
 * for an event and user pair and then save the whole registry at once. The TryGetCache overloads
 * only read and never create entries. Clear empties the list and saves.
 */
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

[System.Serializable]
public class LeaderboardCacheRegistry
{
    private const string CACHE_REGISTRY_KEY = "leaderboardCacheRegistry";
    
    private static LeaderboardCacheRegistry _instance;
    
    [SerializeField] private List<LeaderboardCache> _registry;

    public static LeaderboardCacheRegistry instance
    {
        get
        {
            if (_instance == null)
            {
                if(PlayerPrefs.HasKey(CACHE_REGISTRY_KEY))
                {
                    try
                    {
                        string savedJson = PlayerPrefs.GetString(CACHE_REGISTRY_KEY);
                        // JsonUtility fills the private _registry through its SerializeField
                        // attribute.
                        _instance = JsonUtility.FromJson<LeaderboardCacheRegistry>(savedJson);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogErrorFormat("There was an error loading leaderboardResults cache data: \n {0}", e);
                    }
                }
                
                // Covers both a missing key and a failed load.
                if(_instance == null)
                {
                    _instance = new LeaderboardCacheRegistry();
                }
            }

            return _instance;
        }
    }

    public LeaderboardCacheRegistry()
    {
        _registry = new List<LeaderboardCache>();
    }
    
    /// <summary>
    /// Find-or-create: a new entry is appended only when no entry has the same pair, so the setters
    /// keep each pair unique.
    /// </summary>
    private LeaderboardCache GetCache(string eventId, string userId)
    {
        LeaderboardCache cache = null;
        
        foreach (var leaderboardCache in _registry)
        {
            if (leaderboardCache.Equals(eventId, userId))
            {
                cache = leaderboardCache;
                break;
            }
        }

        if (cache == null)
        {
            cache = new LeaderboardCache(eventId, userId);
            _registry.Add(cache);
        }

        return cache;
    }

    public void SetCache(string eventId, string userId, BucketData bucketData)
    {
        LeaderboardCache cache = GetCache(eventId, userId);
        cache.bucketData = bucketData;
        Save();
    }
    
    public void SetCache(string eventId, string userId, GlobalUserData user)
    {
        LeaderboardCache cache = GetCache(eventId, userId);
        cache.user = user;
        Save();
    }
    
    public void TryGetCache(string eventId, string userId, out BucketData cache)
    {
        // A miss returns a fresh BucketData, whose empty event id callers treat as invalid.
        cache = new BucketData();
        
        foreach (var leaderboardCache in _registry)
        {
            if(leaderboardCache.Equals(eventId, userId))
            {
                cache = leaderboardCache.bucketData;
                break;
            }
        }
    }
    
    public void TryGetCache(string eventId, string userId, out GlobalUserData cache)
    {
        cache = new GlobalUserData();
        
        foreach (var leaderboardCache in _registry)
        {
            if(leaderboardCache.Equals(eventId, userId))
            {
                cache = leaderboardCache.user;
                break;
            }
        }
    }

    public void Clear()
    {
        if(_registry != null)
        {
            _registry.Clear();
        }

        Save();
    }

    private void Save()
    {
        // Serializes the static instance, and then writes the string under the single registry
        // key.
        var json = JsonUtility.ToJson(instance, false);
        PlayerPrefs.SetString(CACHE_REGISTRY_KEY, json);
    }
}
