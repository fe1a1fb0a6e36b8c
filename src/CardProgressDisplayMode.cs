/// <summary>
/// How a card shows its progress: nothing, a bar of owned against required cards, or a stack count.
/// </summary>
public enum CardProgressDisplayMode
{
    NONE,
    PROGRESS_BAR,
    STACK
}
