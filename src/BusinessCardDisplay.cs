/*
 * Shows a business as an upgradable card. Setup resolves the BusinessData, either directly or
 * through the legacy card type, and looks up the player's Business for it. It then fills the icon
 * and upper-case name, hands the resolved data to the base setup and starts the card timer. The
 * backing image and rarity text come from the business's rarity, and all three handlers just call
 * Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of a business: its icon, name, renovation level and card progress toward the next
/// renovation.
/// </summary>
public class BusinessCardDisplay : UpgradableCardDisplay, ICardDisplay
{
    #region Inspector Data
    [Header("Business Card Display Settings")]
    [SerializeField]
    protected Image _businessIcon;
    #endregion

    [System.NonSerialized]
    protected BusinessData _businessData;

    /// <summary>
    /// The player's instance for the shown data, returned by GetUpgradeable so the base class can
    /// read its level and progress.
    /// </summary>
    protected IUpgradeable _business;

    public BusinessData businessData { get { return _businessData; } }

    public override void Setup(IProgressData progressData)
    {
        Setup(progressData, _progressDisplayMode);
    }

    /// <summary>
    /// Takes a BusinessData, or any data whose legacy card type names a business.
    /// </summary>
    public override void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        _businessData = progressData as BusinessData;
        // The legacy lookup runs only when the input is not already a BusinessData; a null input
        // skips it and leaves _businessData null.
        if (_businessData == null && progressData != null)
        {
            _businessData = DataManager.instance.GetDataFromCardType<BusinessData>(UpgradeableType.Business, progressData.GetLegacyCardType());
        }

        _business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessData);

        if (_businessIcon != null)
        {
            _businessIcon.sprite = _businessData.GetDisplayIcon();
        }
        if (_nameText != null)
        {
            _nameText.text = _businessData.displayName.ToUpper();
        }

        // The base receives the resolved BusinessData rather than the original argument, so
        // legacy-card input still drives progress from the business's own data.
        base.Setup(_businessData, progressDisplayMode);
        SetCardTimer();
    }

    protected override Sprite GetBackingImage(UserData.Content contentMode)
    {
        return DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Business, _businessData.businessRarity, contentMode);
    }

    protected override string GetRarityText(UserData.Content contentMode)
    {
        return GetRarityText(contentMode, _businessData.businessRarity);
    }

    protected override IUpgradeable GetUpgradeable()
    {
        return _business;
    }

    protected void HandleBusinessUpgraded(IUpgradeable upgradeable)
    {
        Refresh();
    }

    protected void HandleLiquorChanged(UserData user, double value)
    {
        Refresh();
    }

    protected void HandleCardsChanged()
    {
        Refresh();
    }

    /// <summary>
    /// Drops the refresh handlers a subclass may have added.
    /// </summary>
    public override void Cleanup()
    {
        // Handlers are removed before the base cleanup runs; in C#, removing a handler that was
        // never added has no effect.
        if (_business != null)
        {
            _business.onUpgraded -= HandleBusinessUpgraded;
        }
        if (UserData.current != null)
        {
            UserData.current.onLiquorsChanged -= HandleLiquorChanged;
            UserData.current.cards.onCardsChanged -= HandleCardsChanged;
        }

        base.Cleanup();
    }

    /// <summary>
    /// Destroying the card runs the full Cleanup, so it stops listening to the user data.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Cleanup();
    }

    #region ICardDisplay
    /// <summary>
    /// The explicit interface members hand back the component's own GameObject and Transform.
    /// </summary>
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
