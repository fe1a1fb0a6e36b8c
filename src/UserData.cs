/*
 * Keeps one player's saved values and gives the rest of the game a single view over them. Profile
 * values such as hash coins, sound switches, test groups and seen or claimed ids are read and
 * written under fixed keys through GetProperty and SetProperty. Each of these reads supplies the
 * default that is returned when nothing is stored. Content values such as cash, seasons, goals,
 * cards and upgradeables are forwarded to one of two UserProgressData roots fetched from
 * GenericStore, and contentMode picks which root. The static current points at the most recently
 * constructed instance. The setters here raise onContentChanged, onMusicChanged and onSfxChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;
using UnityEngine;

/// <summary>
/// The player's data, stored inside the User. It holds what belongs to the player whatever is
/// played (premium coins, settings, shards, social and offer states) and reads the rest (cash,
/// liquor, businesses, characters, cards, goals...) from the progress of the content being played:
/// the permanent season game or the time-limited event. UserData.current is the live one.
/// </summary>
public partial class UserData : GSObject
{
    public enum Currency
    {
        None,
        Cash,
        Liquor,
        HashCoins,
        USD
    }

    /// <summary>
    /// None has two meanings. As the stored mode it means no content has been set yet. Passed to
    /// GetUserProgressDataFromContent or RetrieveValueFromContent, it means the content being
    /// played.
    /// </summary>
    public enum Content
    {
        None,
        Permanent,
        TimeLimitedEvent
    }

    public const Content DEFAULT_CONTENT = Content.Permanent;

    /// <summary>
    /// These keys are public so other code can address the same stored lists. The Add and Mark
    /// methods below never append an id that is already present.
    /// </summary>
    public const string CLAIMED_CREDIT_IDS_KEY = "claimedCreditIDs";
    public const string SEEN_NEWS_KEY = "seenNewsIds";
    public const string COMPLETED_EVENTS_KEY = "completedEventIds";

    private static UserData _current;

    // None until the services are up; DataManager then sets DEFAULT_CONTENT, which raises onContentChanged.
    private Content _contentMode = Content.None;

    public UserData()
    {
        // Every constructed instance replaces current, so the last one built wins unless the
        // setter assigns another afterwards.
        _current = this;
    }

    public static UserData current
    {
        get { return _current; }
        set { _current = value; }
    }

    #region Events

    public event Action<UserData, double> onCashChanged;
    public event Action<UserData, double> onLiquorsChanged;
    public event Action<UserData, double> onHashCoinsChanged;
    public event Action<Currency, Content> onCurrencyOffsetChanged;
    public event Action<Content, Content> onContentChanged;
    public event Action<Character> onCharacterAdded;
    public event Action<Costume> onCostumeAdded;
    public event Action<bool> onSfxChanged;
    public event Action<bool> onMusicChanged;
    public event Action<CrateType> onCrateOpened;
    public event Action<CrateType> onCrateClosed;
    public event Action onGlobalBonusChanged;
    public event Action onFreeCrateCollected;
    public event Action onAscensionStarted;

    #endregion

    #region Content

    /// <summary>
    /// The content being played. Changing it raises onContentChanged(new, old).
    /// </summary>
    public Content contentMode
    {
        get { return _contentMode; }
        set
        {
            // Assigning the mode already held returns here, so onContentChanged never fires when
            // nothing changes.
            if (_contentMode == value)
                return;
            Content oldContent = _contentMode;
            // The field is updated before the event, so handlers that read contentMode or
            // currentUserDataProgress already see the new content.
            _contentMode = value;
            if (onContentChanged != null)
                onContentChanged(value, oldContent);
        }
    }

    public UserProgressData permanentUserDataProgress
    {
        // The root is fetched from GenericStore on every read, under the permanent-progression
        // root name, with a factory for a new UserProgressData. The event getter below does the
        // same with the event-progression root.
        get { return GenericStore.instance.Get(() => new UserProgressData(), GenericStore.GetRootNodeNameByCategory(Category.PermanentProgression)); }
    }

    public UserProgressData eventUserDataProgress
    {
        get { return GenericStore.instance.Get(() => new UserProgressData(), GenericStore.GetRootNodeNameByCategory(Category.EventProgression)); }
    }

    public UserProgressData currentUserDataProgress
    {
        // Passing None makes the lookup follow _contentMode. The result therefore changes whenever
        // contentMode does, and also while RetrieveValueFromContent has swapped the mode.
        get { return GetUserProgressDataFromContent(Content.None); }
    }

    /// <summary>
    /// Content.None means the content being played. As the data manager's content getters read it,
    /// only the permanent game reads the permanent progress; before the start sets the content,
    /// the event's is read, like the event's seasons.
    /// </summary>
    public UserProgressData GetUserProgressDataFromContent(Content content)
    {
        if (content == Content.None)
            content = _contentMode;
        // Example: with the mode still None, content stays None, None is not Permanent, and the
        // event root is returned.
        return content == Content.Permanent ? permanentUserDataProgress : eventUserDataProgress;
    }

    /// <summary>
    /// Reads a value as if the given content were being played, without raising content events.
    /// </summary>
    public T RetrieveValueFromContent<T>(Content content, Func<T> retrieve)
    {
        // The field is swapped directly, not through the property. Passing None keeps the playing
        // mode. Example: while playing Permanent,
        // RetrieveValueFromContent(Content.TimeLimitedEvent, () => cash) reads the event root's
        // cash, and the mode is Permanent again afterwards.
        Content playing = _contentMode;
        _contentMode = content == Content.None ? playing : content;
        try
        {
            return retrieve();
        }
        finally
        {
            // The finally block restores the mode even when retrieve throws. Nested calls unwind
            // correctly because each call restores the value it saw. Anything that reads
            // contentMode while retrieve runs sees the borrowed mode.
            _contentMode = playing;
        }
    }

    #endregion

    #region Profile

    public double hashCoins
    {
        // The default is 0. The setter is private, so only UserData's own members can change the
        // balance.
        get { return GetProperty(0d, "hashCoins"); }
        private set { SetProperty(value, "hashCoins"); }
    }

    public bool musicOn
    {
        get { return GetProperty(true, "musicOn"); }
        set
        {
            // The event fires only when SetProperty returns true, and it carries the value just
            // assigned. sfxOn below follows the same rule.
            if (SetProperty(value, "musicOn") && onMusicChanged != null)
                onMusicChanged(value);
        }
    }

    public bool sfxOn
    {
        get { return GetProperty(true, "sfxOn"); }
        set
        {
            if (SetProperty(value, "sfxOn") && onSfxChanged != null)
                onSfxChanged(value);
        }
    }

    public string hashCoinsTestGroup
    {
        get { return GetProperty(string.Empty, "hashCoinsTestGroup"); }
        set { SetProperty(value, "hashCoinsTestGroup"); }
    }

    public string hashCoinsTestName
    {
        get { return GetProperty(string.Empty, "hashCoinsTestName"); }
        set { SetProperty(value, "hashCoinsTestName"); }
    }

    public ScreenID lastScreenID
    {
        // The screen is stored as an int and cast back on read. With nothing stored, the default 1
        // is cast to ScreenID.
        get { return (ScreenID)GetProperty(1, "lastScreenID"); }
        set { SetProperty((int)value, "lastScreenID"); }
    }

    public bool limitAppEventUsage
    {
        get { return GetProperty(false, "limitAppEventUsage"); }
        set { SetProperty(value, "limitAppEventUsage"); }
    }

    public bool rateGameReminder
    {
        get { return GetProperty(true, "rateGameReminder"); }
        set { SetProperty(value, "rateGameReminder"); }
    }

    public string username
    {
        get { return GetProperty(string.Empty, "username"); }
        set { SetProperty(value, "username"); }
    }

    public double totalOfferwallCreditsClaimed
    {
        get { return GetProperty(0d, "totalOfferwallCreditsClaimed"); }
        set { SetProperty(value, "totalOfferwallCreditsClaimed"); }
    }

    public bool hasSeenRewardedLeaderboardFTUE
    {
        get { return GetProperty(false, "hasSeenRewardedLeaderboardFTUE"); }
        set { SetProperty(value, "hasSeenRewardedLeaderboardFTUE"); }
    }

    public bool hasSeenShardsFTUE
    {
        get { return GetProperty(false, "hasSeenShardsFTUE"); }
        set { SetProperty(value, "hasSeenShardsFTUE"); }
    }

    public bool hasSeenCostumeFTUE
    {
        get { return GetProperty(false, "hasSeenCostumeFTUE"); }
        set { SetProperty(value, "hasSeenCostumeFTUE"); }
    }

    public bool goalsOpen
    {
        get { return GetProperty(false, "goalsOpen"); }
        set { SetProperty(value, "goalsOpen"); }
    }

    /// <summary>
    /// When the current session started, and when the one before it started (both UTC).
    /// </summary>
    public DateTime startTime
    {
        // DateTime.MinValue is returned until a time has been stored. The same holds for the other
        // time properties here.
        get { return GetProperty(DateTime.MinValue, "startTime"); }
        set { SetProperty(value, "startTime"); }
    }

    public DateTime lastStartTime
    {
        get { return GetProperty(DateTime.MinValue, "lastStartTime"); }
        set { SetProperty(value, "lastStartTime"); }
    }

    public DateTime nextEventStartTime
    {
        get { return GetProperty(DateTime.MinValue, "nextEventStartTime"); }
        set { SetProperty(value, "nextEventStartTime"); }
    }

    public DateTime nextEventEndTime
    {
        get { return GetProperty(DateTime.MinValue, "nextEventEndTime"); }
        set { SetProperty(value, "nextEventEndTime"); }
    }

    public bool forceDebugEventTimes
    {
        get { return GetProperty(false, "forceDebugEventTimes"); }
        set { SetProperty(value, "forceDebugEventTimes"); }
    }

    public IEnumerable<string> claimedCreditIDs
    {
        get { return GetEnumerableForListProperty<string>(CLAIMED_CREDIT_IDS_KEY); }
    }

    public void AddClaimedCreditID(string creditID)
    {
        // An id that is already present is skipped, so repeated claims of the same credit id never
        // add it twice.
        if (!ListPropertyContains(creditID, CLAIMED_CREDIT_IDS_KEY))
            AddItemToListProperty(creditID, CLAIMED_CREDIT_IDS_KEY);
    }

    public bool HasSeenNews(int newsId)
    {
        // Ids are stored as long. The int argument widens to long for Contains, so 5 matches a
        // stored 5L.
        return GetEnumerableForListProperty<long>(SEEN_NEWS_KEY).Contains(newsId);
    }

    public void MarkNewsAsSeen(int newsId)
    {
        // Adding (long)newsId keeps the stored element type the same as the long reads in
        // HasSeenNews.
        if (!HasSeenNews(newsId))
            AddItemToListProperty((long)newsId, SEEN_NEWS_KEY);
    }

    public bool ShouldViewTos(int tosVersion)
    {
        // A missing key reads as 0, so any positive version counts as unseen. Example: with 3
        // viewed, version 4 gives true and version 3 or lower gives false.
        return GetProperty(0, "tosVersionViewed") < tosVersion;
    }

    public void UpdateTosVersionViewed(int tosVersion)
    {
        // The given version is stored as is, with no comparison against the stored one.
        SetProperty(tosVersion, "tosVersionViewed");
    }

    public bool IsEventPreviouslyCompleted(string eventId)
    {
        // A null or empty id gives false without reading the list.
        return !string.IsNullOrEmpty(eventId) && GetEnumerableForListProperty<string>(COMPLETED_EVENTS_KEY).Contains(eventId);
    }

    public void MarkEventCompleted(string eventId)
    {
        // Ids already recorded are skipped, so the list holds each completed event once.
        if (!IsEventPreviouslyCompleted(eventId))
            AddItemToListProperty(eventId, COMPLETED_EVENTS_KEY);
    }

    #endregion

    #region States held for the player

    public Shards shards
    {
        // Each state object is read through GetProperty. Its factory supplies a new instance when
        // none is stored.
        get { return GetProperty<Shards>(() => new Shards(), "shards"); }
    }

    public FacebookConnectState facebookConnectState
    {
        get { return GetProperty<FacebookConnectState>(() => new FacebookConnectState(), "facebookConnectState"); }
    }

    public OneTimeOffersState oneTimeOffersState
    {
        get { return GetProperty<OneTimeOffersState>(() => new OneTimeOffersState(), "oneTimeOffersState"); }
    }

    public EventSummaryState eventSummaryState
    {
        get { return GetProperty<EventSummaryState>(() => new EventSummaryState(), "eventSummaryState"); }
        // Assigning replaces the whole stored state object under its key.
        set { SetProperty(value, "eventSummaryState"); }
    }

    public EventServerCache eventServerCache
    {
        get { return GetProperty<EventServerCache>(() => new EventServerCache(), "eventServerCache"); }
    }

    #endregion

    #region Progress of the content being played

    public double cash
    {
        // cash and liquors are read-only here. They come from whichever progress root contentMode
        // selects at the moment of the read.
        get { return currentUserDataProgress.cash; }
    }

    public double liquors
    {
        get { return currentUserDataProgress.liquors; }
    }

    public int seasonIndex
    {
        get { return currentUserDataProgress.seasonIndex; }
        // Writes go to the current content's root, so setting seasonIndex while an event is played
        // changes the event's season, not the permanent one.
        set { currentUserDataProgress.seasonIndex = value; }
    }

    /// <summary>
    /// The season number shown to the player (1 for the first season) of the permanent game.
    /// </summary>
    public int permanentSeasonNumber
    {
        // This always reads the permanent root, whatever contentMode is. A stored index of 0 shows
        // as season 1.
        get { return permanentUserDataProgress.seasonIndex + 1; }
    }

    public int goal
    {
        get { return currentUserDataProgress.goal; }
        set { currentUserDataProgress.goal = value; }
    }

    public bool isFirstStart
    {
        get { return currentUserDataProgress.isFirstStart; }
        set { currentUserDataProgress.isFirstStart = value; }
    }

    public double cashWhileAway
    {
        get { return currentUserDataProgress.cashWhileAway; }
        set { currentUserDataProgress.cashWhileAway = value; }
    }

    public bool didPurchaseFirstTimeBuyerPack
    {
        get { return currentUserDataProgress.didPurchaseFirstTimeBuyerPack; }
        set { currentUserDataProgress.didPurchaseFirstTimeBuyerPack = value; }
    }

    public DateTime lastCrateCollectTime
    {
        get { return currentUserDataProgress.lastCrateCollectTime; }
        set { currentUserDataProgress.lastCrateCollectTime = value; }
    }

    public DateTime adBonusEndTimeUtc
    {
        get { return currentUserDataProgress.adBonusEndTimeUtc; }
        set { currentUserDataProgress.adBonusEndTimeUtc = value; }
    }

    /// <summary>
    /// Time left until the free (timer) trunk can be collected again; zero or less when it can.
    /// </summary>
    public TimeSpan timeUntilFreeCrate
    {
        get
        {
            double interval = DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds;
            // The result is the last collect time of the current content plus the store
            // configuration's interval, minus TimerService's now. Example: an interval of 3600 s,
            // a last collect at 10:00 and now at 10:40 give 20 minutes. With nothing stored,
            // DateTime.MinValue plus the interval lies far in the past, so the result is hugely
            // negative.
            return lastCrateCollectTime.AddSeconds(interval) - TimerService.instance.now;
        }
    }

    public Cards cards
    {
        get
        {
            // The progress is read once, so TrackCards receives the same root whose cards are
            // returned.
            UserProgressData progress = currentUserDataProgress;
            TrackCards(progress);
            return progress.cards;
        }
    }

    public TradeState tradeState
    {
        get { return currentUserDataProgress.tradeState; }
    }

    public StoreState storeState
    {
        get { return currentUserDataProgress.storeState; }
    }

    public FinaleBossState finaleBossState
    {
        get { return currentUserDataProgress.finaleBossState; }
    }

    /// <summary>
    /// The device's notifications are the permanent progress's (as the legacy save converts them),
    /// whatever content is played or before the start sets it.
    /// </summary>
    public NotificationState notificationState
    {
        get { return permanentUserDataProgress.notificationState; }
    }

    public GoalState easyGoalState
    {
        get { return currentUserDataProgress.easyGoalState; }
    }

    public GoalState mediumGoalState
    {
        get { return currentUserDataProgress.mediumGoalState; }
    }

    public GoalState hardGoalState
    {
        get { return currentUserDataProgress.hardGoalState; }
    }

    public IEnumerable<Business> businesses
    {
        get { return currentUserDataProgress.businesses; }
    }

    public IEnumerable<Character> characters
    {
        get { return currentUserDataProgress.characters; }
    }

    public List<Costume> costumes
    {
        // ToList copies the stored sequence into a new list on every read. Adding to or removing
        // from the returned list therefore leaves the stored costumes unchanged.
        get { return currentUserDataProgress.costumes.ToList(); }
    }

    public int characterCount
    {
        // The count enumerates the current content's characters on each read.
        get { return characters.Count(); }
    }

    #endregion
}
