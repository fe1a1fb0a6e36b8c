/*
 * Queues analytics events, keeps them on disk and sends them in signed batches to the Mentor
 * service. Each logged event gets app metadata and a split timestamp, joins the in-memory
 * _cachedEvents list and sets a pending-save flag; once per frame EndOfFrameLoop hands a snapshot
 * to a thread-pool worker that writes the cache file. SendCachedEventsLoop waits out a backoff
 * delay, then either resends a batch left in the batch file or cuts up to MAX_BATCH_SIZE events
 * from the front of the cache, saves that batch to disk and posts it. The static lists and lock
 * flags are the hand-off between the main thread and those workers: a flag is set before work is
 * queued and cleared by the worker, and the main thread touches the shared lists only after it
 * sees the flag clear.
 */
using SoltaVex.Core;
using SoltaVex.ThirdParty.LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

namespace SoltaVex.Services.Mentor
{

    public class MentorLogger : Logger
    {
        /// <summary>
        /// Snapshot of the cache that the save worker serializes; filled on the main thread by
        /// SaveEventCache and emptied by the worker once written.
        /// </summary>
        private static List<Hashtable> _eventsCurrentlySaving = new List<Hashtable>();
        /// <summary>
        /// Events read from the cache file by the load worker, waiting for TrySaveEventCache to
        /// merge them into _cachedEvents.
        /// </summary>
        private static List<Hashtable> _newlyLoadedEvents = new List<Hashtable>();
        /// <summary>
        /// Copy of the batch that the save worker is writing to the batch file.
        /// </summary>
        private static Hashtable _eventBatchCurrentlySaving = new Hashtable();
        /// <summary>
        /// Batch read from the batch file by the load worker; LoadExistingEventBatch copies it out
        /// and then clears it.
        /// </summary>
        private static Hashtable _newlyLoadedEventBatch = new Hashtable();
        /// <summary>
        /// Ensures the thread-pool failure in RunThread is logged at most once per process.
        /// </summary>
        private static bool _threadErrorLogged = false;
        /// <summary>
        /// Set while a worker reads or writes the cache file; the main thread leaves the shared
        /// cache lists alone until it is cleared.
        /// </summary>
        private static bool _eventCacheFileLocked = false;
        /// <summary>
        /// Set while a worker reads or writes the batch file; the coroutines wait on it with
        /// WaitUntil.
        /// </summary>
        private static bool _eventBatchFileLocked = false;

        /// <summary>
        /// Base unit of the send delays: RetryTime multiplies it by 5 and StatusCheckLoop by 2.
        /// </summary>
        public const float MIN_SEND_CACHED_WAIT_TIME = 1f;
        private const string MENTOR_DEV_URL = "https://mentor2-stage.analytics.example/api/events/";
        private const string MENTOR_PROD_URL = "https://mentor.analytics.example/api/events/";

        /// <summary>
        /// Placeholder whose isDone is already true, so the first pass of SendCachedEventsLoop
        /// treats the sender as idle; SendEventBatch replaces it with the real request.
        /// </summary>
        private MentorRequest _sendEventsRequest = new MentorRequest("INVALID", null);
        /// <summary>
        /// Set by SaveCachedEventsToDisk and consumed at the end of the frame, so several events
        /// logged in one frame produce a single file write.
        /// </summary>
        private bool _pendingSave;
        /// <summary>
        /// Events not yet taken into a batch, oldest first; events loaded from disk at start go to
        /// the front.
        /// </summary>
        private List<Hashtable> _cachedEvents = new List<Hashtable>();
        /// <summary>
        /// Number of consecutive failed sends, capped at maxRetryTimeExponent; RetryTime turns it
        /// into the wait before the next send.
        /// </summary>
        private int _retryExponent;
        private string _mentorUrl;

        public MentorLogger()
        {
            // If any required setting equals the empty string, construction stops here: no URL is
            // chosen, the cache is not loaded, and neither the loops nor connection polling start.
            if (Mentor.Instance.config.appId == string.Empty ||
               Mentor.Instance.config.appSecret == string.Empty ||
               Mentor.Instance.config.clientVersion == string.Empty ||
               Mentor.Instance.config.platform == string.Empty)
            {
                return;
            }

            // An explicit config url takes priority; otherwise isDevGame chooses between the
            // staging and production endpoints.
            _mentorUrl = !string.IsNullOrEmpty(Mentor.Instance.config.url) ? Mentor.Instance.config.url : Mentor.Instance.config.isDevGame ? MENTOR_DEV_URL : MENTOR_PROD_URL;

            // The load is queued before the loops start; its events reach _cachedEvents only once
            // TrySaveEventCache sees the cache lock free.
            LoadEventCache();
            new Task(SendCachedEventsLoop(), true);
            new Task(EndOfFrameLoop(), true);
            ConnectionTester.StartConnectionPolling();
        }

        #region Saving/Loading Cached Events
        /// <summary>
        /// Only marks the cache dirty; the actual write happens in TrySaveEventCache at the end of
        /// the frame.
        /// </summary>
        private void SaveCachedEventsToDisk()
        {
            _pendingSave = true;
        }

        private static bool IsEventCacheFileLockAvailable()
        {
            return !_eventCacheFileLocked;
        }

        private static bool IsEventBatchFileLockAvailable()
        {
            return !_eventBatchFileLocked;
        }

        private static void LoadEventCache()
        {
            // The lock is set on the main thread before queuing, so TrySaveEventCache cannot merge
            // or start a save while the worker is still filling _newlyLoadedEvents.
            _eventCacheFileLocked = true;
            LogInternal("Loading events from " + Mentor.Instance.config.cachedEventsFilePath);
            RunThread(LoadEventCacheProcess);
        }

        private static void LoadEventCacheProcess(object threadState)
        {
            string cachedEventsFilePath = Mentor.Instance.config.cachedEventsFilePath;
            // Runs on a worker thread, or inline if queuing fails; the lock is cleared only after
            // the list has been replaced.
            PopulateObjectFromFile(cachedEventsFilePath, ref _newlyLoadedEvents);
            _eventCacheFileLocked = false;
        }

        private static void LoadEventBatch()
        {
            _eventBatchFileLocked = true;
            LogInternal("Loading batched events from " + Mentor.Instance.config.cachedEventBatchFilePath);
            RunThread(LoadEventBatchProcess);
        }

        private static void LoadEventBatchProcess(object threadState)
        {
            string cachedEventBatchFilePath = Mentor.Instance.config.cachedEventBatchFilePath;
            PopulateObjectFromFile(cachedEventBatchFilePath, ref _newlyLoadedEventBatch);
            _eventBatchFileLocked = false;
        }

        /// <summary>
        /// Deserializes path into outputResults. A missing file leaves outputResults unchanged, a
        /// zero-length file gives a new empty T, and any failure, including a type the binder
        /// rejects, is logged and also gives a new empty T. The stream is closed in every case.
        /// </summary>
        private static void PopulateObjectFromFile<T>(string path, ref T outputResults) where T : new()
        {
            if (File.Exists(path))
            {
                Stream stream = null;

                try
                {
                    stream = File.Open(path, FileMode.Open);
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new VersionDeserializationBinder();
                    // A zero-length file is what ClearEventBatchFile leaves behind, so it is read
                    // as an empty collection rather than as an error.
                    if (stream.Length > 0)
                    {
                        outputResults = (T)formatter.Deserialize(stream);
                    }
                    else
                    {
                        outputResults = new T();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    outputResults = new T();
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
        }

        private static void SaveEventCache(List<Hashtable> eventCache)
        {
            _eventCacheFileLocked = true;
            // Copies the current references into the snapshot list, so the worker serializes a
            // list that the main thread does not grow while the write is running; the event
            // hashtables themselves are still shared.
            _eventsCurrentlySaving.AddRange(eventCache);
            LogInternal("Saving cached events to disc at " + Mentor.Instance.config.cachedEventsFilePath);
            RunThread(SaveEventCacheProcess);
        }

        private static void SaveEventCacheProcess(object threadState)
        {
            string cachedEventsFilePath = Mentor.Instance.config.cachedEventsFilePath;
            SaveObjectToFile(cachedEventsFilePath, ref _eventsCurrentlySaving);
            // Emptied after the write so the next SaveEventCache starts from a fresh snapshot
            // instead of appending to the old one.
            _eventsCurrentlySaving.Clear();
            _eventCacheFileLocked = false;

        }

        private static void SaveEventBatch(Hashtable eventBatch)
        {
            _eventBatchFileLocked = true;
            // Shallow copy, so later changes to the caller's top-level table do not reach the file
            // write.
            _eventBatchCurrentlySaving = (Hashtable)eventBatch.Clone();
            LogInternal("Saving cached events to disc at " + Mentor.Instance.config.cachedEventBatchFilePath);
            RunThread(SaveEventBatchProcess);
        }

        private static void SaveEventBatchProcess(object threadState)
        {
            string cachedEventBatchFilePath = Mentor.Instance.config.cachedEventBatchFilePath;
            SaveObjectToFile(cachedEventBatchFilePath, ref _eventBatchCurrentlySaving);
            _eventBatchFileLocked = false;
        }

        /// <summary>
        /// Writes the object with the same binder used for reading; FileMode.Create replaces any
        /// existing file. Failures are logged and swallowed, so the caller still clears its lock
        /// afterwards.
        /// </summary>
        private static void SaveObjectToFile<T>(string path, ref T intputObject)
        {
            Stream stream = null;
            try
            {
                stream = File.Open(path, FileMode.Create);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new VersionDeserializationBinder();
                formatter.Serialize(stream, intputObject);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Truncates the batch file to zero bytes instead of deleting it. The file therefore still
        /// exists, so LoadExistingEventBatch still loads it, PopulateObjectFromFile returns an
        /// empty Hashtable, and SendCachedEventsLoop sees Count 0 and builds a fresh batch.
        /// </summary>
        private static void ClearEventBatchFile()
        {
            string cachedEventBatchFilePath = Mentor.Instance.config.cachedEventBatchFilePath;

            if (File.Exists(cachedEventBatchFilePath))
            {
                try
                {
                    File.WriteAllBytes(cachedEventBatchFilePath, new byte[0]);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Queues callback on the thread pool. If queuing returns false or throws
        /// NotSupportedException, the callback runs at once on the calling thread with null state,
        /// so the work and the lock release still happen, only synchronously.
        /// </summary>
        private static void RunThread(WaitCallback callback)
        {
            try
            {
                bool queued = ThreadPool.QueueUserWorkItem(callback);
                if (!queued)
                {
                    if (!_threadErrorLogged)
                    {
                        _threadErrorLogged = true;
                        NotSupportedException e = new NotSupportedException("ThreadPool.QueueUserWorkItem failed on Device");
                        Debug.LogException(e);
                    }

                    callback(null);

                }

            }
            catch (NotSupportedException e)
            {

                if (!_threadErrorLogged)
                {
                    _threadErrorLogged = true;
                    Debug.LogException(e);
                }

                callback(null);
            }
        }

        /// <summary>
        /// Limits what BinaryFormatter may create from the cache files to plain data: primitives,
        /// enums, string, object, decimal, DateTime, Hashtable, ArrayList, and arrays or
        /// List&lt;T&gt; of these.
        /// </summary>
        public sealed class VersionDeserializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
                {
                    Type typeToDeserialize = null;

                    // The type is looked up first in the running assembly and only then in the
                    // assembly named in the stream.
                    string executingAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                    // The following line of code returns the type.
                    typeToDeserialize = Type.GetType(string.Format("{0}, {1}", typeName, executingAssemblyName));

                    if (typeToDeserialize == null)
                    {
                        typeToDeserialize = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                    }

                    // An unresolved or non-data type aborts deserialization;
                    // PopulateObjectFromFile catches the exception and falls back to an empty
                    // collection.
                    if (typeToDeserialize == null || !IsPlainDataType(typeToDeserialize))
                    {
                        throw new SerializationException("Unexpected type in cached event file: " + typeName);
                    }

                    return typeToDeserialize;
                }

                throw new SerializationException("Unexpected type in cached event file: " + typeName);
            }

            private static bool IsPlainDataType(Type type)
            {
                if (type.IsArray)
                {
                    // Arrays and List<T> are judged by their element type: Hashtable[] and
                    // List<Hashtable> pass, while List<Uri> fails.
                    return IsPlainDataType(type.GetElementType());
                }

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) ||
                    type == typeof(decimal) || type == typeof(DateTime) ||
                    type == typeof(Hashtable) || type == typeof(ArrayList))
                {
                    return true;
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsPlainDataType(type.GetGenericArguments()[0]);
                }

                return false;
            }
        }

        private IEnumerator EndOfFrameLoop()
        {
            while (true)
            {
                // Waiting for the end of the frame puts merging and saving after that frame's
                // LogEvent calls, so they all go into one save.
                yield return new WaitForEndOfFrame();
                TrySaveEventCache();
            }
        }

        private void TrySaveEventCache()
        {
            // Nothing shared is touched while a cache worker is running; the dirty flag simply
            // waits for a later frame.
            if (IsEventCacheFileLockAvailable())
            {
                if (_eventsCurrentlySaving.Count > 0)
                {
                    LogInternal("Successfully saved. Events on disc: " + JsonMapper.ToJson(_eventsCurrentlySaving));
                    _eventsCurrentlySaving.Clear();
                }

                if (_newlyLoadedEvents.Count > 0)
                {
                    LogInternal("Events loaded from disc: " + JsonMapper.ToJson(_newlyLoadedEvents));
                    // Loaded events are older than anything logged since start, so they go in
                    // front to keep the list oldest first.
                    _cachedEvents.InsertRange(0, _newlyLoadedEvents);
                    _newlyLoadedEvents.Clear();
                }

                if (_pendingSave)
                {
                    _pendingSave = false;
                    // Saves the whole current cache, including any events merged just above.
                    SaveEventCache(_cachedEvents);
                }
            }
        }

        #endregion Saving/Loading Cached Events

        #region Processing Events
        /// <summary>
        /// Callback from MentorRequest after each send. A JSON reply with authentication or success
        /// false resets the backoff and returns early. A reply with no error and a Success status
        /// resets the backoff and empties the batch file. Anything else, including a timeout,
        /// raises the exponent by one, up to maxRetryTimeExponent. Only the success branch clears
        /// the batch file, so in the other cases the same batch is loaded and sent again on a later
        /// pass.
        /// </summary>
        private void OnRequestResponse(string response, WebRequestStatus responseStatus, Hashtable data, string error)
        {

            string eventDataText = JsonMapper.ToJson(data);

            if (AuthOrSuccessFailed(response))
            {
                _retryExponent = 0;
                LogInternal("Auth/Success failed on data: " + eventDataText);
                return;
            }
            else if (string.IsNullOrEmpty(error) && responseStatus == WebRequestStatus.Success)
            {
                LogInternal("Received Mentor Response without Http/system error. Response: " + response);
                _retryExponent = 0;
                ClearEventBatchFile();
            }
            else
            {
                _retryExponent = Mathf.Min(_retryExponent + 1, Mentor.Instance.config.maxRetryTimeExponent);
            }

            // Substitute text so the summary log shows N/A rather than an empty slot.
            if (error == null)
                error = "N/A";

            LogInternal("Received Mentor Response Code " +
                responseStatus + " with " + System.Environment.NewLine + "error: " + error +
                System.Environment.NewLine + "text: " + response +
                System.Environment.NewLine + "data: " + eventDataText);
        }

        /// <summary>
        /// True only when the reply parses as JSON with both authentication and success keys and at
        /// least one of them is false. Empty text, unparseable text or a missing key all count as
        /// no failure.
        /// </summary>
        private bool AuthOrSuccessFailed(string response)
        {
            if (!string.IsNullOrEmpty(response))
            {
                Hashtable responseData;
                try
                {
                    responseData = JsonMapper.ToObject<Hashtable>(response);
                }
                catch (Exception)
                {
                    return false;
                }
                if (responseData != null)
                {
                    if (responseData.ContainsKey("authentication") && responseData.ContainsKey("success"))
                    {
                        if (!System.Boolean.Parse(responseData["authentication"].ToString()) ||
                           !System.Boolean.Parse(responseData["success"].ToString()))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion Processing Events


        #region Adding Events
        public override void LogEvent(MentorEvent mentorEvent)
        {
            CacheEvent(GetEventData(mentorEvent));
        }
        public override void LogBatchEvents(List<MentorEvent> mentorEvents)
        {
            for (int i = 0; i < mentorEvents.Count; i++)
            {
                CacheEvent(GetEventData(mentorEvents[i]));
            }
        }

        /// <summary>
        /// Every logged event is appended to the in-memory cache and marks it for saving; sending
        /// happens later, from SendCachedEventsLoop.
        /// </summary>
        private void CacheEvent(Hashtable eventData)
        {
            _cachedEvents.Add(eventData);
            SaveCachedEventsToDisk();
        }
        #endregion Adding Events
        #region Sending Events
        /// <summary>
        /// Builds the request payload from a list of events. Each event without a signature is
        /// signed in place with the app secret over its current fields. It is then copied into a
        /// flat table of strings: nested dictionaries and lists become JSON, bools become 1 or 0,
        /// and everything else uses ToString. The flattened events go under events, alongside app
        /// metadata and the split timestamp.
        /// </summary>
        private Hashtable CreateBatchDataFromEvents(List<Hashtable> mentorEventDatas)
        {
            List<Hashtable> sanitizedBatchEventDatas = new List<Hashtable>();

            for (int i = 0; i < mentorEventDatas.Count; i++)
            {
                Hashtable mentorEventData = mentorEventDatas[i];
                Hashtable sanitizedBatchEventData = new Hashtable();

                // Sign cached events that have no signature yet before adding them to the batch
                if (mentorEventData["signature"] == null)
                    HMACAuthenticator.SignData(mentorEventData, Mentor.Instance.config.appSecret);

                foreach (string key in mentorEventData.Keys)
                {
                    if (mentorEventData[key] is IDictionary || mentorEventData[key] is IList)
                    {
                        sanitizedBatchEventData[key] = JsonMapper.ToJson(mentorEventData[key]);
                    }
                    else if (mentorEventData[key] is bool)
                    {
                        sanitizedBatchEventData[key] = (bool)mentorEventData[key] ? "1" : "0";
                    }
                    else
                    {
                        sanitizedBatchEventData[key] = mentorEventData[key].ToString();
                    }

                }

                sanitizedBatchEventDatas.Add(sanitizedBatchEventData);
            }

            Hashtable eventData = new Hashtable();
            eventData["events"] = sanitizedBatchEventDatas;
            eventData["appId"] = Mentor.Instance.config.appId;
            eventData["platform"] = Mentor.Instance.config.platform;
            eventData["appVersion"] = Mentor.Instance.config.clientVersion;
            // The millisecond Unix time is split at its last three digits: 1234567890123 gives
            // timestamp 1234567890 and milliseconds 123.
            string timestamp = TimeUtils.GetUnixTimeStampInMilliseconds().ToString();
            string milliseconds = timestamp.Substring(timestamp.Length - 3, 3);
            timestamp = timestamp.Substring(0, timestamp.Length - 3);
            eventData["timestamp"] = timestamp;
            eventData["milliseconds"] = milliseconds;

            return eventData;
        }

        /// <summary>
        /// Main send loop, run once per frame. A pass acts only when the cache has events and the
        /// previous request is done. It then waits RetryTime and sends only if the connection is up
        /// and sending is not deferred; otherwise it comes round again and waits once more.
        /// </summary>
        private IEnumerator SendCachedEventsLoop()
        {
            if (Mentor.Instance.config.showInternalLogs)
            {
                new Task(StatusCheckLoop(), true);
            }

            while (true)
            {
                if (_cachedEvents != null && _cachedEvents.Count > 0 && _sendEventsRequest.isDone)
                {
                    float seconds = RetryTime();
                    LogInternal("Sending Loop - Events found, waiting " + seconds + " seconds before sending request");
                    yield return new WaitForSeconds(seconds);

                    if (ConnectionTester.isConnected && !deferSendingEvents)
                    {
                        Hashtable batchData = null;

                        // A batch left on disk by an earlier unsuccessful or interrupted send goes
                        // first, ahead of new events, and in that case the cache is not touched
                        // during this pass.
                        yield return LoadExistingEventBatch((batch) =>
                               {
                                   batchData = batch;
                               });

                        // Null means there is no batch file; Count 0 means the file was emptied
                        // after a successful send.
                        if (batchData == null || batchData.Count == 0)
                        {
                            yield return CreateNewEventBatch(_cachedEvents, (batch) =>
                            {
                                batchData = batch;
                            });
                        }

                        // Waits for the whole request, so _sendEventsRequest.isDone is true again
                        // before the loop checks it.
                        yield return new Task(SendEventBatch(batchData), true);

                        // The cache changed when a new batch was cut from it, so it is marked for
                        // saving.
                        SaveCachedEventsToDisk();
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Backoff delay in seconds: 5 with no failures, otherwise 2 to the power of the exponent
        /// times 5. For example, exponent 1 gives 10 and exponent 3 gives 40.
        /// </summary>
        private float RetryTime()
        {
            if (_retryExponent > 0)
            {
                return Mathf.Pow(2f, _retryExponent) * MIN_SEND_CACHED_WAIT_TIME * 5f;
            }

            return MIN_SEND_CACHED_WAIT_TIME * 5f;
        }

        /// <summary>
        /// Runs only when showInternalLogs is set, logging the three send conditions every 2
        /// seconds.
        /// </summary>
        private IEnumerator StatusCheckLoop()
        {
            WaitForSeconds wait = new WaitForSeconds(MIN_SEND_CACHED_WAIT_TIME * 2f);

            while (true)
            {
                LogInternal("Connected: " + ConnectionTester.isConnected + "\nHas cached events: " +
                    (_cachedEvents != null && _cachedEvents.Count > 0) + "\nRequest Available: " +
                    _sendEventsRequest.isDone);

                yield return wait;
            }
        }

        /// <summary>
        /// Reads the batch file, if present, and passes a copy of it to onComplete; null is passed
        /// when there is no file.
        /// </summary>
        private IEnumerator LoadExistingEventBatch(Action<Hashtable> onComplete)
        {
            Hashtable batchData = null;

            string batchPath = Mentor.Instance.config.cachedEventBatchFilePath;
            if (File.Exists(batchPath))
            {
                // The first wait lets any running batch read or write finish. LoadEventBatch then
                // sets the lock again, and the second wait lasts until its worker has filled
                // _newlyLoadedEventBatch.
                yield return new WaitUntil(IsEventBatchFileLockAvailable);

                LoadEventBatch();

                yield return new WaitUntil(IsEventBatchFileLockAvailable);

                try
                {
                    LogInternal("Events batch loaded from disc: " + JsonMapper.ToJson(_newlyLoadedEventBatch));
                    // A copy is handed on so the shared table can be cleared below without
                    // affecting the caller.
                    batchData = (Hashtable)_newlyLoadedEventBatch.Clone();
                }
                catch (Exception e)
                {
                    // On failure the file is emptied, so the next pass builds a new batch instead
                    // of reading it again.
                    Debug.LogError("Error loading events batch from disc: " + e);
                    ClearEventBatchFile();
                }

                _newlyLoadedEventBatch.Clear();
            }

            if (onComplete != null)
                onComplete(batchData);
        }

        /// <summary>
        /// Cuts a batch from the front of events, trims the remainder to maxSavedCachedEvents,
        /// saves the batch to disk and then passes it to onComplete.
        /// </summary>
        private IEnumerator CreateNewEventBatch(List<Hashtable> events, Action<Hashtable> onComplete)
        {
            Hashtable batchData = null;

            // At most MAX_BATCH_SIZE (100) of the oldest events go into one batch.
            int eventCount = Mathf.Min(events.Count, MentorRequest.MAX_BATCH_SIZE);

            List<Hashtable> eventsToSend = events.GetRange(0, eventCount);

            LogInternal("Sending Loop - Event group created: " + JsonMapper.ToJson(eventsToSend));

            foreach (Hashtable eventData in eventsToSend)
            {
                // Each event goes through the Mentor delegate before it is signed and flattened,
                // so changes made there become part of the sent data.
                BeforeSendEventData(eventData);
            }

            events.RemoveRange(0, eventCount);

            int maxEvents = Mentor.Instance.config.maxSavedCachedEvents;
            // Example: with 250 cached events and 100 taken, 150 remain; with maxSavedCachedEvents
            // at 120, the 30 oldest are dropped.
            if (events.Count > maxEvents) // remove the oldest events, we don't want to store them forever
            {
                events.RemoveRange(0, events.Count - maxEvents);
            }

            batchData = CreateBatchDataFromEvents(eventsToSend);

            yield return new WaitUntil(IsEventBatchFileLockAvailable);

            // The batch is on disk before the request starts, so if the send fails or the app
            // stops, the next pass resends it from the file.
            SaveEventBatch(batchData);

            yield return new WaitUntil(IsEventBatchFileLockAvailable);

            if (onComplete != null)
                onComplete(batchData);
        }

        private IEnumerator SendEventBatch(Hashtable batchData)
        {
            // Replacing the field lets StatusCheckLoop and the next pass of SendCachedEventsLoop
            // see this request's isDone.
            _sendEventsRequest = new MentorRequest(_mentorUrl + "logBatchEvent/", batchData);
            _sendEventsRequest.onResponseCallback = OnRequestResponse;

            LogInternal("Sending Loop - Sending to endpoint: " + (_mentorUrl + "logBatchEvent/"));

            yield return new Task(_sendEventsRequest.Send(), true);
        }

        /// <summary>
        /// Adds app id, platform, client version and the split timestamp, taken when the event is
        /// logged, to the event's own data; the batch wrapper gets the same fields again at send
        /// time.
        /// </summary>
        private Hashtable GetEventData(MentorEvent mentorEvent)
        {
            Hashtable eventData = mentorEvent.GetEventData();
            eventData["appId"] = Mentor.Instance.config.appId;
            eventData["platform"] = Mentor.Instance.config.platform;
            eventData["appVersion"] = Mentor.Instance.config.clientVersion;
            string timestamp = TimeUtils.GetUnixTimeStampInMilliseconds().ToString();
            string milliseconds = timestamp.Substring(timestamp.Length - 3, 3);
            timestamp = timestamp.Substring(0, timestamp.Length - 3);
            eventData["timestamp"] = timestamp;
            eventData["milliseconds"] = milliseconds;
            return eventData;
        }
        #endregion Sending Events
    }
}
