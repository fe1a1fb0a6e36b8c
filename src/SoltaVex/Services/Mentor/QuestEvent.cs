/*
 * Base for quest events. It stores the quest name, the chain name and the chain step position,
 * then writes them into the event Hashtable under fixed keys. Subclasses supply the event name
 * through the protected constructor.
 */
using System.Collections;

namespace SoltaVex.Services.Mentor
{
    public class QuestEvent : MentorEvent
    {
        public const int QUEST_NAME_SIZE  = 64;
        public const int CHAIN_NAME_SIZE  = 64;

        protected string _questName;
        protected string _chainName;
        protected int _chainStepNumber;
        protected int _chainTotalSteps;

        protected QuestEvent(string eventName, string questName, string chainName, int chainStepNumber, int chainTotalSteps)
            : base(eventName)
        {
            // Both names go through FormatString with a size of 64; step numbers are stored as
            // given.
            _questName = FormatString(questName, QUEST_NAME_SIZE);
            _chainName = FormatString(chainName, CHAIN_NAME_SIZE);
            _chainStepNumber = chainStepNumber;
            _chainTotalSteps = chainTotalSteps;
        }

        override public void AddEventData(Hashtable data)
        {
            // Base data goes in first, so the keys below overwrite any same-named base entries.
            base.AddEventData(data);
            data["name"] = _questName;
            data["chainName"] = _chainName;
            data["chainStepNumber"] = _chainStepNumber;
            data["chainTotalSteps"] = _chainTotalSteps;
        }
    }
}
