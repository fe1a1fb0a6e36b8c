/*
 * Builds and tracks the cards in the character collection list. Setup adds one card per character,
 * picking a prefab and wiring press callbacks from the player's progress on that character, and
 * records each card. Clear cleans up and destroys every recorded card. The other methods walk the
 * recorded cards to pass on screen entry, find a character's card, or refresh notification badges,
 * and they branch on each card's concrete display type.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.AssetManagement;



#endregion



public class CharacterScreenList : MonoBehaviour {

    [SerializeField]
    private Transform _characterContainer;
    [SerializeField]
    private GameObject _characterCardPrefab;
    [SerializeField]
    private GameObject _lockedCharacterCardPrefab;
    [SerializeField]
    private GameObject _lockedCharacterUnlockedShardsCardPrefab;
    [SerializeField]
    private GameObject _unlockedThisSeasonCardPrefab;
    [SerializeField]
    private GameObject _lockedCharacterWithUnlockedCostumeCardPrefab;

    /// <summary>
    /// Every card created by Setup, in creation order; it is emptied only by Clear.
    /// </summary>
    private List<ICardDisplay> _cardDisplays = new List<ICardDisplay>();

    /// <summary>
    /// Adds to the list without clearing it, so calling Setup twice without Clear doubles the
    /// cards.
    /// </summary>
    public void Setup(Action<Character> onPressCallback, IEnumerable<CharacterData> characterDataList) {
		_characterContainer.gameObject.SetActive(true);

		// instantiate the character's first
		foreach (CharacterData characterData in characterDataList) {
            int currentSeason = UserData.current.seasonIndex;

            // A non-null result takes the owned-card branch below.
            Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData);
            ShardData shardData = characterData.shardData;

            int shardAmount = 0;
            if (shardData != null) {
                shardAmount = ShardUtilities.GetShardAmount(shardData.GetShardType());
            }

            List<CostumeData> nonDefaultUnlockedCostumes = characterData.GetAllUnlockedNonDefaultCostumeData();
            GameObject panelPrefabToUse = null;

            // The first match wins: owned, then holding any of its shards, then owning a
            // non-default costume, then its unlock season reached, otherwise locked. For example,
            // an unowned character with 2 shards gets the shards card even if its season has been
            // reached.
            if (character != null) {
                panelPrefabToUse = _characterCardPrefab;
            } else if (shardAmount > 0) {
                panelPrefabToUse = _lockedCharacterUnlockedShardsCardPrefab;
            } else if (nonDefaultUnlockedCostumes.Count > 0) {
                panelPrefabToUse = _lockedCharacterWithUnlockedCostumeCardPrefab;
            } else if (characterData.unlockSeason <= currentSeason) {
                panelPrefabToUse = _unlockedThisSeasonCardPrefab;
            } else { 
                panelPrefabToUse = _lockedCharacterCardPrefab;
            }

            // The chain above always picks a prefab, but a prefab field left empty in the
            // inspector skips the card.
            if (panelPrefabToUse != null) {
                GameObject go = GameObject.Instantiate(panelPrefabToUse) as GameObject;
                ICardDisplay cardDisplay = go.GetComponent<ICardDisplay>();

                // Set up the card
                if (character != null) {
                    // These casts assume each prefab carries the display type that matches its
                    // branch.
                    CharacterCardDisplay characterCardDisplay = cardDisplay as CharacterCardDisplay;

                    // An owned card shows the character's current costume with a progress bar and
                    // passes presses on to the callback.
                    characterCardDisplay.Setup(characterData.currentCostumeData, CardProgressDisplayMode.PROGRESS_BAR);
                    characterCardDisplay.UpdateCardCountWidget();
                    characterCardDisplay.SetCardPressedListener(onPressCallback);
                    characterCardDisplay.UpdateCostumeCount();

                    // Set notification
                    cardDisplay.SetNewNotificationState(BadgeNotificationService.instance.IsNewCharacter(character));
                } else {
                    // A locked card receives only the character data. Only the shards and costume
                    // cards get a press callback, so plain locked cards and season cards do not
                    // respond to presses.
                    cardDisplay.Setup(characterData);

                    if (shardAmount > 0) {
                        LockedCharacterUnlockedShardsCardDisplay lockedCharacterUnlockedShardsCardDisplay = cardDisplay as LockedCharacterUnlockedShardsCardDisplay;
                        lockedCharacterUnlockedShardsCardDisplay.SetCardPressedListener(onPressCallback);
                    } else if (nonDefaultUnlockedCostumes.Count > 0) {
                        UnlockedCostumeCardDisplay unlockedCostumeCardDisplay = cardDisplay as UnlockedCostumeCardDisplay;
                        unlockedCostumeCardDisplay.SetCardPressedListener(onPressCallback);
                    }
                }

                // Add to list
                _cardDisplays.Add(cardDisplay);

                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position.
                go.transform.SetParent(_characterContainer, false);

                AssetManager.Instance.LinkImageShaders(go);
            }
		}
	}

	public void Clear() {
        foreach (ICardDisplay cardDisplay in _cardDisplays) {
            cardDisplay.Cleanup();

            // The card is detached first because Destroy takes effect only at the end of the
            // frame; detaching removes it from the container's layout right away.
            cardDisplay.transform.SetParent(null);
            GameObject.Destroy(cardDisplay.gameObject);
        }

        _cardDisplays.Clear();
    }

    public void OnScreenEnter() {
        for (int i = 0; i < _cardDisplays.Count; i++) {
            _cardDisplays[i].OnScreenEnter();
        }

    }

	public ICardDisplay GetCardDisplayFromCharacter(CharacterData characterData) {
		ICardDisplay cardDisplay = null;

        // Only owned cards and costume cards can match. A null character, or no match, returns
        // null.
        if (characterData != null) {
            foreach (ICardDisplay display in _cardDisplays) {
                CharacterCardDisplay characterCardDisplay = display as CharacterCardDisplay;
                UnlockedCostumeCardDisplay unlockedCostumeCardDisplay = display as UnlockedCostumeCardDisplay;

                if (characterCardDisplay != null && characterCardDisplay.characterData == characterData) {
                    cardDisplay = display;
                    break;
                } else if (unlockedCostumeCardDisplay != null && unlockedCostumeCardDisplay.characterData == characterData) {
                    cardDisplay = display;
                    break;
                }
            }
        }

		return cardDisplay;
	}

    public void UpdateNotifications() {
        foreach (ICardDisplay cardDisplay in _cardDisplays) {
            CharacterCardDisplay characterCardDisplay = cardDisplay as CharacterCardDisplay;
            LockedCharacterUnlockedShardsCardDisplay lockedCharacterUnlockedShardsCardDisplay = cardDisplay as LockedCharacterUnlockedShardsCardDisplay;
            UnlockedCostumeCardDisplay unlockedCostumeCardDisplay = cardDisplay as UnlockedCostumeCardDisplay;

            // Owned and shards cards refresh both the affordable and the new badge. Costume cards
            // refresh only the new badge, and plain locked cards are skipped.
            if (characterCardDisplay != null) {
                characterCardDisplay.UpdateAffordableNotificationState();
                characterCardDisplay.UpdateNewNotificationState();
            } else if (lockedCharacterUnlockedShardsCardDisplay != null) {
                lockedCharacterUnlockedShardsCardDisplay.UpdateAffordableNotificationState();
                lockedCharacterUnlockedShardsCardDisplay.UpdateNewNotificationState();
            } else if (unlockedCostumeCardDisplay != null) {
                unlockedCostumeCardDisplay.UpdateNewNotificationState();
            }
        }
    }
}
