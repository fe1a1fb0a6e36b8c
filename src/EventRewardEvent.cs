/*
 * Builds an "eventReward" analytics event for the rewards of one event tier. The crate list is
 * turned into a single string at construction. The client timing details are assembled later, each
 * time AddEventData runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class EventRewardEvent : TPBMentorEvent
{
        protected string           _eventID;
        protected string           _rewards;
        protected int              _rewardTier;
        protected int              _eventLiquorConverted;
        protected int              _liquorGained;
        protected TimeSpan         _serverOffset;
        protected bool             _isConnected;
    public EventRewardEvent(string eventID, int rewardTier, List<CrateItemDataBase> rewards, int eventLiquorConverted, int liquorGained, TimeSpan serverOffset, bool isConnected)
        : base("eventReward")
    {
        _eventID = eventID;
        _rewardTier = rewardTier;
        _eventLiquorConverted = eventLiquorConverted;
        _liquorGained = liquorGained;

        // The rewards list is reduced to a string here, so later changes to the list are not
        // reflected in the event.
        _rewards = GenerateRewardString(0, rewards);

        _serverOffset = serverOffset;
        _isConnected = isConnected;
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        // The UTC time is read when the data is added, not when the event was built. The three
        // parts are joined with "|", so a five-second offset and a live connection end in
        // "|00:00:05|True".
        var clientDetails = string.Join(
                              "|"
                            , new string[] { DateTime.UtcNow.ToString(), _serverOffset.ToString(), _isConnected.ToString() }
                            );

        data["eventId"]             = _eventID;
        data["rewardTier"]          = _rewardTier;
        data["rewards"]             = _rewards;
        data["eventLiquorConverted"]= _eventLiquorConverted;
        data["liquorGained"]        = _liquorGained;
        data["clientDetails"]       = clientDetails;
    }
}
