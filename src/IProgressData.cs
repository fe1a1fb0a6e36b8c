using UnityEngine;

/// <summary>
/// A data asset that cards are earned for (a business, character, costume, shard...).
/// </summary>
public interface IProgressData
{
    string GetLegacyCardType();

    string GetDisplayName();

    Sprite GetDisplayIcon();

    UpgradeableType GetAssociatedUpgradeableType();

    bool CanAwardCard();

    bool CanUnlock();

    bool IsUnlocked();
}
