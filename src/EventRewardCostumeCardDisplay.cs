/*
 * Costume card display that ignores the requested content mode. Its backing follows the costume
 * override's rarity, and its rarity text follows the character's rarity, both in permanent mode.
 */
using UnityEngine;

public class EventRewardCostumeCardDisplay : NonInteractableCostumeCardDisplay
{
    protected override Sprite GetBackingImage(UserData.Content contentMode)
    {
        return DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Costume, _costumeOverride.rarity, UserData.Content.Permanent);
    }

    protected override string GetRarityText(UserData.Content contentMode)
    {
        return GetRarityText(UserData.Content.Permanent, _characterData.characterRarity);
    }
}
