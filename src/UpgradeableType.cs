/// <summary>
/// The kinds of things a player owns and upgrades with cards.
/// </summary>
public enum UpgradeableType
{
    Business,
    Character,
    Costume
}
