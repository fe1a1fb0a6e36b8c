/// <summary>
/// Carries, as one value type, the current time, the event and teaser date ranges, season indexes,
/// and flags for the current and the cached event. When a field is left unset, times are
/// DateTime.MinValue, numbers are zero, ids are null and flags are false.
/// </summary>
public struct EventStateInput
{
    public System.DateTime utcNow;
    public System.DateTime eventStartDate;
    public System.DateTime eventEndDate;

    public System.DateTime teaserStartDate;
    public System.DateTime teaserEndDate;

    public int teaserMinSeasonIndex;
    public int playerMainGameSeasonIndex;

    public string currentEventId;
    public bool isCurrentEventComplete;
    public int currentEventMinSeasonRequirement;

    public string cachedEventId;
    public bool doCachedEventRewardsExist;
    public bool doCachedLeaderboardRewardsExist;
    public bool isCachedEventComplete;
    public bool hasCollectedRewards;
    public bool hasCollectedLeaderboardRewards;
    public bool hasBeenBucketed;
    public bool hasLeaderboardResults;
}
