/*
 * Quest event whose name depends on the success flag: true gives "questEnd", false gives
 * "questFail".
 */
namespace SoltaVex.Services.Mentor
{
    public class QuestEndEvent : QuestEvent
    {
        public QuestEndEvent(string questName, string chainName, int chainStepNumber, int chainTotalSteps, bool success) :
            base(success ? "questEnd" : "questFail", questName, chainName, chainStepNumber, chainTotalSteps) { }
    }
}
