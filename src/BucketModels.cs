/*
 * Serializable read-only records for leaderboard buckets. BucketPlayerData holds one player's
 * name, earnings, cash rate and ad bonus. BucketData groups a list of these with the event id and
 * the start and end dates, and GlobalUserData holds a username. Each struct keeps private
 * SerializeField fields that Unity's serializer can fill, while other code reads them only through
 * getter properties.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct BucketPlayerData
{
	[UnityEngine.SerializeField] private string _name;	
	[UnityEngine.SerializeField] private double _cashPerSecond;
	[UnityEngine.SerializeField] private double _lifeTimeCashEarned;	
	[UnityEngine.SerializeField] private DateTime _updated;
    [UnityEngine.SerializeField] private DateTime _adBonusEndTime;
    /// <summary>
    /// Stored as an int; GlobalPlayer widens it to double when it exposes the value.
    /// </summary>
    [UnityEngine.SerializeField] private int _adBonusValue;

    public BucketPlayerData(string name, double cashPerSecond, double lifeTimeCashEarned, DateTime updated, DateTime adBonusEndTime, int adBonusValue) {
        _name = name;
        _cashPerSecond = cashPerSecond;
        _lifeTimeCashEarned = lifeTimeCashEarned;
        _updated = updated;
        _adBonusEndTime = adBonusEndTime;
        _adBonusValue = adBonusValue;
    }

    public string name { get { return _name; } }
    public double cashPerSecond { get { return _cashPerSecond; } }
    public double lifeTimeCashEarned { get { return _lifeTimeCashEarned; } }
    public DateTime updated { get { return _updated; } }
    public DateTime adBonusEndTime { get { return _adBonusEndTime; } }
    public int adBonusValue { get { return _adBonusValue; } }
}

[Serializable]
public struct BucketData
{
    /// <summary>
    /// The struct is copied on assignment but this list is not, so every copy of a BucketData and
    /// every reader of playerData share the same list instance and can change it.
    /// </summary>
    [UnityEngine.SerializeField] private List<BucketPlayerData> _playerData;
	[UnityEngine.SerializeField] private string _eventId;	
	[UnityEngine.SerializeField] private DateTime _eventStartDate;
    [UnityEngine.SerializeField] private DateTime _eventEndDate;

    public BucketData(List<BucketPlayerData> playerData, string eventId, DateTime eventStartDate, DateTime eventEndDate) {
        _playerData = playerData;
        _eventId = eventId;
        _eventStartDate = eventStartDate;
        _eventEndDate = eventEndDate;
    }

    public List<BucketPlayerData> playerData { get { return _playerData; } }
    public string eventId { get { return _eventId; } }
    public DateTime eventStartDate { get { return _eventStartDate; } }
    public DateTime eventEndDate { get { return _eventEndDate; } }
}

[Serializable]
public struct GlobalUserData
{
	[UnityEngine.SerializeField] private string _username;

    public GlobalUserData(string username) {
        _username = username;
    }

    public string username { get { return _username; } }
}
