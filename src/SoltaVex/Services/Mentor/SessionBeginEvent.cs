/*
 * Mentor event "sessionBegin" that also sets Mentor's session start time while adding its data.
 */
using System.Collections;
using SoltaVex.Core;

namespace SoltaVex.Services.Mentor
{
    public class SessionBeginEvent : MentorEvent
    {
        public SessionBeginEvent() : base("sessionBegin") { }

        override public void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            // This runs on every AddEventData call, so filling the data again resets the start
            // time to the current Unix seconds.
            Mentor.Instance.sessionStartTime = TimeUtils.GetUnixTimeStampInSeconds();
        }
    }
}
