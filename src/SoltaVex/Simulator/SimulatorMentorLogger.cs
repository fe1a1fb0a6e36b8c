using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Mentor;
using SoltaVex.ThirdParty.LitJson;

namespace SoltaVex.Simulator
{
    /// <summary>
    /// The simulator's analytics logger: nothing is sent anywhere, each event is written to the
    /// log as JSON so a run's analytics can be read back from it.
    /// </summary>
    public class SimulatorMentorLogger : Logger
    {
        public SimulatorMentorLogger()
        {
        }

        public override void LogEvent(MentorEvent mentorEvent)
        {
            if (mentorEvent == null)
                return;
            Hashtable eventData = mentorEvent.GetEventData();
            UnityEngine.Debug.Log("[Mentor] " + JsonMapper.ToJson(eventData));
        }

        public override void LogBatchEvents(List<MentorEvent> mentorEvents)
        {
            for (int i = 0; i < mentorEvents.Count; i++)
            {
                LogEvent(mentorEvents[i]);
            }
        }
    }
}
