/*
 * Logger subclass whose batch handling forwards each event, in list order from index 0, to its own
 * LogEvent override, so single and batch logging end in the same per-event method.
 */
using SoltaVex.ThirdParty.LitJson;
using System.Collections.Generic;
using System.Collections;
using SoltaVex.Core;

namespace SoltaVex.Services.Mentor
{
    public class DebugLogger : Logger
    {
        public DebugLogger()
        {
        }

        public override void LogEvent(MentorEvent mentorEvent)
        {
        }

        public override void LogBatchEvents(List<MentorEvent> mentorEvents)
        {
            // An empty list makes no calls; a null list throws on Count before any event is
            // handled.
            for (int i = 0; i < mentorEvents.Count; i++)
            {
                LogEvent(mentorEvents[i]);
            }
        }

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
    }
}
