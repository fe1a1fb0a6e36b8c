/// <summary>
/// The screen buttons of the bottom HUD.
/// </summary>
public enum BottomHudButtons
{
    BusinessUpgradeScreenButton,
    CharacterUpgradeScreenButton,
    StoreScreenButton
}
