/*
 * Shows one costume. Buttons are hooked once, in Awake or in the first Setup, whichever comes
 * first. Setup resolves the owning character and the player's Costume, fills in the name and art,
 * and runs the base setup with the costume itself. The new and affordable badges pass through the
 * _showNewBadge and _showAffordableBadge flags, so a caller can keep them off, while locking
 * clears every badge directly through the base. Card presses raise onCostumePressed, and the
 * details button opens the info dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of a costume: its art, name, level and card progress, with the equipped, new and
/// affordable badges and a details button. A locked card hides the costume.
/// </summary>
public class CostumeCardDisplay : UpgradableCardDisplay, ICardDisplay
{
    #region Inspector Data
    [Header("Costume Card Display Settings")]
    [SerializeField]
    protected Transform _characterContainer;

    [SerializeField]
    private Button _cardButton;

    [SerializeField]
    private Button _detailsButton;

    [SerializeField]
    private GameObject _equippedBadge;

    [SerializeField]
    private GameObject _lockedContainer;

    [SerializeField]
    private GameObject _unlockedContainer;
    #endregion

    [NonSerialized]
    protected CostumeData _costumeOverride;

    [NonSerialized]
    protected CharacterData _characterData;

    /// <summary>
    /// The player's Costume for the data; it is null when none exists and is cleared on Cleanup.
    /// </summary>
    protected Costume _costume;

    /// <summary>
    /// Both flags start true; the setters below turn them off and also hide a badge that is already
    /// shown.
    /// </summary>
    private bool _showNewBadge = true;
    private bool _showAffordableBadge = true;
    /// <summary>
    /// Keeps listeners from being added twice when both Awake and Setup call HookButtons.
    /// </summary>
    private bool _buttonsHooked;

    /// <summary>
    /// Raised with this card and its costume when the card is pressed.
    /// </summary>
    public event Action<CostumeCardDisplay, CostumeData> onCostumePressed;

    public Button cardButton { get { return _cardButton; } }
    public Button detailsButton { get { return _detailsButton; } }
    /// <summary>
    /// Returns the costume this card was set up with.
    /// </summary>
    public CostumeData costumeData { get { return _costumeOverride; } }

    public bool isDefaultCostume
    {
        // Returns false when the card has not been set up.
        get { return _costumeOverride != null && _costumeOverride.IsDefault(); }
    }

    public bool showEquippedBadge
    {
        set
        {
            if (_equippedBadge != null)
            {
                _equippedBadge.SetActive(value);
            }
        }
    }

    public bool showDetailsButton
    {
        set
        {
            if (_detailsButton != null)
            {
                _detailsButton.gameObject.SetActive(value);
            }
        }
    }

    public bool showNewBadge
    {
        set
        {
            _showNewBadge = value;
            if (!value)
            {
                // Hides a badge that is already shown; setting the flag back to true shows nothing
                // until the next update call.
                base.SetNewNotificationState(false);
            }
        }
    }

    public bool showAffordableBadge
    {
        set
        {
            _showAffordableBadge = value;
            if (!value)
            {
                base.SetAffordableNotificationState(false);
            }
        }
    }

    private void Awake()
    {
        HookButtons();
    }

    private void HookButtons()
    {
        if (_buttonsHooked)
        {
            return;
        }

        if (_cardButton != null)
        {
            _cardButton.onClick.AddListener(HandleCardPressed);
        }
        if (_detailsButton != null)
        {
            _detailsButton.onClick.AddListener(HandleDetailsPressed);
        }
        _buttonsHooked = true;
    }

    public override void Setup(IProgressData progressData)
    {
        Setup(progressData, _progressDisplayMode);
    }

    public override void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        // Covers a card set up while its object is still inactive, before Unity has run Awake.
        HookButtons();

        _costumeOverride = progressData as CostumeData;
        _characterData = UserData.current.GetCharacterDataFromCostumeData(_costumeOverride);
        _costume = UserData.current.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, _costumeOverride);

        if (_nameText != null)
        {
            _nameText.text = _costumeOverride.GetDisplayName().ToUpper();
        }

        if (_characterContainer != null && _costumeOverride.display != null)
        {
            CostumeDisplay.AddAndScalePrefabToTransform(_costumeOverride.display.cardPrefab, _characterContainer);
        }

        // The base receives the costume, so level and card progress are the costume's own.
        base.Setup(_costumeOverride, progressDisplayMode);
        SetCardTimer();
    }

    protected override Sprite GetBackingImage(UserData.Content contentMode)
    {
        return DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Costume, _costumeOverride.rarity, contentMode);
    }

    protected override string GetRarityText(UserData.Content contentMode)
    {
        return GetRarityText(contentMode, _costumeOverride.rarity);
    }

    protected override IUpgradeable GetUpgradeable()
    {
        return _costume;
    }

    protected override int GetNumberOfOwnedCards()
    {
        // Falls back to the base count when no Costume exists for the data.
        return _costume != null ? _costume.GetNumberOfOwnedCards() : base.GetNumberOfOwnedCards();
    }

    /// <summary>
    /// Shows the card as locked: the costume is hidden and the card cannot be pressed.
    /// </summary>
    public void LockCard()
    {
        SetLocked(true);
    }

    public void UnlockCard()
    {
        SetLocked(false);
    }

    private void SetLocked(bool locked)
    {
        if (_lockedContainer != null)
        {
            _lockedContainer.SetActive(locked);
        }
        if (_unlockedContainer != null)
        {
            _unlockedContainer.SetActive(!locked);
        }
        if (_cardButton != null)
        {
            _cardButton.interactable = !locked;
        }
        // Locking clears every badge, but unlocking restores none, so callers update the badges
        // again after UnlockCard.
        if (locked)
        {
            showEquippedBadge = false;
            base.SetNewNotificationState(false);
            base.SetAffordableNotificationState(false);
        }
    }

    public void UpdateAffordableNotificationState()
    {
        SetAffordableNotificationState(_costume != null && UserData.current.CanAffordUpgrade(_costume));
    }

    public void UpdateNewNotificationState()
    {
        SetNewNotificationState(_costume != null && BadgeNotificationService.instance.IsNewCostume(_costume));
    }

    /// <summary>
    /// The badge shows only when both the state and the caller's flag allow it; for example, state
    /// true with showAffordableBadge false keeps it hidden.
    /// </summary>
    public override void SetAffordableNotificationState(bool state)
    {
        base.SetAffordableNotificationState(state && _showAffordableBadge);
    }

    public override void SetNewNotificationState(bool state)
    {
        base.SetNewNotificationState(state && _showNewBadge);
    }

    public override void HandleCardPressed()
    {
        if (onCostumePressed != null)
        {
            // The card passes itself as well, so a listener handling many cards knows which one
            // was pressed.
            onCostumePressed(this, _costumeOverride);
        }
    }

    /// <summary>
    /// Opens the costume's info dialog.
    /// </summary>
    public void HandleDetailsPressed()
    {
        // The costume is copied to a local first, so the dialog callback uses this costume even if
        // the card is set up again before the dialog loads.
        CostumeData costume = _costumeOverride;
        if (costume == null)
        {
            return;
        }

        // The dialog is set up in the callback, once it has been shown.
        ScreenManager.instance.ShowDialogAsync<CharacterInfoDialog>("CharacterInfoDialog", true, false, dialog => dialog.Setup(costume));
    }

    public override void Cleanup()
    {
        base.Cleanup();
        // Only the player's costume is cleared after the base cleanup; the costume data stays.
        _costume = null;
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
