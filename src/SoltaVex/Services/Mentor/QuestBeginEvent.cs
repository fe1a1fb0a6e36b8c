/*
 * Quest event whose event name is fixed to "questBegin"; all other arguments pass straight to
 * QuestEvent.
 */
namespace SoltaVex.Services.Mentor
{
    public class QuestBeginEvent : QuestEvent
    {
        public QuestBeginEvent(string questName, string chainName, int chainStepNumber, int chainTotalSteps)
            : base("questBegin", questName, chainName, chainStepNumber, chainTotalSteps) { }
    }
}
