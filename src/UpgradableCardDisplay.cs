using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of an item that levels up with cards (character, business, costume, shard): its backing
/// by rarity, its level, and its progress shown as owned against required cards, as a stack count,
/// or not at all. Cards still to be revealed (the owned-card offset) are held back from the count,
/// which counts up to the owned amount when the card timer runs.
/// </summary>
public class UpgradableCardDisplay : CardDisplayBase
{
    private const float COUNTUP_INTERVAL = 0.1f;

    #region Inspector Data
    [Header("Upgradable Card Display Settings")]
    [SerializeField]
    protected Image _cardBackingImage;

    [SerializeField]
    protected TextMeshProUGUI _nameText;

    [SerializeField]
    protected TextMeshProUGUI _rarityText;

    [SerializeField]
    protected TextMeshProUGUI _levelText;

    [SerializeField]
    protected GameObject _progressContainer;

    [SerializeField]
    protected Slider _progressBar;

    [SerializeField]
    protected TextMeshProUGUI _cardCountText;

    [SerializeField]
    protected GameObject _stackContainer;

    [SerializeField]
    protected TextMeshProUGUI _stackCountText;

    [SerializeField]
    protected GameObject _infoIcon;

    [SerializeField]
    protected Image _newBadge;

    [SerializeField]
    protected Image _affordableBadge;
    #endregion

    [System.NonSerialized]
    protected IProgressData _progressData;

    protected CardProgressDisplayMode _progressDisplayMode = CardProgressDisplayMode.PROGRESS_BAR;

    protected int _ownedCardOffset;
    protected Coroutine _cardCountupTimer;

    private int _startingCardCount = -1;
    private int _displayedCardCount = -1;

    /// <summary>
    /// Cards owned but not yet revealed; they are left out of the count.
    /// </summary>
    public int ownedCardOffset
    {
        get { return _ownedCardOffset; }
        set { _ownedCardOffset = value; }
    }

    /// <summary>
    /// The count the card timer starts from; negative shows the owned amount at once.
    /// </summary>
    public int startingCardCount
    {
        get { return _startingCardCount; }
        set { _startingCardCount = value; }
    }

    /// <summary>
    /// The count shown in STACK mode.
    /// </summary>
    public int stackCount { get; set; }

    #region Setup
    public virtual void Setup(IProgressData progressData)
    {
        Setup(progressData, _progressDisplayMode);
    }

    /// <summary>
    /// Shows the card for the given content's backing (None follows the current content).
    /// </summary>
    public void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode, UserData.Content contentMode)
    {
        _contentMode = contentMode;
        Setup(progressData, progressDisplayMode);
    }

    public virtual void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        _progressData = progressData;
        _progressDisplayMode = progressDisplayMode;

        UserData.Content contentMode = _contentMode != UserData.Content.None ? _contentMode : UserData.current.contentMode;

        if (_cardBackingImage != null)
        {
            Sprite backing = GetBackingImage(contentMode);
            if (backing != null)
            {
                _cardBackingImage.sprite = backing;
            }
        }

        if (_rarityText != null)
        {
            _rarityText.text = GetRarityText(contentMode);
        }

        _displayedCardCount = -1;
        UpdateCardCountWidget();
    }
    #endregion

    #region Overridables
    protected virtual Sprite GetBackingImage(UserData.Content contentMode)
    {
        return null;
    }

    protected virtual string GetRarityText(UserData.Content contentMode)
    {
        return string.Empty;
    }

    protected string GetRarityText(UserData.Content contentMode, ItemRarity rarity)
    {
        return UILocalizationSettings.main.GetRarityString(rarity);
    }

    /// <summary>
    /// The upgradeable the card stands for, when the player has it.
    /// </summary>
    protected virtual IUpgradeable GetUpgradeable()
    {
        return _progressData != null ? UserData.current.GetUpgradeableFromData(_progressData) : null;
    }

    protected virtual int GetCardLevel()
    {
        IUpgradeable upgradeable = GetUpgradeable();
        return upgradeable != null ? upgradeable.GetUpgradeLevel() : 0;
    }

    protected virtual int GetNumberOfOwnedCards()
    {
        return _progressData != null ? UserData.current.cards.GetCardAmount(_progressData.GetLegacyCardType()) : 0;
    }

    /// <summary>
    /// The cards the next upgrade needs; 0 when fully upgraded or not owned.
    /// </summary>
    protected virtual int GetTotalRequiredCards()
    {
        IUpgradeable upgradeable = GetUpgradeable();
        UpgradeCosts costs = upgradeable != null ? upgradeable.GetUpgradeCosts() : null;
        return costs != null ? costs.cards : 0;
    }

    /// <summary>
    /// True when the progress is complete for good (the item is fully upgraded).
    /// </summary>
    protected virtual bool ShouldShowProgressBarCompleteLocalization()
    {
        IUpgradeable upgradeable = GetUpgradeable();
        return upgradeable != null && upgradeable.GetUpgradeCosts() == null;
    }

    public virtual void HandleCardPressed()
    {
        SetNewNotificationState(false);
    }
    #endregion

    #region Card count
    /// <summary>
    /// Shows the level and the progress in the current mode, with the owned-card offset held back.
    /// </summary>
    public virtual void UpdateCardCountWidget()
    {
        if (_levelText != null)
        {
            _levelText.text = GetCardLevel().ToString();
        }

        int ownedCards = GetNumberOfOwnedCards() - _ownedCardOffset;
        int shownCards = _cardCountupTimer != null && _displayedCardCount >= 0 ? _displayedCardCount : ownedCards;
        RenderCardCount(shownCards);
    }

    private void RenderCardCount(int shownCards)
    {
        bool showProgress = _progressDisplayMode == CardProgressDisplayMode.PROGRESS_BAR;
        bool showStack = _progressDisplayMode == CardProgressDisplayMode.STACK;

        if (_progressContainer != null)
        {
            _progressContainer.SetActive(showProgress);
        }
        if (_stackContainer != null)
        {
            _stackContainer.SetActive(showStack);
        }

        if (showStack && _stackCountText != null)
        {
            _stackCountText.text = string.Format("x{0}", stackCount);
        }

        if (!showProgress)
        {
            return;
        }

        int requiredCards = GetTotalRequiredCards();
        bool complete = ShouldShowProgressBarCompleteLocalization();

        if (_cardCountText != null)
        {
            // For example, 3 owned of 10 required shows "3/10".
            _cardCountText.text = complete ? UILocalizationSettings.main.upgradeButtonMaxLevelReached.GetLocalized() : string.Format("{0}/{1}", shownCards, requiredCards);
        }

        if (_progressBar != null)
        {
            _progressBar.value = complete ? 1f : (requiredCards > 0 ? Mathf.Clamp01((float)shownCards / requiredCards) : 0f);
        }
    }

    /// <summary>
    /// Holds back the given number of cards from the count.
    /// </summary>
    public virtual void DisplayCardCountOffset(int offset)
    {
        _ownedCardOffset = offset;
        UpdateCardCountWidget();
    }

    /// <summary>
    /// Counts the shown cards up from the starting count to the owned amount (less the offset).
    /// </summary>
    protected virtual void SetCardTimer()
    {
        if (_cardCountupTimer != null)
        {
            StopCoroutine(_cardCountupTimer);
            _cardCountupTimer = null;
        }

        int targetCount = GetNumberOfOwnedCards() - _ownedCardOffset;
        int startCount = _displayedCardCount >= 0 ? _displayedCardCount : _startingCardCount;

        if (startCount < 0 || startCount >= targetCount || !gameObject.activeInHierarchy)
        {
            _displayedCardCount = -1;
            UpdateCardCountWidget();
            return;
        }

        _displayedCardCount = startCount;
        _cardCountupTimer = StartCoroutine(CountUp(targetCount));
    }

    private IEnumerator CountUp(int targetCount)
    {
        WaitForSeconds interval = new WaitForSeconds(COUNTUP_INTERVAL);

        while (_displayedCardCount < targetCount)
        {
            RenderCardCount(_displayedCardCount);
            yield return interval;
            _displayedCardCount++;
        }

        CountupTimerDone();
    }

    /// <summary>
    /// Ends the count-up: the count shows the owned amount.
    /// </summary>
    protected void CountupTimerDone()
    {
        if (_cardCountupTimer != null)
        {
            StopCoroutine(_cardCountupTimer);
            _cardCountupTimer = null;
        }

        _displayedCardCount = -1;
        UpdateCardCountWidget();
    }
    #endregion

    #region Badges
    public void SetInfoIconVisibility(bool visible)
    {
        if (_infoIcon != null)
        {
            _infoIcon.SetActive(visible);
        }
    }

    public virtual void SetAffordableNotificationState(bool state)
    {
        if (_affordableBadge != null)
        {
            _affordableBadge.enabled = state;
        }
    }

    public virtual void SetNewNotificationState(bool state)
    {
        if (_newBadge != null)
        {
            _newBadge.enabled = state;
        }
    }
    #endregion

    #region ICardDisplay
    public virtual void Cleanup()
    {
        if (_cardCountupTimer != null)
        {
            CountupTimerDone();
        }

        _ownedCardOffset = 0;
        _startingCardCount = -1;
        _displayedCardCount = -1;
        _progressData = null;
    }

    public virtual void Refresh()
    {
        UpdateCardCountWidget();
    }

    public virtual void OnScreenEnter()
    {
        Refresh();
    }
    #endregion
}
