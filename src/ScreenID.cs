/// <summary>
/// The screens ScreenManager switches between. None leaves every screen closed.
/// </summary>
public enum ScreenID
{
    None,
    MainMenu,
    Map,
    BusinessUpgrade,
    Character,
    Store,
    Swag
}
