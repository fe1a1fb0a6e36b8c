/*
 * Tracks the timing of a timed event and drives a state machine over EventGameState from it. Start
 * and end dates come from a server response cached in user data or, outside production, from debug
 * overrides in user data. Those dates become the active manifest, and each rebuild of it schedules
 * a deferred re-evaluation. Evaluation gathers clock, teaser, player progress, reward and
 * leaderboard facts into an EventStateInput and applies the game state that EventState picks.
 * Entering reward states starts polling for leaderboard results, and entering Idle refreshes
 * teaser data from the backend.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.Core.Services;
using UnityEngine;
using SoltaVex.Services.PlayerID;
using SoltaVex.ThirdParty.LitJson;

/// <summary>
/// Initialize publishes the instance through main, and Update checks about once a second for
/// clock-driven transitions.
/// </summary>
public class EventService : StateMachineService<EventGameState>, IResettable {    
    [System.Serializable]
    public class EventManifest {
        [SerializeField] private DateTime _utcStartTime;
        [SerializeField] private DateTime _utcEndTime;

        public EventManifest(DateTime utcStart, DateTime utcEnd) {
            _utcStartTime = utcStart;
            _utcEndTime = utcEnd;
        }

        public DateTime utcStartTime {
            get {
                return _utcStartTime;
            }
        }

        public DateTime utcEndTime {
            get {
                return _utcEndTime;
            }
        }
    }

    /// <summary>
    /// Teaser window shown around an event, with a message and a minimum season index passed to
    /// evaluation. Fallback teasers use MinValue dates and int.MaxValue as the season.
    /// </summary>
    private class EventTeaserManifest {
        [SerializeField] private DateTime _utcStartTime;
        [SerializeField] private DateTime _utcEndTime;
        [SerializeField] private string _message;
        [SerializeField] private int _seasonIndex;

        public EventTeaserManifest(string message, DateTime utcStart, DateTime utcEnd, int seasonIndex) {
            _utcStartTime = utcStart;
            _utcEndTime = utcEnd;
            _message = message;
            _seasonIndex = seasonIndex;
        }

        public DateTime utcStartTime {
            get {
                return _utcStartTime;
            }
        }

        public DateTime utcEndTime {
            get {
                return _utcEndTime;
            }
        }

        public string message {
            get {
                return _message;
            }
        }

        public int seasonIndex {
            get {
                return _seasonIndex;
            }
        }
    }

    /// <summary>
    /// Records where the active manifest's dates came from. RefreshActiveManifestWithOverrides
    /// resets it to None, then sets ServerCache or DebugOverrides.
    /// </summary>
    public enum EventDateSource {
        None,
        ServerCache,
        DebugOverrides
    }

    private static EventService _main;

    /// <summary>
    /// Id from the last server response that matched the configured event, used by
    /// ResetEventDatesCache to re-seed the cache.
    /// </summary>
    private string _serverEventId;
    private EventDateSource _activeEventDateSource;
    /// <summary>
    /// Null until a server response whose id matches DataManager's event id arrives.
    /// </summary>
    private EventManifest _serverEventManifest;
    /// <summary>
    /// Dates that Update and evaluation use. It differs from the server manifest when debug
    /// overrides apply or the cache holds other dates.
    /// </summary>
    private EventManifest _activeEvent;
    private EventTeaserManifest _activeTeaser;

    private Coroutine _checkCompleteCoroutine;
    private Coroutine _updateComingSoonCoroutine;

    private Coroutine _pollForLeaderboardResultsCoroutine;
    private LatestGlobalLeaderboardPlayerProvider _leaderboardResultsPlayerProvider = null;
    /// <summary>
    /// EvalulateState and EnterState call HasResults on this, so it must be assigned before either
    /// runs. ClearCache and the poll callback assign it.
    /// </summary>
    private LeaderboardResults _leaderboardResults;

    private Coroutine _evaluateStateCoroutine;
    /// <summary>
    /// Next wall-clock time at which Update may run its transition checks.
    /// </summary>
    private DateTime _updateTime;

    /// <summary>
    /// Keeps UpdateTeaserData to a single request in flight.
    /// </summary>
    private bool _isUpdatingTeaserData;
    
    public static EventService main 
    {
        get {
            return _main;
        }
    }

    

    public event Action onEventLoadRequested;
    public event Action onEventUnloadRequested;
    public event Action<EventManifest> onEventManifestChange;

    /// <summary>
    /// Only the static instance is cleared; subscriptions made in Initialize stay in place.
    /// </summary>
    void IResettable.Reset() {
        _main = null;
    }

    public EventManifest serverEventManifest {
        get {
            return _serverEventManifest;
        }
    }

    public EventManifest activeEventManifest {
        get {
            return _activeEvent;
        }
    }

    public EventDateSource activeEventDateSource {
        get {
            return _activeEventDateSource;
        }
    }

    public string activeTeaserMessage {
        get {
            return _activeTeaser == null ? string.Empty : _activeTeaser.message;
        }
    }
    
    void Start() {
        _updateTime = DateTime.UtcNow.AddSeconds(1);
    }

    void Update() {    
        // The checks run only once the throttle time has passed, the service is initialized, a
        // TimerService exists and an active manifest is loaded.
        bool flag = _updateTime < DateTime.UtcNow;
        flag &= _isInitialized;
        flag &= TimerService.instance != null;
        flag &= _activeEvent != null;
        if (flag) {
            // Three clock transitions are tested: Idle past teaser start, Playing or Playable past
            // event end, Upcoming past event start. For example, a state of Playing at 12:00:01
            // with an end time of 12:00:00 schedules an evaluation. Update never sets the state
            // itself.
            bool isTeaserStateTransition = false;
            if (_activeTeaser != null) {
                isTeaserStateTransition = _currentState == EventGameState.Idle;
                isTeaserStateTransition &= TimerService.instance.utcNow > _activeTeaser.utcStartTime;
            }

            bool isEventCompleteTransition = _currentState == EventGameState.Playing || _currentState == EventGameState.Playable;
            isEventCompleteTransition &= TimerService.instance.utcNow > _activeEvent.utcEndTime;

            bool isEventBeginTransition = _currentState == EventGameState.Upcoming;
            isEventBeginTransition &= TimerService.instance.utcNow > _activeEvent.utcStartTime;

            bool doStateTransition = isEventCompleteTransition || isEventBeginTransition || isTeaserStateTransition;
            if (doStateTransition) {
                DelayedEvalulateState();
            }
            // The throttle is pushed back only inside this branch. While a precondition fails, the
            // checks are retried every frame rather than once a second.
            _updateTime = DateTime.UtcNow.AddSeconds(1);
        }
    }

    /// <summary>
    /// Coalesces requests: while an evaluation is pending, further calls do nothing. Many triggers
    /// within one frame therefore produce a single evaluation on the next frame.
    /// </summary>
    public void DelayedEvalulateState() {
        if (_evaluateStateCoroutine == null) {
            _evaluateStateCoroutine = StartCoroutine(DelayedEvalulateStateCoroutine());
        }
    }

    private IEnumerator DelayedEvalulateStateCoroutine() {
        // Waits one frame so that several changes made in the same frame are evaluated together.
        yield return null;

        try {
            EvalulateState();
        } finally {
            _evaluateStateCoroutine = null;
        }
    }

    /// <summary>
    /// Runs immediately, unlike DelayedEvalulateState. It is called directly after an ascension
    /// reset, and its return value exposes the computed EventState.
    /// </summary>
    public EventState EvalulateState() {
        EventData eventData = DataManager.instance.eventData;
        EventSummaryState eventSummaryState = UserData.current.eventSummaryState;

        Exception ex = null;
        try {
            // Called only as a probe: a throw means the cached rewards are unavailable. The
            // exception is kept and logged only if the resulting state is RewardsUnavailable.
            eventSummaryState.GetCollectedRewardsAtEventEnd();
        } catch (Exception e) {
            ex = e;
        }
        
        EventStateInput input = new EventStateInput {
            utcNow = TimerService.instance.utcNow,
            eventStartDate = _activeEvent == null ? DateTime.MinValue : _activeEvent.utcStartTime,
            eventEndDate = _activeEvent == null ? DateTime.MinValue : _activeEvent.utcEndTime
        };

        // Without a teaser, the teaser fields keep EventStateInput's defaults.
        if (_activeTeaser != null) {
            input.teaserStartDate = _activeTeaser.utcStartTime;
            input.teaserEndDate = _activeTeaser.utcEndTime;
            input.teaserMinSeasonIndex = _activeTeaser.seasonIndex;
        }

        // Falls back to -1 when there is no permanent progress record.
        input.playerMainGameSeasonIndex = UserData.current.permanentUserDataProgress == null ? -1 : UserData.current.permanentUserDataProgress.seasonIndex;
        input.currentEventId = eventData.eventID;
        input.isCurrentEventComplete = UserData.current == null ? false : UserData.current.IsEventPreviouslyCompleted(input.currentEventId);
        input.currentEventMinSeasonRequirement = eventData.minimumRequiredSeason;
        
        input.cachedEventId = eventSummaryState.eventID;
        input.doCachedEventRewardsExist = ex == null;

        // A throw from HasLeaderboardRewards counts as no cached leaderboard rewards.
        try {
            input.doCachedLeaderboardRewardsExist = eventSummaryState.HasLeaderboardRewards();
        } catch (Exception) {
            input.doCachedLeaderboardRewardsExist = false;
        }

        input.isCachedEventComplete = UserData.current == null ? false : UserData.current.IsEventPreviouslyCompleted(input.cachedEventId);

        input.hasCollectedRewards = eventSummaryState.hasCollectedRewards;
        input.hasCollectedLeaderboardRewards = eventSummaryState.hasCollectedLeaderboardRewards;
        input.hasBeenBucketed = eventSummaryState.hasBeenBucketed;
        input.hasLeaderboardResults = _leaderboardResults.HasResults();

        EventState state = new EventState(input);
        SetState(state.gameState);
        
        if (state.gameState == EventGameState.RewardsUnavailable && ex != null) {
            SoltaVex.Core.Debug.LogErrorFormat("There was a problem getting event rewards \n {0}", ex);
        }

        return state;
    }

    /// <summary>
    /// Replaces the results with an empty object rather than null, so later HasResults calls still
    /// work. It also drops the provider and clears the global results and registry caches.
    /// EnterState calls this on Playable so a new event starts without earlier results.
    /// </summary>
    public void ClearCache() {
        _leaderboardResults = new LeaderboardResults();
        _leaderboardResultsPlayerProvider = null; 
        GlobalResultsLeaderboardService.instance.ClearCachedData();
        LeaderboardCacheRegistry.instance.Clear();
    }

    public bool WaitingForEvaluation() {
        return _evaluateStateCoroutine != null;
    }

    public LeaderboardResults GetLeaderboardResults() {
        return _leaderboardResults;
    }

    /// <summary>
    /// Sets the static instance and subscribes to game initialization, ascension reset and
    /// user-data content changes. If the machine is still Idle, it also fetches teaser data.
    /// base.Initialize runs last, after these hooks are in place.
    /// </summary>
    public override void Initialize() {
        _main = this;
        _main.RegisterForReset();
        AddLootTargetLookups();
        BaseGameController.instance.onInitialized += OnGameInitialized;

        // We may need to reevaluate after Ascending. If the UserData is reset during ascending, then
        // this service can evaluate the last event into a 'Complete' state prematurely before AscentionRewards can
        // be generated. This forces a recalculate after ascending further along in the process.
        SeasonService.instance.OnResetAfterAscension += onResetAfterAscentions;

        UserData.current.onContentChanged += OnContentChangedHandler;
        if (_currentState == EventGameState.Idle) {
            UpdateTeaserData();    
        }

        base.Initialize();
    }

    private void onResetAfterAscentions() {
        EvalulateState();
    }

    /// <summary>
    /// Any user-data content change schedules a deferred evaluation; both content arguments are
    /// ignored.
    /// </summary>
    private void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent) {
        DelayedEvalulateState();
    }

    /// <summary>
    /// Builds the manifest from cached or debug dates at once, then requests fresh server data.
    /// Both server handlers rebuild the manifest when they run.
    /// </summary>
    void OnGameInitialized() {
        RefreshActiveManifestWithOverrides();
        BackendServiceCallManager.instance.GetEventData(PlayerID.GetPlayerID(), OnEventDataReceivedHandler, OnEventDataErrorHandler);
        DelayedEvalulateState();
    }
    
    protected override void EnterState(EventGameState state) {
        base.EnterState(state);

        // Polling starts only in WaitingForLeaderboardRewards or CollectRewards, and only while
        // results are missing. Any earlier poll is stopped first so one poll runs at a time.
        bool pollForResults = state == EventGameState.WaitingForLeaderboardRewards || state == EventGameState.CollectRewards;
        pollForResults &= !_leaderboardResults.HasResults();

        if (pollForResults) {
            if (_pollForLeaderboardResultsCoroutine != null) {
                StopCoroutine(_pollForLeaderboardResultsCoroutine);
            }
            _pollForLeaderboardResultsCoroutine = StartCoroutine(PollForLeaderboardResultsCoroutine());
        }

        // Entering Playable drops the previous event's leaderboard results.
        if (state == EventGameState.Playable) {
            ClearCache();
        }

        if (state == EventGameState.Idle && UserData.current != null) {            
            UpdateTeaserData();
        }
    }

    /// <summary>
    /// Leaving any state stops the poll; EnterState restarts it if the new state needs results.
    /// </summary>
    protected override void LeaveState(EventGameState state) {
        base.LeaveState(state);
        if (_pollForLeaderboardResultsCoroutine != null) {
            StopCoroutine(_pollForLeaderboardResultsCoroutine);
        }
    }

    /// <summary>
    /// Each round requests entries targeted at the event end time and waits for either callback. It
    /// then schedules an evaluation and sleeps for the configured poll frequency. Rounds repeat
    /// while HasResults is false.
    /// </summary>
    private IEnumerator PollForLeaderboardResultsCoroutine() { 
        if (!_leaderboardResults.HasResults()) {
            // Poll for leaderboard results.
            do {
                bool hasResults = false;

                GlobalResultsLeaderboardService.instance.RequestLeaderboardEntries(
                    (LatestGlobalLeaderboardPlayerProvider provider, LeaderboardResults leaderboardResults) => {
                        // Cached progress is recalculated against the event end time before the
                        // results are stored.
                        provider.RecalculateCachedProgress(LeaderboardDateTargets.EventEndTime);

                        _leaderboardResults = leaderboardResults;
                        hasResults = true;
                    }, (e) => {
                        // Got an error result, stop polling.
                        hasResults = true;
                        // On NO_LAST_LEADERBOARD, the summary's bucketed flag is cleared before
                        // re-evaluating, so the evaluation sees hasBeenBucketed as false.
                        if (e.HasBackendError() && e.backendError.type == BackendError.BackendErrorTypeKey.NO_LAST_LEADERBOARD) {
                            UserData.current.eventSummaryState.hasBeenBucketed = false;
                            DelayedEvalulateState();
                        }
                    }, LeaderboardDateTargets.EventEndTime);

                // Both callbacks set this flag, so the wait ends on success or on error.
                yield return new WaitUntil(() => hasResults);

                DelayedEvalulateState();

                // Wait until the next poll time.
                yield return new WaitForSeconds(DataManager.instance.leaderboardConfigurationData.leaderboardResultsPollFrequencySeconds);
            }  while (!_leaderboardResults.HasResults());
        } else {
            yield return null; // Just return a null so we don't break on hasResults
        }
    }

    /// <summary>
    /// Wipes the cached event dates, then re-seeds them from the last matching server manifest if
    /// one exists.
    /// </summary>
    public void ResetEventDatesCache() {
        //Clear event Cache.
        EventServerCache eventCache = UserData.current.eventServerCache;
        eventCache.ClearCache();

        if (serverEventManifest != null) {
            eventCache.Set(_serverEventId, serverEventManifest.utcStartTime, serverEventManifest.utcEndTime);
        }

    }

    public void ClearActiveTeaser() {
        _activeTeaser = null;
    }

    private void SetEventTeaserData(string message, DateTime utcStartDate, DateTime utcEndDate, int minSeason) {
        _activeTeaser = new EventTeaserManifest(message, utcStartDate, utcEndDate, minSeason);       
    }

    /// <summary>
    /// Positive before the end and negative after it: an end of 18:00 at 17:30 gives 30 minutes.
    /// Returns TimeSpan.MinValue when the access throws, such as with no active manifest.
    /// </summary>
    public TimeSpan GetTimeRemaining() {
        try {
            return _activeEvent.utcEndTime - TimerService.instance.utcNow;
        } catch {
            return TimeSpan.MinValue;
        }
    }

    /// <summary>
    /// Same pattern as GetTimeRemaining, measured against the start time.
    /// </summary>
    public TimeSpan GetTimeToStart() {
        try {
            return _activeEvent.utcStartTime - TimerService.instance.utcNow;
        } catch {
            return TimeSpan.MinValue;
        }
    }

    public void RefreshManifestAndButton() {
        RefreshActiveManifestWithOverrides();
    }

    /// <summary>
    /// Debug dates apply only when the user's forceDebugEventTimes flag is set and the build is not
    /// production; otherwise the cached server dates are used. A new manifest is built each time,
    /// an evaluation is scheduled and listeners are notified.
    /// </summary>
    private void RefreshActiveManifestWithOverrides() {
        UserData userData = UserData.current;
        EventServerCache cache = userData.eventServerCache;
        DateTime utcStartTime = DateTime.MinValue;
        DateTime utcEndTime = DateTime.MinValue;
        _activeEventDateSource = EventDateSource.None;
        bool flag = UserData.current.forceDebugEventTimes;
        flag &= !PlatformUtility.isProd;
        
        if (flag) {
            utcStartTime = userData.nextEventStartTime;
            utcEndTime = userData.nextEventEndTime;
            _activeEventDateSource = EventDateSource.DebugOverrides;
        } else {
            utcStartTime = cache.utcStartDate;
            utcEndTime = cache.utcEndDate;
            _activeEventDateSource = EventDateSource.ServerCache;
        }

        _activeEvent = new EventManifest(utcStartTime, utcEndTime);

        DelayedEvalulateState();

        if (onEventManifestChange != null) {
            onEventManifestChange(_activeEvent);
        }
    }

    /// <summary>
    /// Notifies unload listeners, then shows the event loading dialog with the main-park loading
    /// text, passing onComplete to the dialog.
    /// </summary>
    public void UnloadEvent(Action onComplete) {
        if (onEventUnloadRequested != null) onEventUnloadRequested();

        string loadingText = DataManager.instance.eventData.localizationSettings.loadingMainPark;
        GameObject dialog = DataManager.instance.eventData.uiSettings.eventLoadingDialog;
        ScreenManager.instance.ShowDialogSync<EventLoadingDialog>(
            dialog,
            false,
            false,
            prefab => {
                prefab.Initialize(loadingText, onComplete);
            },
            -1);
    }

    /// <summary>
    /// Works only while debug event times are forced. It moves both dates earlier by the timespan,
    /// which acts like advancing the clock: a start of 10:00 with one hour becomes 09:00.
    /// </summary>
    public void SimulateTime(TimeSpan timespan) {
        if (UserData.current.forceDebugEventTimes) {
            UserData.current.nextEventStartTime = UserData.current.nextEventStartTime.Subtract(timespan);
            UserData.current.nextEventEndTime = UserData.current.nextEventEndTime.Subtract(timespan);

            RefreshActiveManifestWithOverrides();
        }
    }

    /// <summary>
    /// Registers the liquor and cash HUD bars as fly-to targets for the theme's loot types. A
    /// missing event data, theme settings or bar skips that registration.
    /// </summary>
    private void AddLootTargetLookups() {
        if (DataManager.instance.eventData == null) return;
        EventThemeSettings settings = DataManager.instance.eventData.themeSettings;
        if (settings == null) return;

        LiquorsBar liquorBar = HudManager.instance.liquorBar;
        if (liquorBar != null) {
            LootHudManager.instance.AddLootTarget(settings.liquorLootType, liquorBar.gameObject);
        }

        CashBar cashBar = HudManager.instance.cashBar;
        if (cashBar != null) {
            LootHudManager.instance.AddLootTarget(settings.cashLootType, cashBar.gameObject);
        }
    }

    /// <summary>
    /// The minimum required season minus two, floored at zero: 5 gives 3, and 1 gives 0.
    /// </summary>
    private int GetDebugTeaserSeasonRequirement() {
        return DataManager.instance.eventData.minimumRequiredSeason - 2 >= 0 ? DataManager.instance.eventData.minimumRequiredSeason - 2 : 0;
    }

    private void UpdateTeaserData() {
        if (!_isUpdatingTeaserData) {
            _isUpdatingTeaserData = true;
            BackendServiceCallManager.instance.GetEventTeaserData(PlayerID.GetPlayerID(), (json) => {
                // The flag is cleared before parsing, so a parse failure does not block later
                // requests.
                _isUpdatingTeaserData = false;
                try {
                    string teaserMsg = json["msg"].ToString();
                    int teaserSeasonIndex = int.Parse(json["season"].ToString());
                    DateTime teaserStart = BackendServiceCallManager.ParseServerDateUTC(json["dateStart"].ToString());
                    DateTime teaserEnd = BackendServiceCallManager.ParseServerDateUTC(json["dateEnd"].ToString());
                    SetEventTeaserData(teaserMsg, teaserStart, teaserEnd, teaserSeasonIndex);
                } catch (Exception e) {
                    // Missing keys or null values install the fallback teaser. Any other
                    // exception, such as a FormatException from int.Parse, is rethrown and skips
                    // the evaluation below.
                    if (e is KeyNotFoundException || e is NullReferenceException) {
                        SetEventTeaserData(string.Empty, DateTime.MinValue, DateTime.MinValue, int.MaxValue);
                    } else {
                        throw;
                    }
                }
                DelayedEvalulateState();
            }, (error) => {
                // On a backend error, the fallback teaser is installed before re-evaluating.
                SetEventTeaserData(string.Empty, DateTime.MinValue, DateTime.MinValue, int.MaxValue);
                _isUpdatingTeaserData = false;
                DelayedEvalulateState();
            });
        }
    }

    private void OnEventDataReceivedHandler(JsonData data) {
        // A missing startDate or expireDate stays DateTime.MinValue, and a missing eventId stays
        // empty.
        DateTime startDate = DateTime.MinValue, endDate = DateTime.MinValue;

        string eventId = string.Empty;
        IDictionary dictionary = (IDictionary)data;
        if (dictionary.Contains("eventUrls")) {
            if(data["eventUrls"]!=null)
            {
                JsonData eventData = data["eventUrls"];
                if(eventData != null)
                {
                    // An empty eventUrls object leaves all three values at their defaults.
                    if (eventData.Count > 0) {
                        if (eventData.Keys.Contains("startDate")) {
                            string dataStartDate = eventData["startDate"].ToString();
                            startDate = BackendServiceCallManager.ParseServerDateUTC(dataStartDate);
                        }
                        if (eventData.Keys.Contains("expireDate")) {
                            string dateEndDate = eventData["expireDate"].ToString();
                            endDate = BackendServiceCallManager.ParseServerDateUTC(dateEndDate);
                        }
                        if (eventData.Keys.Contains("eventId")) {
                            eventId = eventData["eventId"].ToString();
                        }
                    }

                    // We're checking the ID against the current eventID to confirm that the server response corresponds with the current event
                    bool isCorrectEvent = eventId.Equals(DataManager.instance.eventData.eventID);

                    if (isCorrectEvent) // Set the data if the returned id is what we want
                    {
                        // Only a matching response updates the server id, the manifest and the
                        // persisted cache.
                        _serverEventId = eventId;
                        _serverEventManifest = new EventManifest(startDate, endDate);
                        UserData.current.eventServerCache.Set(eventId, startDate, endDate);
                    }

                    // Clear the cache if the eventID doesn't match
                    else {
                        // A mismatching id clears the persisted cache but leaves the in-memory
                        // server manifest and id unchanged.
                        UserData.current.eventServerCache.ClearCache();
                    }
                    
                    // The manifest is rebuilt only when eventUrls is present and non-null;
                    // otherwise the response changes nothing.
                    RefreshActiveManifestWithOverrides();
                }
            }
        }
    }

    /// <summary>
    /// On failure, the manifest is rebuilt from whatever cached or debug dates exist.
    /// </summary>
    private void OnEventDataErrorHandler(BackendError error) {
        RefreshManifestAndButton();
    }
}
