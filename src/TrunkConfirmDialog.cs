/*
 * Shows a confirmation dialog before buying a seasonal store trunk. It fills in the trunk art,
 * title and price, the maximum liquor and cash rewards, and a hinted character or business card
 * from the stored SeasonalStoreCrateData. Setup must run first: it stores the crate and callback
 * and hooks up OnBuyButtonPressed, which OnClosed unhooks. Pressing buy either charges the
 * purchase currency and asks ScreenManager to reward and show the crate, or, when funds fall
 * short, opens a hashcoin upsell dialog; the dialog closes in both cases. Through IDuplicatable it
 * copies its buy button once its animator has played through.
 */
using System;
using SoltaVex.Services.AssetManagement;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrunkConfirmDialog : DialogBase, IDuplicatable, IConfirmPurchaseDialog
{
    [SerializeField]
    [WeakReference]
    protected AssetReferencePrefab _crateDropRatesPrefab;

    [SerializeField]
    private TextMeshProUGUI _titleText;
    [SerializeField]
    private TextMeshProUGUI _messageText;
    [SerializeField]
    private TextMeshProUGUI _buyButtonText;
    [SerializeField]
    private TextMeshProUGUI _cancelButtonText;

    [SerializeField]
    private Image _liquorBacking;

    // Liquor
    [SerializeField]
    private Image _liquorImage;
    [SerializeField]
    private TextMeshProUGUI _liquorNameText;
    [SerializeField]
    private TextMeshProUGUI _liquorAmountText;

    // Cards
    [SerializeField]
    private TextMeshProUGUI _cardNameText;
    [SerializeField]
    private Image _rarityBacking;
    [SerializeField]
    protected TextMeshProUGUI _rarityText;
    [SerializeField]
    private Image _cardBacking;
    [SerializeField]
    private Image _cardImage;
    [SerializeField]
    private TextMeshProUGUI _cardAmountText;
    [SerializeField]
    private Image _newBadge;

    [SerializeField]
    private Image _cashBacking;
    
    // Cash
    [SerializeField]
    private Image _cashImage;
    [SerializeField]
    private TextMeshProUGUI _cashNameText;
    [SerializeField]
    private TextMeshProUGUI _cashAmountText;

    [SerializeField]
    private Image _trunkImage;

    [SerializeField]
    private Button _buyButton;

    public Button buyButton { get { return _buyButton; } }
    public GameObject buyButtonObject { get { return _buyButton.gameObject; } }

    /// <summary>
    /// Set by Setup; Setup and every handler below read it, so they rely on Setup having run.
    /// </summary>
    protected SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData;
    private Action<CrateData> _callback;

    public void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback)
    {
        _seasonalStoreCrateData = crate;
        _callback = callback;

        _trunkImage.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(_seasonalStoreCrateData.crateData.chestArt);

        _titleText.text = _seasonalStoreCrateData.crateData.displayName;
        _messageText.text = DataManager.instance.uiLocalizationSettings.crateConfirmDialogMessage.GetLocalized();
        _buyButtonText.text = _seasonalStoreCrateData.purchasePrice.ToString();
        _cancelButtonText.text = DataManager.instance.uiLocalizationSettings.fuckOff.GetLocalized();

        // Liquor
        _liquorNameText.text = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Liquor);

        var liquorAmountString = DataManager.instance.uiLocalizationSettings.crateConfirmLiquorAmount.GetLocalized();
        var liquorAmount = _seasonalStoreCrateData.crateData.GetMaxLiquor();
        _liquorAmountText.text = string.Format(liquorAmountString, liquorAmount);
        _liquorBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForCurrency(UserData.Currency.Liquor);

        // During a time-limited event the currency icons come from the event theme; otherwise the
        // sprites assigned on the prefab are kept.
        if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
        {
            _liquorImage.sprite = DataManager.instance.eventData.themeSettings.GetCrateCurrencySpriteFromCurrency(UserData.Currency.Liquor);
        }

        // Cash
        _cashNameText.text = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Cash);

        var cashAmountString = DataManager.instance.uiLocalizationSettings.crateConfirmCashAmount.GetLocalized();
        // The maximum cash reward is evaluated with no context, then split into a formatted number
        // and a magnitude symbol, which fill the two slots of the localized template.
        var cashAmount = _seasonalStoreCrateData.crateData.maximumCashReward.Evaluate(null, false);
        var cashString = FormattingUtilities.GetFormattedNumber(cashAmount, true);
        var symbol = FormattingUtilities.GetSymbol(cashAmount, true);
        _cashAmountText.text = string.Format(cashAmountString, cashString, symbol);
        _cashBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForCurrency(UserData.Currency.Cash);

        if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
        {
            _cashImage.sprite = DataManager.instance.eventData.themeSettings.GetCrateCurrencySpriteFromCurrency(UserData.Currency.Cash);
        }

        CharacterData characterData = null;
        BusinessData businessData = null;

        // Only the first hint is used. It may be a character, a business or neither; with neither,
        // the card section keeps its prefab state.
        IProgressData progressData = _seasonalStoreCrateData.GetHintCharacterOrBusiness(0);
        if (progressData as CharacterData != null)
        {
            characterData = progressData as CharacterData;
        }
        else if (progressData as BusinessData != null)
        {
            businessData = progressData as BusinessData;
        }

        // Cards
        if (characterData != null)
        {
            _rarityText.text = GetRarityText(characterData);

            _rarityBacking.sprite = GetRarityBacking();

            _cardNameText.text = characterData.displayName;

            CostumeDisplay.AddAndScalePrefabToTransform(characterData.defaultHeadPrefab, _cardImage.transform, true);

            // An unlocked character shows its own rarity backing and the maximum card count. A
            // locked one shows the Legendary backing and a New badge instead of a count.
            if (UserData.current.IsUnlocked(UpgradeableType.Character, characterData))
            {
                _cardBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character, characterData.characterRarity);

                var cardAmountString = DataManager.instance.uiLocalizationSettings.crateConfirmCardAmount.GetLocalized();
                var cardAmount = _seasonalStoreCrateData.crateData.GetMaximumCardRewardCount();
                _cardAmountText.text = string.Format(cardAmountString, cardAmount);
                _cardAmountText.gameObject.SetActive(true);
                _newBadge.gameObject.SetActive(false);
            }
            else
            {
                _cardBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character, ItemRarity.Legendary);
                _cardAmountText.gameObject.SetActive(false);
                _newBadge.gameObject.SetActive(true);
            }
        }
        else if (businessData != null)
        {
            _cardNameText.text = businessData.displayName;

            // A business uses the character card backing at Epic rarity, shows its small icon and
            // hides the rarity banner.
            _cardBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character, ItemRarity.Epic);

            var cardAmountString = DataManager.instance.uiLocalizationSettings.crateConfirmCardAmount.GetLocalized();
            var cardAmount = _seasonalStoreCrateData.crateData.GetMaximumCardRewardCount();
            _cardAmountText.text = string.Format(cardAmountString, cardAmount);
            _cardImage.sprite = businessData.smallIconSprite;
            _newBadge.gameObject.SetActive(false);
            _rarityBacking.gameObject.SetActive(false);
        }

        // The listener is added on every Setup call and removed in OnClosed.
        _buyButton.onClick.AddListener(OnBuyButtonPressed);
    }

    protected string GetRarityText(CharacterData characterData)
    {
        return GetRarityText(characterData, UserData.current.contentMode);
    }

    /// <summary>
    /// Permanent content shows the character's rarity name, time-limited events show one event
    /// label for every character, and any other mode yields an empty string.
    /// </summary>
    protected string GetRarityText(CharacterData characterData, UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return DataManager.instance.uiLocalizationSettings.GetRarityString(characterData.characterRarity);

            case UserData.Content.TimeLimitedEvent:
                return DataManager.instance.eventData.localizationSettings.eventString;

            default:
                return string.Empty;
        }
    }

    protected Sprite GetRarityBacking()
    {
        return GetRarityBacking(UserData.current.contentMode);
    }

    /// <summary>
    /// Follows the same modes as the rarity text: core backing, event theme backing, or null for
    /// any other mode.
    /// </summary>
    protected Sprite GetRarityBacking(UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return DataManager.instance.coreConfigurationData.rarityBackingSprite.asset;

            case UserData.Content.TimeLimitedEvent:
                return DataManager.instance.eventData.themeSettings.rarityBacking;

            default:
                return null;
        }
    }

    public bool IsReadyToDuplicate()
    {
        // Ready once the current state on animator layer 0 has played through at least once,
        // meaning a normalized time of 1 or more.
        return GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
    }

    public GameObject CreateVisualDuplicate()
    {
        // Only the buy button is copied, as a new object with no parent.
        var duplicate = Instantiate(buyButton.gameObject);
        return duplicate;
    }

    private void OnBuyButtonPressed()
    {
        bool isCashPurchase = false;
        double currencyQuantityRoundedOff = 0;
        double purchasePriceRoundedOff = 0;
        // USD purchases skip the balance check entirely.
        if (_seasonalStoreCrateData.purchaseCurrency == UserData.Currency.USD)
        {
            isCashPurchase = true;
        }
        else
        {
            // Both values are rounded before comparing; for example, a balance of 99.6 rounds to
            // 100 and covers a price of 100.
            currencyQuantityRoundedOff = Math.Round(UserData.current.GetCurrencyQuantity(_seasonalStoreCrateData.purchaseCurrency));
            purchasePriceRoundedOff = Math.Round(_seasonalStoreCrateData.purchasePrice);
        }
        
        if (isCashPurchase || currencyQuantityRoundedOff >= purchasePriceRoundedOff)
        {
            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1f);

            // HashCoins spending passes the crate type and name through a longer argument list;
            // other currencies pass the "Store" label and the crate name.
            if (_seasonalStoreCrateData.purchaseCurrency == UserData.Currency.HashCoins)
            {
                var crateType = _seasonalStoreCrateData.crateData.crateType.ToString();
                UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _seasonalStoreCrateData.purchasePrice, true, "Bought Trunk", string.Empty, crateType,
                    string.Empty, _seasonalStoreCrateData.crateData.name);
            }
            else
            {
                // This branch also runs for USD purchases, with USD passed as the currency.
                UserData.current.RemoveCurrency(_seasonalStoreCrateData.purchaseCurrency, _seasonalStoreCrateData.purchasePrice, true, "Store", _seasonalStoreCrateData.crateData.name);
            }
 
            ScreenManager.instance.RewardAndShowCrateDialog(_seasonalStoreCrateData.crateData, "Store", _seasonalStoreCrateData.crateData.name, "Crate Reward");
        }
        else
        {
            // When funds fall short, the upsell dialog opens, and this dialog still closes below.
            ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, (dialog) =>
            {
                dialog.Setup();
            });
        }

        // Close runs on both paths, so the dialog never stays open after buy is pressed.
        Close();
    }

    public void HandleCancelButtonPressed()
    {
        Close();
    }

    protected override void HandleBackButtonPressed()
    {
        // Back presses are ignored until the animation check used for duplication passes.
        if (!IsReadyToDuplicate())
        {
            return;
        }

        HandleCloseButtonPress();
    }

    public void HandleInfoButtonPressed()
    {
        // The drop-rates prefab is created as a child that keeps its local layout
        // (worldPositionStays false), then initialized with this trunk's crate data.
        var dropRatesDialog = Instantiate<GameObject>(_crateDropRatesPrefab.asset);
        dropRatesDialog.transform.SetParent(transform, false);

        CrateContentsDialog crateContentsDialog = dropRatesDialog.GetComponent<CrateContentsDialog>();
        crateContentsDialog.Initialize(_seasonalStoreCrateData.crateData);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        _buyButton.onClick.RemoveListener(OnBuyButtonPressed);
        base.OnClosed(dialog);
    }

    public object data { get { return _seasonalStoreCrateData; } }

    public bool CompareData(object data)
    {
        var crateData = data as SeasonData.SeasonalStoreCrateData;

        if (crateData != null)
        {
            // Matches the stored crate using ==; data of any other type, or null, returns false.
            return _seasonalStoreCrateData == crateData;
        }

        return false;
    }
}
