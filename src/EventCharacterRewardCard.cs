/*
 * Shows a character crate item by passing its character data to the character display, in
 * permanent mode with no progress display; any other item class leaves the card as it was.
 */
using TMPro;
using UnityEngine;

public class EventCharacterRewardCard : EventRewardCard
{
    [HeaderAttribute("Event Character Reward Card Settings")]
    [SerializeField] private EventRewardCharacterCardDisplay _characterCard;

    protected override void OnInitialize(CrateItemDataBase crateItem, bool locked)
    {
        CharacterCrateItemData characterCrateItem = crateItem as CharacterCrateItemData;
        if (characterCrateItem != null)
        {
            _characterCard.Setup(characterCrateItem.characterData, CardProgressDisplayMode.NONE, UserData.Content.Permanent);
        }
    }
}
