/*
 * Shows a character card. Setup first drops any earlier subscriptions, then resolves the character
 * from either a costume or the character data and draws the costume art. It runs the base setup
 * with the character data, updates the costume count and subscribes, so level-ups and card changes
 * refresh the card. The _eventHandlersSet flag keeps SetEventHandlers and RemoveEventHandlers
 * paired, so a card that is set up again, or cleaned up twice, never holds two subscriptions.
 * Presses go to a single listener set from outside.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of a character: its name, costume art, level and card progress, the count of its unlocked
/// costumes, and the new and affordable badges. Set up from the character's data or from one of
/// its costumes, which is then shown instead of the equipped one.
/// </summary>
public class CharacterCardDisplay : UpgradableCardDisplay, ICardDisplay
{
    #region Inspector Data
    [Header("Character Card Display Settings")]
    [SerializeField]
    protected Transform _characterContainer;

    [SerializeField]
    protected GameObject _costumeCountContainer;

    [SerializeField]
    protected TextMeshProUGUI _costumeCountText;
    #endregion

    [NonSerialized]
    protected CharacterData _characterData;

    [NonSerialized]
    protected CostumeData _costumeOverride;

    /// <summary>
    /// The player's Character for _characterData; it can be null, which the count, badge and press
    /// methods check for.
    /// </summary>
    protected Character _character;

    /// <summary>
    /// Only one listener is kept; setting another replaces the first.
    /// </summary>
    private Action<Character> _onCardPressed;
    private bool _eventHandlersSet;

    public CharacterData characterData { get { return _characterData; } }

    /// <summary>
    /// The costume the card was set up with, or null when it shows the equipped one.
    /// </summary>
    public CostumeData costumeOverride { get { return _costumeOverride; } }

    public override void Setup(IProgressData progressData)
    {
        Setup(progressData, _progressDisplayMode);
    }

    public override void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        // This runs before the new character is assigned, so the handler comes off the character
        // the card showed before, not the new one.
        RemoveEventHandlers();

        _costumeOverride = progressData as CostumeData;
        // With a costume, the owning character comes from the user's data; an input that is
        // neither a costume nor a CharacterData leaves _characterData null.
        _characterData = _costumeOverride != null ? UserData.current.GetCharacterDataFromCostumeData(_costumeOverride) : progressData as CharacterData;
        _character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _characterData);

        if (_nameText != null)
        {
            _nameText.text = _characterData.GetDisplayName().ToUpper();
        }

        if (_characterContainer != null)
        {
            // The override costume wins over the equipped one, so a card set up from a costume
            // shows that costume even when it is not equipped.
            CostumeData costume = _costumeOverride != null ? _costumeOverride : _characterData.currentCostumeData;
            if (costume != null && costume.display != null)
            {
                CostumeDisplay.AddAndScalePrefabToTransform(costume.display.cardPrefab, _characterContainer);
            }
        }

        // Level and card progress are always the character's, even when the card was set up from a
        // costume.
        base.Setup(_characterData, progressDisplayMode);

        UpdateCostumeCount();
        SetEventHandlers();
        SetCardTimer();
    }

    protected override Sprite GetBackingImage(UserData.Content contentMode)
    {
        return DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character, _characterData.characterRarity, contentMode);
    }

    protected override string GetRarityText(UserData.Content contentMode)
    {
        return GetRarityText(contentMode, _characterData.characterRarity);
    }

    protected override IUpgradeable GetUpgradeable()
    {
        return _character;
    }

    protected override int GetNumberOfOwnedCards()
    {
        // Falls back to the base count when no Character exists for the data.
        return _character != null ? _character.GetNumberOfOwnedCards() : base.GetNumberOfOwnedCards();
    }

    /// <summary>
    /// Refreshes the card whenever the character levels up or the player's cards change.
    /// </summary>
    protected virtual void SetEventHandlers()
    {
        // Calling this again before RemoveEventHandlers would otherwise subscribe twice and
        // refresh twice per event.
        if (_eventHandlersSet)
        {
            return;
        }

        if (_character != null)
        {
            _character.onUpgraded += HandleCharacterUpgraded;
        }
        UserData.current.cards.onCardsChanged += HandleCardsChanged;
        _eventHandlersSet = true;
    }

    private void RemoveEventHandlers()
    {
        if (!_eventHandlersSet)
        {
            return;
        }

        if (_character != null)
        {
            _character.onUpgraded -= HandleCharacterUpgraded;
        }
        // UserData.current can already be gone during teardown; the character's handler is still
        // removed.
        if (UserData.current != null)
        {
            UserData.current.cards.onCardsChanged -= HandleCardsChanged;
        }
        _eventHandlersSet = false;
    }

    private void HandleCharacterUpgraded(IUpgradeable upgradeable)
    {
        Refresh();
    }

    private void HandleCardsChanged()
    {
        Refresh();
    }

    /// <summary>
    /// Shows how many non-default costumes of the character are unlocked; hidden when none.
    /// </summary>
    public void UpdateCostumeCount()
    {
        if (_characterData == null)
        {
            return;
        }

        // Example: three unlocked non-default costumes show "3" and the container; none shows "0"
        // with the container hidden.
        List<CostumeData> unlockedCostumes = _characterData.GetAllUnlockedNonDefaultCostumeData();
        if (_costumeCountText != null)
        {
            _costumeCountText.text = unlockedCostumes.Count.ToString();
        }
        if (_costumeCountContainer != null)
        {
            _costumeCountContainer.SetActive(unlockedCostumes.Count > 0);
        }
    }

    public void UpdateAffordableNotificationState()
    {
        // The badge shows only when a Character exists and the user can pay for its next upgrade.
        SetAffordableNotificationState(_character != null && UserData.current.CanAffordUpgrade(_character));
    }

    public void UpdateNewNotificationState()
    {
        SetNewNotificationState(_character != null && BadgeNotificationService.instance.IsNewCharacter(_character));
    }

    public void SetCardPressedListener(Action<Character> onCardPressed)
    {
        _onCardPressed = onCardPressed;
    }

    /// <summary>
    /// The open-menu sound plays and the listener gets the character.
    /// </summary>
    public override void HandleCardPressed()
    {
        // The sound plays even when no listener is set.
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);

        if (_onCardPressed != null)
        {
            _onCardPressed(_character);
        }
    }

    public override void Cleanup()
    {
        RemoveEventHandlers();
        base.Cleanup();
    }

    public override void Refresh()
    {
        // The base refresh runs first, then the costume count, which the base does not update.
        base.Refresh();
        UpdateCostumeCount();
    }

    protected virtual void OnDestroy()
    {
        // Destroying the card drops its subscriptions, so later level-ups or card changes do not
        // reach the destroyed card.
        RemoveEventHandlers();
    }

    #region ICardDisplay
    GameObject ICardDisplay.gameObject
    {
        get { return this.gameObject; }
    }

    Transform ICardDisplay.transform
    {
        get { return this.transform; }
    }
    #endregion
}
