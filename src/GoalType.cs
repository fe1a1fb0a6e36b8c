/// <summary>
/// The three goal chains of a season (the easy, medium and hard goal lists of SeasonData). None
/// means no goal is tracked.
/// </summary>
public enum GoalType
{
    None,
    Easy,
    Medium,
    Hard
}
