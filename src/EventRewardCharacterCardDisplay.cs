/*
 * Character card display whose backing is always the permanent-mode sprite for the character's
 * rarity, whatever content mode is passed in.
 */
using UnityEngine;

public class EventRewardCharacterCardDisplay : NonInteractableCharacterCardDisplay
{
    protected override Sprite GetBackingImage(UserData.Content contentMode)
    {
        return DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character, _characterData.characterRarity, UserData.Content.Permanent);
    }
}
