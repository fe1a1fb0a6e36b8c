using System;
using System.Collections.Generic;
using SoltaVex.GenericStore;
using SoltaVex.Services.AssetManagement;

/// <summary>
/// Saved summary of the player's last time-limited event: which event it was, a snapshot of the
/// event progress (cash earned, rate, ad bonus, taken at updatedAt) that leaderboards project
/// from, the event liquor and what it converts to, the milestone rewards earned so far (kept by
/// asset name so they can be granted after the event is gone) and the collection flags the event
/// state machine reads. It is saved with the user, so friends read it from the backend as well.
/// The summary follows the event the player is in: Refresh (run before every save and when the
/// content mode changes) adopts the current event once the player enters it and takes a new
/// snapshot while they are in it.
/// </summary>
public class EventSummaryState : GSObject
{
    private const string COLLECTED_REWARDS_KEY = "collectedRewardNames";

    #region Snapshot

    public string eventID
    {
        get { return GetProperty(string.Empty, "eventID"); }
        private set { SetProperty(value, "eventID"); }
    }

    /// <summary>
    /// Cash earned in the event at updatedAt.
    /// </summary>
    public double progress
    {
        get { return GetProperty(0.0, "progress"); }
        private set { SetProperty(value, "progress"); }
    }

    public double cashPerSecond
    {
        get { return GetProperty(0.0, "cashPerSecond"); }
        private set { SetProperty(value, "cashPerSecond"); }
    }

    /// <summary>
    /// UTC time of the snapshot.
    /// </summary>
    public DateTime updatedAt
    {
        get { return GetProperty(DateTime.MinValue, "updatedAt"); }
        private set { SetProperty(value, "updatedAt"); }
    }

    public DateTime adBonusEndTime
    {
        get { return GetProperty(DateTime.MinValue, "adBonusEndTime"); }
        private set { SetProperty(value, "adBonusEndTime"); }
    }

    public double adBonusValue
    {
        get { return GetProperty(0.0, "adBonusValue"); }
        private set { SetProperty(value, "adBonusValue"); }
    }

    public DateTime eventEndTime
    {
        get { return GetProperty(DateTime.MinValue, "eventEndTime"); }
        private set { SetProperty(value, "eventEndTime"); }
    }

    /// <summary>
    /// Event liquor held at the snapshot.
    /// </summary>
    public double liquor
    {
        get { return GetProperty(0.0, "liquor"); }
        private set { SetProperty(value, "liquor"); }
    }

    /// <summary>
    /// The permanent liquor the event liquor converts to when the rewards are collected.
    /// </summary>
    public double convertedLiquor
    {
        get { return GetProperty(0.0, "convertedLiquor"); }
        private set { SetProperty(value, "convertedLiquor"); }
    }

    private string milestonesPath
    {
        get { return GetProperty(string.Empty, "milestonesPath"); }
        set { SetProperty(value, "milestonesPath"); }
    }

    private string leaderboardRewardsPath
    {
        get { return GetProperty(string.Empty, "leaderboardRewardsPath"); }
        set { SetProperty(value, "leaderboardRewardsPath"); }
    }

    #endregion

    #region Flags

    public bool hasCollectedRewards
    {
        get { return GetProperty(false, "hasCollectedRewards"); }
        set { SetProperty(value, "hasCollectedRewards"); }
    }

    public bool hasCollectedLeaderboardRewards
    {
        get { return GetProperty(false, "hasCollectedLeaderboardRewards"); }
        set { SetProperty(value, "hasCollectedLeaderboardRewards"); }
    }

    public bool hasBeenBucketed
    {
        get { return GetProperty(false, "hasBeenBucketed"); }
        set { SetProperty(value, "hasBeenBucketed"); }
    }

    public bool hasViewedLeaderboard
    {
        get { return GetProperty(false, "hasViewedLeaderboard"); }
        set { SetProperty(value, "hasViewedLeaderboard"); }
    }

    #endregion

    #region Derived

    /// <summary>
    /// True when the summary belongs to the event now loaded.
    /// </summary>
    public bool isForCurrentEvent
    {
        get
        {
            EventData eventData = DataManager.instance != null ? DataManager.instance.eventData : null;
            return eventData != null && !string.IsNullOrEmpty(eventID) && eventID == eventData.eventID;
        }
    }

    /// <summary>
    /// True while the summary's event liquor or milestone rewards are still to be collected.
    /// </summary>
    public bool hasRewardsToCollect
    {
        get
        {
            if (hasCollectedRewards || string.IsNullOrEmpty(eventID))
            {
                return false;
            }
            return convertedLiquor > 0 || GetEnumerableForListProperty<string>(COLLECTED_REWARDS_KEY).GetEnumerator().MoveNext();
        }
    }

    /// <summary>
    /// The milestone list of the summary's event, or null when it cannot be loaded.
    /// </summary>
    public EventMilestoneList milestoneList
    {
        get { return LoadAsset<EventMilestoneList>(milestonesPath); }
    }

    /// <summary>
    /// The leaderboard reward tiers of the summary's event, or null when it has none or they
    /// cannot be loaded.
    /// </summary>
    public RewardsTiersData leaderboardRewardList
    {
        get { return LoadAsset<RewardsTiersData>(leaderboardRewardsPath); }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The milestone thresholds of the summary's event. Throws when the milestone list cannot be
    /// loaded.
    /// </summary>
    public IEnumerable<EventMilestoneList.MilestoneThreshold> GetThresholds()
    {
        EventMilestoneList milestones = milestoneList;
        if (milestones == null)
        {
            throw new InvalidOperationException("[EventSummaryState] The milestone list of event '" + eventID + "' is not available.");
        }
        return milestones.thresholds;
    }

    /// <summary>
    /// The milestone rewards earned in the summary's event, as cached at the last snapshot. Throws
    /// when no rewards were cached for the event or one of them cannot be loaded; the event state
    /// machine takes that as "rewards unavailable".
    /// </summary>
    public List<CrateItemDataBase> GetCollectedRewardsAtEventEnd()
    {
        if (string.IsNullOrEmpty(eventID) || !data.ContainsKey(COLLECTED_REWARDS_KEY))
        {
            throw new InvalidOperationException("[EventSummaryState] No event rewards were cached.");
        }

        List<CrateItemDataBase> rewards = new List<CrateItemDataBase>();
        foreach (string rewardName in GetEnumerableForListProperty<string>(COLLECTED_REWARDS_KEY))
        {
            CrateItemDataBase reward = LoadAsset<CrateItemDataBase>(rewardName);
            if (reward == null)
            {
                throw new KeyNotFoundException("[EventSummaryState] Event reward '" + rewardName + "' could not be loaded.");
            }
            rewards.Add(reward);
        }
        return rewards;
    }

    /// <summary>
    /// Whether the summary's event has leaderboard reward tiers with rewards. Throws when the
    /// tiers cannot be loaded.
    /// </summary>
    public bool HasLeaderboardRewards()
    {
        if (string.IsNullOrEmpty(leaderboardRewardsPath))
        {
            return false;
        }

        RewardsTiersData rewards = leaderboardRewardList;
        if (rewards == null)
        {
            throw new KeyNotFoundException("[EventSummaryState] The leaderboard rewards of event '" + eventID + "' could not be loaded.");
        }
        return rewards.HasRewards();
    }

    /// <summary>
    /// Moves the snapshot time back by the span, so projections treat it as passed.
    /// </summary>
    public void SimulateTime(TimeSpan timeSpan)
    {
        if (updatedAt != DateTime.MinValue)
        {
            updatedAt = updatedAt.SafeSubtract(timeSpan);
        }
        if (adBonusEndTime != DateTime.MinValue)
        {
            adBonusEndTime = adBonusEndTime.SafeSubtract(timeSpan);
        }
    }

    /// <summary>
    /// While the player is in the loaded event's content: adopts that event if the summary was
    /// for another one (starting with fresh flags), then takes a snapshot of the event progress
    /// and caches the milestone rewards earned so far.
    /// </summary>
    public void Refresh()
    {
        UserData userData = UserData.current;
        if (userData == null || DataManager.instance == null || userData.contentMode != UserData.Content.TimeLimitedEvent)
        {
            return;
        }

        EventData eventData = DataManager.instance.eventData;
        UserProgressData eventProgress = userData.eventUserDataProgress;
        if (eventData == null || string.IsNullOrEmpty(eventData.eventID) || eventProgress == null)
        {
            return;
        }

        if (eventID != eventData.eventID)
        {
            StartEvent(eventData);
        }

        TakeSnapshot(eventData, eventProgress);
    }

    public override void BeforeSave()
    {
        // Friends' summaries are read-only copies; only the player's own summary is refreshed.
        if (UserData.current != null && UserData.current.eventSummaryState == this)
        {
            Refresh();
        }
    }

    #endregion

    #region Private Methods

    private void StartEvent(EventData eventData)
    {
        eventID = eventData.eventID;
        milestonesPath = eventData.milestoneSettings != null ? eventData.milestoneSettings.milestonesPath : string.Empty;
        leaderboardRewardsPath = eventData.milestoneSettings != null ? eventData.milestoneSettings.leaderboardRewardsPath : string.Empty;
        hasCollectedRewards = false;
        hasCollectedLeaderboardRewards = false;
        hasBeenBucketed = false;
        hasViewedLeaderboard = false;
        progress = 0;
        cashPerSecond = 0;
        liquor = 0;
        convertedLiquor = 0;
        ClearListProperty(COLLECTED_REWARDS_KEY);
    }

    private void TakeSnapshot(EventData eventData, UserProgressData eventProgress)
    {
        DateTime utcNow = TimerService.instance != null ? TimerService.instance.utcNow : DateTime.UtcNow;

        double cashRate = 0;
        foreach (Business business in UserData.current.businesses)
        {
            if (business.hasAutoCollect)
            {
                cashRate += business.GetCurrentCashPerSecond();
            }
        }

        progress = eventProgress.lifeTimeCashEarned;
        cashPerSecond = cashRate;
        updatedAt = utcNow;
        adBonusEndTime = eventProgress.adBonusEndTimeUtc;
        adBonusValue = eventData.adBonusData != null ? eventData.adBonusData.GetBaseBonusValue() : 0;
        liquor = eventProgress.liquors;
        convertedLiquor = eventData.ConvertEventLiquorToPermanentLiquor(eventProgress.liquors);

        if (EventService.main != null && EventService.main.activeEventManifest != null)
        {
            eventEndTime = EventService.main.activeEventManifest.utcEndTime;
        }

        EventMilestoneList milestones = eventData.milestoneSettings != null ? eventData.milestoneSettings.milestones : null;
        if (milestones != null)
        {
            List<object> rewardNames = new List<object>();
            foreach (CrateItemDataBase reward in milestones.GetCollectedRewardsAtValue(progress))
            {
                rewardNames.Add(reward.name);
            }
            SetListProperty(rewardNames, COLLECTED_REWARDS_KEY);
        }
    }

    private static T LoadAsset<T>(string path) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path) || AssetManager.Instance == null)
        {
            return null;
        }
        return AssetManager.Instance.GetAsset<T>(path, null);
    }

    #endregion
}
