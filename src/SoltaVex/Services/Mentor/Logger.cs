/*
 * Abstract base for the Mentor loggers: subclasses implement single and batch logging, while the
 * shared helpers read the defer flag from the Mentor singleton and hand event data to it, cast as
 * ILoggerDelegate, just before sending.
 */
using SoltaVex.Core;
using System.Collections;
using System.Collections.Generic;

namespace SoltaVex.Services.Mentor
{
    public abstract class Logger
    {
        public bool deferSendingEvents { get { return Mentor.Instance.deferSendingEvents; } }
        protected static void LogInternal(string log)
        {
            if (Mentor.Instance.config.showInternalLogs)
            {
            }
        }
        protected void BeforeSendEventData(Hashtable eventData)
        {
            (Mentor.Instance as ILoggerDelegate).BeforeSendEventData(eventData);
        }

        protected Logger()
        {
        }

        public abstract void LogEvent(MentorEvent mentorEvent);

        public abstract void LogBatchEvents(List<MentorEvent> mentorEvents);
    }
}
