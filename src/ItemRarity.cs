/// <summary>
/// Card rarity, in rising order: crate items compare rarities with &gt;=.
/// </summary>
public enum ItemRarity
{
    None,
    Common,
    Rare,
    Epic,
    Legendary
}
