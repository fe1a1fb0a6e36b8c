/// <summary>
/// Older name of the content-mode action event: the same payload as TPBContentModeEvent.
/// </summary>
public class ELRIRAContentModeEvent : TPBContentModeEvent
{
    public ELRIRAContentModeEvent(string actionName)
        : base(actionName)
    {
    }
}
