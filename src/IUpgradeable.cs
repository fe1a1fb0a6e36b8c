using System;
using UnityEngine;

/// <summary>
/// A business, character or costume the player owns and levels up with cards and currency.
/// </summary>
public interface IUpgradeable
{
    event Action<IUpgradeable> onUpgraded;

    IProgressData GetDataAsset();

    UpgradeableType GetUpgradeableType();

    ItemRarity GetRarity();

    int GetUpgradeLevel();

    string GetDisplayName();

    UpgradeCosts GetUpgradeCosts();

    Sprite GetCardSprite();

    void Upgrade(bool silently);

    void SpeedUp();
}
