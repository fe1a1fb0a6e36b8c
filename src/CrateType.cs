/// <summary>
/// Where a crate comes from: the free timer trunk, the cash crate, a business breakpoint, the store
/// tiers or the goal tiers. Stored by value in assets, so never reorder members.
/// </summary>
public enum CrateType
{
    None,
    Timer,
    Cash,
    Breakpoint,
    StoreBronze,
    StoreSilver,
    StoreGold,
    StoreLegendary,
    GoalBronze,
    GoalSilver,
    GoalGold,
    GoalLegendary,
}
