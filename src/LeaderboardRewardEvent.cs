/*
 * Reports a "leaderboardReward" analytics event carrying the event id, the reward tier, the
 * rewards as one string and the player's standing. Values are prepared at construction and written
 * into the table by AddEventData.
 */
using System.Collections;
using System.Collections.Generic;

public class LeaderboardRewardEvent : TPBMentorEvent
{
    public const int EVENT_ID_SIZE = 64;
    public const int REWARDS_SIZE = 256;

    protected string _eventID;
    protected int    _rewardTier;
    protected string _rewards;
    protected int    _leaderboardStanding;

    public LeaderboardRewardEvent(string eventID, int rewardTier, List<CrateItemDataBase> rewards, int leaderboardStanding)
        : base("leaderboardReward")
    {
        // A null id and a null reward list both become empty strings before FormatString, with
        // limits of 64 and 256 respectively.
        _eventID = FormatString(eventID == null ? string.Empty : eventID, EVENT_ID_SIZE);
        _rewardTier = rewardTier;
        _rewards = FormatString(rewards == null ? string.Empty : GenerateRewardString(0, rewards), REWARDS_SIZE);
        _leaderboardStanding = leaderboardStanding;
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["eventId"] = _eventID;
        data["rewardTier"] = _rewardTier;
        data["rewards"] = _rewards;
        data["leaderboardStanding"] = _leaderboardStanding;
    }
}
