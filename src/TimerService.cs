/*
 * Provides a game clock and fires callbacks registered for future times. The clock is either the
 * device clock corrected by a server offset or a simulated clock. Requests are filed in a
 * SortedDictionary keyed by scheduled time, one list per key, and InsertEventRequest and
 * DeleteEventRequest keep that map in step with each request's scheduledTime. Each Update moves
 * the clock: to wall time in RealTime mode, or in leaps to the earliest key while a simulation
 * runs. ProcessPendingRequests then refreshes every request, reschedules or removes the due ones
 * and invokes their callbacks. Server time arriving as backend auxiliary data can reset the
 * offset, and the change is passed to each request's handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Services.Mentor;
using SoltaVex.ThirdParty.LitJson;
using JetBrains.Annotations;
using UnityEngine;

public class TimerService : ServiceBase, IResettable
{
    static TimerService _instance;
    /// <summary>
    /// Limits the "System Time Changed" Mentor event to at most one send for this service's
    /// lifetime.
    /// </summary>
    bool _sentSystemTimeEvent;
    /// <summary>
    /// Added to the raw clock whenever now is read. It stays zero until a server time differs from
    /// the corrected local clock by more than 30 s.
    /// </summary>
    TimeSpan _serverOffset;
    DateTime _now;

    /// <summary>
    /// A single scheduled callback. Its scheduledTime is also its key in _registeredEvents, so it
    /// may change only while the request is unregistered. AmendTrigger therefore deletes, modifies
    /// and reinserts, in that order.
    /// </summary>
    public class TimerEventRequest
    {
        bool _eventReady = false;

        DateTime _scheduledTime;
        DateTime _initialTime;
        TimeSpan _initialTimeToEvent;
        TimeSpan _remainingTime;
        float _progressionPercent = 0f;
        Action _callback;
        bool _isRepetitive = false;
        Action<TimerService.TimerEventRequest, System.TimeSpan> _onSystemTimeChangeDetected = null;

        public string id;

        public TimerEventRequest(DateTime initialTime, DateTime scheduledTime, Action cb, bool repetitive, Action<TimerService.TimerEventRequest, System.TimeSpan> onSystemTimeChangeDetected)
        {
            SetInternalData(initialTime, scheduledTime, cb, repetitive, onSystemTimeChangeDetected);
        }

        public bool eventReady
        {
            get { return _eventReady; }
        }

        public DateTime scheduledTime
        {
            get { return _scheduledTime; }
        }

        public DateTime initialTime
        {
            get { return _initialTime; }
        }

        public TimeSpan initialTimerDuration
        {
            get { return _initialTimeToEvent; }
        }

        public TimeSpan remainingTime
        {
            get { return _remainingTime; }
        }

        public float progressionPercent
        {
            get { return _progressionPercent; }
        }

        public Action callback
        {
            get { return _callback; }
        }

        public bool isRepetitive
        {
            get { return _isRepetitive; }
        }

        public Action<TimerService.TimerEventRequest, System.TimeSpan> onSystemTimeChangeDetected
        {
            get { return _onSystemTimeChangeDetected; }
        }

        /// <summary>
        /// Resets all state, including eventReady and progress. Call it only on an unregistered
        /// request; otherwise the request stays filed under its old time, where DeleteEventRequest
        /// can no longer find it.
        /// </summary>
        public void ModifyRequest(DateTime initialTime, DateTime scheduledTime, Action cb, bool repetitive, Action<TimerService.TimerEventRequest, System.TimeSpan> onSystemTimeChangeDetected)
        {
            SetInternalData(initialTime, scheduledTime, cb, repetitive, onSystemTimeChangeDetected);
        }

        public void SetRepetitiveness(bool repetitive)
        {
            _isRepetitive = repetitive;
        }

        void SetInternalData(DateTime initialDateTime, DateTime scheduledDateTime, Action cb, bool repetitive, Action<TimerService.TimerEventRequest, System.TimeSpan> onTimeChangeDetected)
        {
            _eventReady = false;

            _scheduledTime = scheduledDateTime;
            _initialTime = initialDateTime;
            // The fixed length of the timer, which is also the period of a repeating request. For
            // example, initial 10:00:00 and scheduled 10:05:00 give 5 min.
            _initialTimeToEvent = _scheduledTime - initialTime;
            _remainingTime = _initialTimeToEvent;
            _progressionPercent = 0f;
            _callback = cb;
            _isRepetitive = repetitive;
            _onSystemTimeChangeDetected = onTimeChangeDetected;
        }

        public void Update(DateTime nowTime)
        {
            _remainingTime = _scheduledTime - nowTime;
            // When the request is due or overdue, remaining time is clamped to zero and progress
            // to 1. A request moved to a later time drops back to not ready on its next Update.
            if (_remainingTime.TotalSeconds <= 0)
            {
                _eventReady = true;
                _remainingTime = TimeSpan.Zero;
                _progressionPercent = 1f;
            }
            else
            {
                _eventReady = false;
                // InverseLerp(total, 0, remaining) equals 1 − remaining/total, clamped to 0..1. A
                // 300 s timer with 75 s left gives 0.75. A zero-length timer gives 0, and a time
                // before initialTime clamps to 0.
                _progressionPercent = Mathf.InverseLerp((float)_initialTimeToEvent.TotalSeconds, 0, (float)_remainingTime.TotalSeconds);
            }
        }
    }

    /// <summary>
    /// Copies every request into a new list in ascending scheduled time, with same-time requests in
    /// insertion order. Callers may therefore create or cancel triggers while iterating the result.
    /// </summary>
    public IEnumerable<TimerService.TimerEventRequest> GetAllTimerEventRequests()
    {
        List<TimerEventRequest> all = new List<TimerEventRequest>();
        foreach (var kvp in _registeredEvents)
        {
            all.AddRange(kvp.Value);
        }
        return all;
    }

    public enum TimerServiceMode
    {
        RealTime = 0,
        SimulatedTime = 1
    }

    /// <summary>
    /// Keys are in ascending order. DeleteEventRequest removes a key once its list empties, so
    /// every key holds at least one request and the first key is the next due time.
    /// </summary>
    SortedDictionary<DateTime, List<TimerEventRequest>> _registeredEvents =
        new SortedDictionary<DateTime, List<TimerEventRequest>>();

    /// <summary>
    /// Due requests are gathered here first because amending or deleting them directly would change
    /// _registeredEvents during its enumeration, which throws.
    /// </summary>
    List<TimerEventRequest> _eventsReady = new List<TimerEventRequest>();
    List<TimerEventRequest> _modifiedTriggers = new List<TimerEventRequest>();

    public TimerService()
    {
    }

    /// <summary>
    /// Found on first access and cached until IResettable.Reset clears it. Each new lookup
    /// registers the service for reset again.
    /// </summary>
    public static TimerService instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TimerService>();
                ((IResettable)_instance).RegisterForReset();
            }

            return _instance;
        }
    }

    public TimeSpan serverOffset
    {
        get { return _serverOffset; }
    }

    /// <summary>
    /// Reads add the server offset, while the setter stores the raw clock. Assigning DateTime.Now
    /// here therefore still gives server-corrected reads.
    /// </summary>
    public DateTime now
    {
        get { return _now + _serverOffset; }
        private set { _now = value; }
    }

    public DateTime utcNow
    {
        get { return now.ToUniversalTime(); }
    }

    public DateTime simulationStartingTime
    {
        get
        {
            if (mode == TimerServiceMode.SimulatedTime)
                return _simulationStartingTime;
            return DateTime.MinValue;
        }
    }

    public TimeSpan simulationTime
    {
        get { return instance.now - instance.simulationStartingTime; }
    }

    public TimerServiceMode mode = TimerServiceMode.RealTime;

    public bool isSimulationRunning
    {
        get { return _isSimulationRunning; }
    }

    DateTime _simulationStartingTime;
    bool _isSimulationRunning;

    // Raised each time the service updates (every frame on realtime services)
    public event Action onTick;

    /// <summary>
    /// Clears every request registered before this point, so triggers must be created after
    /// Initialize.
    /// </summary>
    public override void Initialize()
    {
        now = DateTime.Now;
        _simulationStartingTime = now;

        _registeredEvents.Clear();

        BaseGameController.instance.onApplicationPause += OnPause;
    }

    /// <summary>
    /// Only the cached instance unsubscribes and clears the cache; the next access to instance
    /// looks the service up again.
    /// </summary>
    void IResettable.Reset()
    {
        if (_instance == this)
        {
            BaseGameController.instance.onApplicationPause -= OnPause;
            _instance = null;
        }
    }

    public void StartSimulation()
    {
        if (mode == TimerServiceMode.SimulatedTime)
        {
            _isSimulationRunning = true;
        }
    }

    public void StopSimulation()
    {
        if (mode == TimerServiceMode.SimulatedTime)
        {
            _isSimulationRunning = false;
        }
    }

    /// <summary>
    /// Registers the request at once under finishingTime and returns it as the handle for
    /// AmendTrigger and CancelTrigger. Its remaining time and progress keep their starting values
    /// until the next processing pass.
    /// </summary>
    public TimerEventRequest CreateTrigger(DateTime startingTime, DateTime finishingTime, Action callback, bool repetitive = false, Action<TimerService.TimerEventRequest, System.TimeSpan> onSystemTimeChangeDetected = null)
    {
        TimerEventRequest trigger = new TimerEventRequest(startingTime, finishingTime, callback, repetitive,onSystemTimeChangeDetected);
            
        InsertEventRequest(trigger);

        return trigger;
    }

    /// <summary>
    /// The delete must come first because its lookup uses the old scheduledTime. For an
    /// unregistered request, proceedIfMissing decides whether to register it anyway;
    /// ProcessPendingRequests passes false. The change handler is carried over unchanged.
    /// </summary>
    public void AmendTrigger(TimerEventRequest trigger, DateTime startingTime, DateTime finishingTime, Action callback, bool repetitive = false, bool proceedIfMissing = true)
    {
        if (trigger == null)
            return;
            
        if (DeleteEventRequest(trigger))
        {
            trigger.ModifyRequest(startingTime, finishingTime, callback, repetitive, trigger.onSystemTimeChangeDetected);
            InsertEventRequest(trigger);
        }
        else if (proceedIfMissing)
        {
            trigger.ModifyRequest(startingTime, finishingTime, callback, repetitive,trigger.onSystemTimeChangeDetected);
            InsertEventRequest(trigger);
        }
    }

    /// <summary>
    /// Same-time requests share one list and fire in insertion order. No duplicate check is made,
    /// so inserting a registered request again lists it twice.
    /// </summary>
    void InsertEventRequest(TimerEventRequest eventRequest)
    {
        List<TimerEventRequest> eventList;
        if (_registeredEvents.TryGetValue(eventRequest.scheduledTime, out eventList))
        {
            eventList.Add(eventRequest);
        }
        else
        {
            eventList = new List<TimerEventRequest>();
            eventList.Add(eventRequest);
            _registeredEvents.Add(eventRequest.scheduledTime, eventList);
        }
    }

    /// <summary>
    /// Returns false when no list exists under the request's current scheduledTime or the request
    /// is not in it. List.Remove takes out only one occurrence.
    /// </summary>
    public bool DeleteEventRequest(TimerEventRequest eventRequest)
    {
        bool found = false;
            
        List<TimerEventRequest> eventList;
        if (_registeredEvents.TryGetValue(eventRequest.scheduledTime, out eventList))
        {
            found = eventList.Remove(eventRequest);
            if (eventList.Count == 0)
            {
                _registeredEvents.Remove(eventRequest.scheduledTime);
            }
        }

        return found;
    }

    /// <summary>
    /// Null is ignored; cancelling a request that is not registered changes nothing.
    /// </summary>
    public void CancelTrigger(ref TimerEventRequest trigger)
    {
        if (trigger == null)
            return;
            
        DeleteEventRequest(trigger);
    }

    public void DumpPendingEvents()
    {
        string dump = "TimerService: updated list ";
        foreach (var kvp in _registeredEvents)
        {
            dump += " [@" + kvp.Key + "->" + kvp.Value.Count + "]";
        }
    }

    /// <summary>
    /// Returns true while a pause mark exists and the corrected wall clock has passed it by more
    /// than maxGamePauseTime seconds. For example, paused at 12:00:00 with a value of 300, it turns
    /// true after 12:05:00. It is false once resume clears the mark, in simulation where no mark is
    /// set, and before DataManager is initialized.
    /// </summary>
    public bool ExtendedPauseDuration()
    {
        if (_lostFocusTime != DateTime.MinValue && DataManager.instance != null && DataManager.instance.isInitialized)
        {
            return DateTime.Now + _serverOffset > _lostFocusTime.AddSeconds(DataManager.instance.coreConfigurationData.maxGamePauseTime);
        }

        return false;
    }

    public void ForceUpdateNow()
    {
        now = DateTime.Now;
    }

    /// <summary>
    /// The first pass updates every request against now and collects the due ones. The second pass
    /// reschedules or removes each due request before running its callback, so a callback that
    /// amends or cancels its own request finds it already in its new slot.
    /// </summary>
    void ProcessPendingRequests()
    {
        //Don't do anything if there's no event scheduled
        if (_registeredEvents.Count == 0)
        {
            return;
        }
            
        foreach (KeyValuePair<DateTime, List<TimerEventRequest>> kvp in _registeredEvents)
        {
            foreach (TimerEventRequest eventRequest in kvp.Value)
            {
                eventRequest.Update(now);

                if (eventRequest.eventReady)
                {
                    _eventsReady.Add(eventRequest);
                }
            }
        }

        //Reschedule or finish those events that are ready, depending on their behavior (repetitive or once)
        foreach (TimerEventRequest eventRequest in _eventsReady)
        {
            // Simulated time stopped by a callback of this pass: the events left wait with it.
            if (mode == TimerServiceMode.SimulatedTime && !_isSimulationRunning)
                break;

            // The next time is the old scheduled time plus the period, not now plus the period,
            // which keeps a fixed cadence. A request due at 10:00:00 every 60 s and processed at
            // 10:00:02 moves to 10:01:00. A request several periods behind fires once per pass
            // until it catches up.
            if (eventRequest.isRepetitive)
            {
                //It doesn't really matter if the request we want to modifiedTriggers is missing because it
                //had come up earlier than expected due to a server-client synchronization of time and
                //there was a server offset
                AmendTrigger(eventRequest, 
                    eventRequest.scheduledTime, 
                    eventRequest.scheduledTime + eventRequest.initialTimerDuration, 
                    eventRequest.callback, 
                    true, 
                    false);
            }
            else
            {
                DeleteEventRequest(eventRequest);
            }

            //Invoke the callback
            if (eventRequest.callback != null)
            {
                eventRequest.callback();
            }
        }

        _eventsReady.Clear();
    }

    /// <summary>
    /// The first key of the sorted map is the earliest scheduled time. Callers check that the map
    /// is non-empty first.
    /// </summary>
    DateTime GetNextScheduledEventDateTime()
    {
        var en = _registeredEvents.GetEnumerator();
        en.MoveNext();
        return en.Current.Key;
    }

    void HandleTimeFromServer(JsonData data)
    {
        if (data == null || mode == TimerServiceMode.SimulatedTime)
            return;
            
        if (data.IsString)
        {
            DateTime serverTime = BackendServiceCallManager.ParseServerDateLocal(data.GetString());
            if (serverTime != System.DateTime.MinValue)
            {
                DateTime currentServerOffsettedTime = DateTime.UtcNow.Add(_serverOffset);
                // The tolerance is 30 s either way. With zero offset and a local clock reading
                // 12:00:00, a server time of 12:00:20 falls inside and nothing changes, while
                // 12:01:00 sets the offset to about +60 s.
                DateTime upper = serverTime.AddSeconds(30);
                DateTime lower = serverTime.AddSeconds(-30);
                bool inside = lower <= currentServerOffsettedTime && currentServerOffsettedTime <= upper;
                //inside here means inside range defined by (lower,upper) interval, which contains serverTime
                if (!inside)
                {
                    // Handlers get the change in offset, not the total: moving from +60 s to +90 s
                    // passes +30 s.
                    TimeSpan lastOffset = _serverOffset;
                    //Set server offset as the distance from our current local and the new serverTime we just
                    //retreived
                    _serverOffset = serverTime - DateTime.UtcNow;
                        
                    //Calculate the time distance (delatServerOffset) from our previous calculation of diference
                    //between local and server time and the one we just calculated above (_serverOffset)
                    TimeSpan deltaServerOffset = (_serverOffset - lastOffset);
                        
                    //If we ever had this diference we notify all our system timers of it so that they can
                    //reach their goal beyond the offset correction of time
                    AdjustAllTimers(deltaServerOffset);
                        
                    // The Mentor event is sent now if its session has started. Otherwise it is
                    // deferred to the controller's onInitialized, where the listener removes
                    // itself after sending.
                    if (SoltaVex.Services.Mentor.Mentor.Instance.isSessionStarted)
                    {
                        SendSystemTimeMentorEvent();
                    }
                    else
                    {
                        _sendSystemTimeAction = () =>
                        {
                            SendSystemTimeMentorEvent(true);
                        };
                        BaseGameController.instance.onInitialized += _sendSystemTimeAction;
                    }
                }
            }
        }
    }
        
    /// <summary>
    /// Requests are copied first so a handler may amend or cancel triggers without altering the map
    /// under enumeration. The service moves no scheduled time itself, so after a +60 s shift a
    /// request without a handler fires about 60 s sooner by the device clock.
    /// </summary>
    void AdjustAllTimers(TimeSpan adjustment)
    {
        foreach (KeyValuePair<DateTime, List<TimerEventRequest>> kvp in _registeredEvents)
        {
            foreach (TimerEventRequest eventRequest in kvp.Value)
            {
                _modifiedTriggers.Add(eventRequest);
            }
        }

        foreach (TimerEventRequest eventRequest in _modifiedTriggers)
        {
            if (eventRequest.onSystemTimeChangeDetected != null)
            {
                eventRequest.onSystemTimeChangeDetected(eventRequest, adjustment);
            }
        }
            
        _modifiedTriggers.Clear();
    }

    System.Action _sendSystemTimeAction = null;
    private void SendSystemTimeMentorEvent(bool removeListener = false)
    {
        if (!_sentSystemTimeEvent)
        {
            _sentSystemTimeEvent = true;
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new TPBActionEvent("System Time Changed","TimerService.HandleTimeFromServer"));
        }

        if (removeListener)
        {
            BaseGameController.instance.onInitialized -= _sendSystemTimeAction;
            _sendSystemTimeAction = null;
        }
    }
        
    /// <summary>
    /// Time the app lost focus, on the corrected clock. DateTime.MinValue means no pause is
    /// recorded.
    /// </summary>
    DateTime _lostFocusTime;
    void OnPause(bool paused)
    {
        if (mode == TimerServiceMode.SimulatedTime)
            return;
            
        if (paused)
        {
            _lostFocusTime = now;
        }
        else
        {
            _lostFocusTime = DateTime.MinValue;
        }
    }

    void Update()
    {
        // If in Simulation Mode, time only progress in "leaps" to reach next event
        if (mode == TimerServiceMode.SimulatedTime)
        {
            if (_isSimulationRunning)
            {
                // Caps the number of leaps per frame. A repeating request with a zero period is
                // rescheduled at its own time and would otherwise fire without end in one frame.
                // The loop also stops when a callback stops the simulation or no request remains,
                // and the clock does not move while nothing is registered.
                const int maxCallsPerTick = 50;
                for (int i = 0; _isSimulationRunning && _registeredEvents.Count > 0 && i < maxCallsPerTick; ++i)
                {
                    // A request due in the past (e.g. one counted from DateTime.MinValue) fires
                    // at the current time; time never leaps backwards.
                    DateTime next = GetNextScheduledEventDateTime();
                    if (next > now)
                        now = next;
                    ProcessPendingRequests();
                }
            }
        }

        // In RealTime mode, the time progress normally and the service process pending requests on each update
        else
        {
            // Update "now" with current time
            now = DateTime.Now;
                
            if (_registeredEvents.Count > 0)
                ProcessPendingRequests();
        }

        // Raise our tick event
        if (onTick != null)
        {
            // Raised after processing in both modes, including frames on which the simulation is
            // stopped.
            onTick();
        }

    }

    /// <summary>
    /// The server time handler is registered only if mode is RealTime when Awake runs. Changing
    /// mode later neither adds nor removes it.
    /// </summary>
    void Awake()
    {
        _serverOffset = TimeSpan.Zero;
        if (mode == TimerServiceMode.RealTime)
        {
            BackendServiceCallManager.instance.AddAuxiliaryDataHandler("serverTime", HandleTimeFromServer);
        }
    }

    protected override void OnDestroy()
    {
        if (BaseGameController.instance != null)
        {
            BaseGameController.instance.onApplicationPause -= OnPause;
        }
    }
}
