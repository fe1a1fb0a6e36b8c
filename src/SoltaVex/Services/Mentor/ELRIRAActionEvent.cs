namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Older name of the "action" analytics event: the same payload as TPBActionEvent.
    /// </summary>
    public class ELRIRAActionEvent : TPBActionEvent
    {
        public ELRIRAActionEvent(string actionName, string source)
            : base(actionName, source)
        {
        }
    }
}
