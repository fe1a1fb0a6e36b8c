/*
 * A singleton analytics dispatcher. Setup stores the MentorConfig and user data, creates the
 * logger list (adding a DebugLogger when showDebugEvents is set), and hooks Unity's log callback
 * so asserts, errors and exceptions become ErrorEvents. SendEvent and SendBatchEvents attach the
 * user data to each event and hand it to every registered logger. Cleanup unhooks the callback and
 * clears that state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace SoltaVex.Services.Mentor
{
    public class Mentor : ILoggerDelegate
    {
        #region Properties
        public bool isSessionStarted { get { return sessionStartTime != -1; } private set { } }
        public bool deferSendingEvents { get; set; }
        /// <summary>
        /// True only between Setup and Cleanup, and only while at least one logger is registered.
        /// </summary>
        public bool canSendEvents { get { return _loggers != null && _loggers.Count > 0; } }
        public MentorConfig config { get { return _config; } }
        #endregion

        [HideInInspector] public long sessionStartTime = -1;

        #region Members
        // Singleton pattern
        private static Mentor _instance;
        public static Mentor Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Mentor();
                }
                return _instance;
            }
        }
        protected Mentor()
        {

        }

        private List<Logger> _loggers;
        private IMentorUserData _userData;
        private MentorConfig _config;
        #endregion

        #region Setup
        /// <summary>
        /// Replaces any existing logger list, so loggers added before a repeated Setup are dropped.
        /// It must run before AddLogger or RemoveLogger, which use the list without a null check.
        /// </summary>
        public void Setup(MentorConfig config, IMentorUserData userData)
        {
            _config = config;
            _userData = userData;

            _loggers = new List<Logger>();

            if (_config.showDebugEvents)
            {
                AddLogger<DebugLogger>();
            }

            // Unsubscribing first keeps a repeated Setup from registering the handler twice, which
            // would send each error twice.
            Application.logMessageReceived -= OnLogMessageReceived;
            Application.logMessageReceived += OnLogMessageReceived;
        }

        public void Cleanup()
        {
            Application.logMessageReceived -= OnLogMessageReceived;

            _loggers = null;
            _config = null;
            _userData = null;
        }

        /// <summary>
        /// Maps Unity's message onto the string-based ErrorEvent constructor. The condition becomes
        /// the reason, the log type name becomes both type and subtype, and the source is fixed to
        /// LogMessageReceived. Warnings and plain logs are ignored.
        /// </summary>
        private static void OnLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Assert || type == LogType.Error || type == LogType.Exception)
            {
                Instance.SendEvent(new ErrorEvent(stackTrace, type.ToString(), condition, string.Empty, "LogMessageReceived", string.Empty));
            }
        }
        #endregion

        #region Add/Remove Loggers
        /// <summary>
        /// Skips the add when any registered logger is already a T, including an instance of a
        /// subclass of T, so each logger type appears at most once.
        /// </summary>
        public void AddLogger<T>() where T : Logger, new()
        {
            for (int i = 0; i < _loggers.Count; i++)
            {
                if (_loggers[i] is T)
                {
                    return;
                }
            }

            Logger logger = new T();
            _loggers.Add(logger);
        }

        /// <summary>
        /// Removes only the first logger that is a T, which may be an instance of a subclass.
        /// </summary>
        public void RemoveLogger<T>() where T : Logger
        {
            for (int i = 0; i < _loggers.Count; i++)
            {
                Logger l = _loggers[i];
                if (l is T)
                {
                    _loggers.Remove(l);
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// User data is attached before the checks, so it is set even when there are no loggers.
        /// The event is then passed to each logger in registration order.
        /// </summary>
        public void SendEvent(MentorEvent mentorEvent)
        {
            mentorEvent.userData = _userData;

            if (_loggers == null)
            {
                return;
            }
            if (_loggers.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _loggers.Count; i++)
            {
                _loggers[i].LogEvent(mentorEvent);
            }
        }

        /// <summary>
        /// Unlike SendEvent, this attaches user data only when at least one logger exists. Every
        /// logger receives the same list.
        /// </summary>
        public void SendBatchEvents(List<MentorEvent> mentorEvents)
        {
            if (_loggers == null)
            {
                return;
            }
            if (_loggers.Count == 0)
            {
                return;
            }

            for (int i = 0; i < mentorEvents.Count; ++i)
            {
                mentorEvents[i].userData = _userData;
            }

            for (int i = 0; i < _loggers.Count; i++)
            {
                _loggers[i].LogBatchEvents(mentorEvents);
            }
        }

        /// <summary>
        /// Explicit interface member, reachable only through ILoggerDelegate; it lets
        /// config.onBeforeSendEvent edit an event's Hashtable in place.
        /// </summary>
        void ILoggerDelegate.BeforeSendEventData(Hashtable eventData)
        {
            if (_config.onBeforeSendEvent != null)
            {
                _config.onBeforeSendEvent(eventData);
            }
        }
    }

    public class MentorConfig
    {
        // config options
        public bool showDebugEvents;
        public bool showEventResponse;
        public bool showInternalLogs;
        public bool isDevGame;
        /// <summary>
        /// The purchase events use this as a fraction: revenue = cost * (1 - this), so 0.3 turns a
        /// cost of 10 into revenue 7.
        /// </summary>
        public float platformRevenueCutPercent = 0.0f;

        // internal settings
        public string appId = "YOUR_APP_ID";
        public string appSecret = "YOUR_APP_SECRET";
        public string clientVersion = "INVALID";
        public string platform = "android";
        /// <summary>
        /// The analytics server's events address, set by the build; when set, the logger posts its
        /// batches under it (logBatchEvent/) in place of the dev or prod address.
        /// </summary>
        public string url = string.Empty;
        private int _maxSavedCachedEvents = 100000;
        public int maxSavedCachedEvents
        {
            get
            {
                return _maxSavedCachedEvents;
            }
            // Clamped to at least MAX_EVENTS_PER_BATCH: setting 50 stores 100, while setting 500
            // stores 500.
            set
            {
                _maxSavedCachedEvents = Mathf.Max(value, MAX_EVENTS_PER_BATCH);
            }
        }
        /// <summary>
        /// Both cache paths are built from Application.persistentDataPath when the config is
        /// constructed.
        /// </summary>
        public string cachedEventsFilePath = Application.persistentDataPath + Path.DirectorySeparatorChar + "eventCache.dat";
        public string cachedEventBatchFilePath = Application.persistentDataPath + Path.DirectorySeparatorChar + "eventBatchCache.dat";

        public int maxRetryTimeExponent = 6;
        public int requestTimeOut = 30;
        public const int MAX_EVENTS_PER_BATCH = 100;

        public Action<Hashtable> onBeforeSendEvent;

        public MentorConfig()
        {

        }
    }
}
