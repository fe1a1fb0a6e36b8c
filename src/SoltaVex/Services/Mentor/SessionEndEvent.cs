/*
 * Session-end event carrying the session length and optional crash details; a null stack trace,
 * exception or reason is stored as an empty string.
 */
using SoltaVex.Core;
using System.Collections;

namespace SoltaVex.Services.Mentor
{
    public class SessionEndEvent : MentorEvent
    {
        protected string _stackTrace;
        protected string _exception;
        protected string _reason;

        public SessionEndEvent(string stackTrace, string exception, string reason)
         : base("sessionEnd")
        {
            _stackTrace = stackTrace == null ? string.Empty : stackTrace;
            _exception = exception == null ? string.Empty : exception;
            _reason = reason == null ? string.Empty : reason;
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);

            long now = TimeUtils.GetUnixTimeStampInSeconds();
            // Duration is the current Unix time in seconds minus Mentor.Instance.sessionStartTime,
            // computed when the data is built rather than when the event is created.
            data["duration"] = now - Mentor.Instance.sessionStartTime;
            data["callStack"] = _stackTrace;
            data["exception"] = _exception;
            data["reason"] = _reason;
        }
    }
}
