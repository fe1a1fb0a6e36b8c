/*
 * Upgrades an IUpgradeable and shows one of four states: costs, max level, free, or unavailable.
 * Setup picks the state from whether the asset is unlocked and whether upgrade costs exist, and
 * MakeFree can switch to the free state later. On press, a free or affordable upgrade runs at
 * once. An unaffordable one opens a hash coin purchase dialog once the player's season index
 * reaches the configured upsell season. onUpgradeFlowStart fires after either path begins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex;

[RequireComponent(typeof(Button))]
public class UpgradeButton : MonoBehaviour
{
    public Action onUpgradeFlowStart;

    [SerializeField] private GameObject _costsContainer = null;
    [SerializeField] private RectTransform _cardsLayout = null;
    [SerializeField] private TextMeshProUGUI _cardsRequiredText = null;
    [SerializeField] private TextMeshProUGUI _cardsOwnedText = null;
    [SerializeField] private TextMeshProUGUI _liquorCostText = null;
    [SerializeField] private Image _liquorCostImage = null;
    [SerializeField] private TextMeshProUGUI _doItText = null;

    [SerializeField] private GameObject _maxLevelReached = null;
    [SerializeField] private TextMeshProUGUI _maxLevelReachedText = null;

    [SerializeField] private GameObject _freeUpgrade = null;
    [SerializeField] private TextMeshProUGUI _freeUpgradeText = null;

    [SerializeField] private GameObject _unavailable = null;
    [SerializeField] private TextMeshProUGUI _unavailableText = null;

    /// <summary>
    /// These font materials are swapped so that a shortfall of cards or liquor shows in red.
    /// </summary>
    [SerializeField] private Material _regularFont = null;
    [SerializeField] private Material _redFont = null;

    private Button _button;
    private IUpgradeable _upgradeable;
    private IProgressData _dataAsset;

    public Button button => _button;

    public void Setup(IUpgradeable upgradeable, bool forceUnavailable = false)
    {
        // The button and its click listener are set only on the first Setup, so repeated calls add
        // no duplicate listeners. Setup must run before OnPressed or any toggle, because those use
        // _button.
        if(_button == null)
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnPressed);
        }

        _upgradeable = upgradeable;
        _dataAsset = upgradeable.GetDataAsset();
        UpgradeCosts upgradeCosts = upgradeable.GetUpgradeCosts();

        // The order matters: locked or forced unavailable wins first, and after that a null
        // UpgradeCosts means there is no next level, so max level is shown.
        if (_dataAsset.IsUnlocked() == false || forceUnavailable)
        {
            ToggleMaxLevelReached(false);
            ToggleFreeUpgrade(false);
            ToggleUnavailable(true);
            HideUpgradeCosts();
        }
        else if (upgradeCosts != null)
        {
            ToggleMaxLevelReached(false);
            ToggleFreeUpgrade(false);
            ToggleUnavailable(false);
            ShowUpgradeCosts(upgradeCosts);
        }
        else
        {
            ToggleMaxLevelReached(true);
            ToggleFreeUpgrade(false);
            ToggleUnavailable(false);
            HideUpgradeCosts();
        }
    }

    void ShowUpgradeCosts(UpgradeCosts upgradeCosts)
    {
        _costsContainer.SetActive(true);

        _doItText.text = (string)DataManager.instance.uiLocalizationSettings.doIt;
        int cardAmount = UserData.current.cards.GetCardAmount(_dataAsset.GetLegacyCardType());
        _cardsOwnedText.text = $"{cardAmount}";
        _cardsRequiredText.text = $"/{upgradeCosts.cards}";
        // Owning 3 of 5 required cards shows "3" in the red font, followed by "/5".
        _cardsOwnedText.fontMaterial = cardAmount >= upgradeCosts.cards ? _regularFont : _redFont;

        _liquorCostText.text = FormattingUtilities.GetFormattedNumber(upgradeCosts.liquor, true, true, forceDecimals: true);
        _liquorCostImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
        _liquorCostText.fontMaterial = UserData.current.liquors >= upgradeCosts.liquor ? _regularFont : _redFont;
        // The button stays pressable when short of cards or liquor once the season index reaches
        // the upsell season, because OnPressed then offers the purchase dialog.
        _button.interactable = (cardAmount >= upgradeCosts.cards && UserData.current.liquors >= upgradeCosts.liquor) || UserData.current.seasonIndex >= DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate;

        // Rebuilds the layout now so the new text widths apply this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_cardsLayout);
    }

    void HideUpgradeCosts()
    {
        _costsContainer.SetActive(false);
    }

    /// <summary>
    /// Each toggle sets interactable only when turned on; turning one off leaves interactable to
    /// the other states.
    /// </summary>
    void ToggleMaxLevelReached(bool isOn)
    {
        _maxLevelReached.SetActive(isOn);
        if (isOn)
        {
            _maxLevelReachedText.text = (string)DataManager.instance.uiLocalizationSettings.upgradeButtonMaxLevelReached;
            _button.interactable = false;
        }
    }

    void ToggleFreeUpgrade(bool isOn)
    {
        _freeUpgrade.SetActive(isOn);
        if (isOn)
        {
            _freeUpgradeText.text = (string)DataManager.instance.uiLocalizationSettings.upgradeButtonFree;
            _button.interactable = true;
        }
    }

    void ToggleUnavailable(bool isOn)
    {
        _unavailable.SetActive(isOn);
        if (isOn)
        {
            _unavailableText.text = (string)DataManager.instance.uiLocalizationSettings.unavailable;
            _button.interactable = false;
        }
    }

    public void MakeFree()
    {
        // Free is turned on first, and the toggles that follow only change interactable when
        // turned on, so it stays true.
        ToggleFreeUpgrade(true);
        ToggleMaxLevelReached(false);
        ToggleUnavailable(false);
        HideUpgradeCosts();
    }

    public void OnPressed()
    {
        // The free state is read from the GameObject being active in the hierarchy, so if this
        // button's hierarchy is inactive, a free upgrade takes the paid path.
        if (_freeUpgrade.activeInHierarchy)
        {
            UpgradeInstantly(true);
            ToggleFreeUpgrade(false);
        }
        else
        {
            UpgradeCosts upgradeCosts = _upgradeable.GetUpgradeCosts();
            // With no costs and no free state, a press does nothing.
            if (upgradeCosts != null)
            {
                int cardAmount = UserData.current.cards.GetCardAmount(_dataAsset.GetLegacyCardType());
                // Checked again at press time because the amounts may have changed since Setup.
                if (cardAmount >= upgradeCosts.cards && UserData.current.liquors >= upgradeCosts.liquor)
                {
                    UpgradeInstantly(false);
                }
                else if (UserData.current.seasonIndex >= DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate)
                {
                    UpgradeThroughHashcoins();
                }
            }
        }
    }

    void UpgradeInstantly(bool isFree)
    {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);

        _upgradeable.Upgrade(isFree);

        // Only characters start a reveal sequence; other upgradeables just upgrade.
        if (_dataAsset is CharacterData)
        {
            ScreenManager.instance.StartCharacterRevealSequence(_dataAsset as CharacterData);
        }

        if (onUpgradeFlowStart != null) { onUpgradeFlowStart(); }
    }

    void UpgradeThroughHashcoins()
    {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);

        // The dialog is set up in the load callback, and any upgradeable other than Character or
        // Costume throws there.
        ScreenManager.instance.ShowDialogAsync<BuyCharacterUpgradeDialog>("BuyCharacterUpgradeDialog", true, false, (dialog) =>
        {
            if (_upgradeable is Character) { dialog.Setup(_upgradeable as Character); }
            else if (_upgradeable is Costume) { dialog.Setup(_upgradeable as Costume); }
            else { throw new NotImplementedException(); }

            if (onUpgradeFlowStart != null) { onUpgradeFlowStart(); }
        }, 1);
    }
}
