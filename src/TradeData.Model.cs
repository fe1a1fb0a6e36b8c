using UnityEngine;

/// <summary>
/// IProgressData for a trade: it shows as the character offering it, is unlocked with that
/// character, and can hand out its card while the given asset (if any) can take one.
/// </summary>
public partial class TradeData
{
    public string GetLegacyCardType()
    {
        return name;
    }

    public string GetDisplayName()
    {
        return tradeCharacter.GetDisplayName();
    }

    public Sprite GetDisplayIcon()
    {
        return tradeCharacter.GetDisplayIcon();
    }

    public UpgradeableType GetAssociatedUpgradeableType()
    {
        return UpgradeableType.Character;
    }

    public bool CanAwardCard()
    {
        return !GivesAsset() || givesAsset.CanAwardCard();
    }

    public bool CanUnlock()
    {
        return tradeCharacter.CanUnlock();
    }

    public bool IsUnlocked()
    {
        return tradeCharacter.IsUnlocked();
    }
}
