/// <summary>
/// Screens whose close button a plot point can dim, highlight or point at.
/// </summary>
public enum ActionableCloseButtonScreens
{
    BusinessUpgradeScreen,
    StoreScreen,
    CharacterScreen
}
