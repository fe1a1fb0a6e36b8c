/*
 * A confirmation dialog for one purchasable store card, which is liquor, hash coins or a time
 * skip. One of the three Setup overloads stores its card data and fills the labels, and Refresh
 * then sets the reward sprite and quantity. OnBuyButtonPressed sends the buy to the handler for
 * whichever card field is set, then closes the dialog. Each purchase handler checks the player's
 * balance against the card's price, or skips the check for USD. It then spends currency, grants
 * the reward and registers a negative currency offset whose group id is cleared later. The
 * IDuplicatable members let other code wait for the opening animation and clone the buy button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;
using System;
using SoltaVex.Core;
using SoltaVex.Services.Mentor;

public class SmallCardDialog : DialogBase, IDuplicatable, IConfirmPurchaseDialog
{
    [SerializeField]
    private TextMeshProUGUI _confirmAmountTitle;

    [SerializeField]
    private Image _rewardImage = null;

    [SerializeField]
    private TextMeshProUGUI _rewardQuantity = null;

    [SerializeField]
    private TextMeshProUGUI _buyText = null;

    [SerializeField]
    private TextMeshProUGUI _cancelText = null;

    [SerializeField]
    private Button _buyButton = null;

    /// <summary>
    /// Each Setup overload sets only its own field. Refresh, OnBuyButtonPressed and data test
    /// liquor first, then hash coins, then time skip, so the first non-null field decides how the
    /// dialog behaves.
    /// </summary>
    private StoreLiquorCardData _liquorCardData = null;
    private HashCoinsCardData _hashCoinsCardData = null;
    private TimeSkipCardData _timeSkipData = null;
    /// <summary>
    /// The Cash payout is computed once, in Setup. The same value is shown in the quantity label
    /// and later granted in OnBuyTimeSkip, so the grant equals what the player saw.
    /// </summary>
    private double _skipAheadReward = 0;

    public Button buyButton
    {
        get { return _buyButton; }
    }

    public GameObject buyButtonObject
    {
        get { return _buyButton.gameObject; }
    }

    public StoreLiquorCardData liquorCardData
    {
        get { return _liquorCardData; }
    }

    public HashCoinsCardData hashCoinsCardData
    {
        get { return _hashCoinsCardData; }
    }

    public TimeSkipCardData timeSkipData
    {
        get { return _timeSkipData; }
    }

    /// <summary>
    /// Stores the liquor card and sets the button captions; Refresh then fills in the sprite and
    /// the "xN" quantity.
    /// </summary>
    public void Setup(StoreLiquorCardData liquorCardData)
    {
        _liquorCardData = liquorCardData;
        _buyText.text = DataManager.instance.uiLocalizationSettings.buyNow;
        _cancelText.text = DataManager.instance.uiLocalizationSettings.fuckOff;
        Refresh();
    }

    public void Setup(HashCoinsCardData hashCoinsCardData)
    {
        _hashCoinsCardData = hashCoinsCardData;
        _buyText.text = DataManager.instance.uiLocalizationSettings.buyNow;
        _cancelText.text = DataManager.instance.uiLocalizationSettings.fuckOff;
        Refresh();
    }

    public void Setup(TimeSkipCardData timeSkipData)
    {
        _timeSkipData = timeSkipData;
        // The end time is now plus timeSkipRewardLength hours. For example, at 12:00 with a length
        // of 4, endTime is 16:00, and GetTimeSkipRewardAmount returns the Cash amount for that
        // span.
        DateTime endTime = TimerService.instance.now.AddHours(timeSkipData.timeSkipRewardLength);
        _skipAheadReward = UserData.current.GetTimeSkipRewardAmount(endTime);
        // The quantity text is set here because Refresh's time-skip branch sets only the sprite.
        _rewardQuantity.text = FormattingUtilities.GetFormattedNumber(_skipAheadReward, true, true, 2);
        _confirmAmountTitle.text = UILocalizationSettings.main.timeSkipConfirmDialogText.GetLocalized();
        _buyText.text = UILocalizationSettings.main.timeSkipConfirmButtonText.GetLocalized();
        _cancelText.text = DataManager.instance.uiLocalizationSettings.fuckOff;
        Refresh();
    }

    /// <summary>
    /// Fills the reward visuals from whichever card field is set. If none is set, nothing changes.
    /// </summary>
    private void Refresh()
    {
        if (_liquorCardData != null)
        {
            _rewardImage.sprite = _liquorCardData.displaySprite;
            // A liquorRewardQuantity of 5 shows as "x5".
            _rewardQuantity.text = string.Format("x{0}", _liquorCardData.liquorRewardQuantity);
        }
        else if (_hashCoinsCardData != null)
        {
            _rewardImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.HashCoins);
            _rewardQuantity.text = string.Format("x{0}", _hashCoinsCardData.rewardQuantity);

            // to prevent making another dialog only for this purpose, users who have no internet will not be able to
            // purchase the Dollar Hashcoins, instead, the buy button will act as a close button (disabled).
            if (_hashCoinsCardData.purchaseCurrency == UserData.Currency.USD
                && string.IsNullOrEmpty(StoreService.instance.GetLocalizedPrice(_hashCoinsCardData.storeProductName))
                && _buyButton != null)
            {
                // The button is changed only through its Animator's "Disabled" trigger. This code
                // does not remove its click handler or set interactable.
                _buyButton.GetComponent<Animator>().SetTrigger("Disabled");
            }
        }
        else if (_timeSkipData != null)
        {
            // The time-skip sprite comes from the alt-currency lookup for Cash. Its quantity text
            // was already written in Setup.
            _rewardImage.sprite = DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(UserData.Currency.Cash);
        }
    }

    /// <summary>
    /// Close runs after every branch, including those that open the upsell dialog or the failure
    /// dialog, so this dialog always closes on a buy press.
    /// </summary>
    public void OnBuyButtonPressed()
    {
        if (_liquorCardData != null)
        {
            OnBuyLiquor();
        }
        else if (_hashCoinsCardData != null)
        {
            OnBuyHashCoins();
        }
        else if (_timeSkipData != null)
        {
            OnBuyTimeSkip();
        }

        Close();
    }

    private void OnBuyLiquor()
    {
        bool canBuy = false;
        int purchaseCurrencyQuantity = 0;
        int liquorPrice = 0;
        // The world-space centre of this dialog is where the liquor loot explosion spawns.
        Vector3 rewardPosition = this.rectTransform.GetWorldRect().center;

        // USD cards skip the balance check. purchaseCurrencyQuantity and liquorPrice stay 0, and
        // canBuy alone lets the purchase through.
        if (_liquorCardData.purchaseCurrency == UserData.Currency.USD)
        {
            canBuy = true;
        }
        else
        {
            // Balance and price are both rounded to the nearest int before they are compared. For
            // example, a balance of 99.6 becomes 100 and passes a price of 100. RemoveCurrency
            // below is still given the unrounded price.
            purchaseCurrencyQuantity = Mathf.RoundToInt((float)UserData.current.GetCurrencyQuantity(_liquorCardData.purchaseCurrency));
            liquorPrice = Mathf.RoundToInt((float)_liquorCardData.purchasePrice);
        }

        if (canBuy || purchaseCurrencyQuantity >= liquorPrice)
        {
            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1.0f);

            // Spending hash coins uses the long RemoveCurrency overload with analytics labels. In
            // time-limited event mode the reason and reward type change and the current event ID
            // is attached.
            if (_liquorCardData.purchaseCurrency == UserData.Currency.HashCoins)
            {
                int hashAmount = Convert.ToInt32(_liquorCardData.rewardQuantity);
                string reason = "Bought Liquor";
                string eventID = string.Empty;
                string rewardType = "liquor";
                if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
                {
                    reason = "Bought Event Liquor";
                    eventID = DataManager.instance.eventData.eventID;
                    rewardType = "event_liquor";
                }
               
                UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _liquorCardData.purchasePrice, true, reason, eventID, rewardType, string.Empty, _liquorCardData.name, string.Empty, hashAmount, 0, UserData.Content.None);
            }
            else
            {
                // Any other currency is logged under the generic "Store" reason.
                UserData.current.RemoveCurrency(_liquorCardData.purchaseCurrency, _liquorCardData.purchasePrice, logTransaction: true, reason: "Store", objectReference: _liquorCardData.name);
            }
           
            UserData.current.AddCurrency(UserData.Currency.Liquor, _liquorCardData.liquorRewardQuantity, logTransaction: true, reason: "Store", objectReference: _liquorCardData.name);

            // The offset is registered right after the grant and cleared only in the Explode
            // completion callback below. Keep the grant, the offset and the callback together so
            // the offset group is always cleared.
            int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, -_liquorCardData.rewardQuantity);
            LootExplosion.Explode(LootType.liquor, _liquorCardData.rewardQuantity, new LootExplosion.SpawnParameters(rewardPosition, "Products"), new LootExplosion.MentorParameters(false, string.Empty, string.Empty), new LootExplosion.OffsetParameters(true, groupId), null, null, () =>
             {
                 UserData.current.ClearCurrencyOffset(groupId);
             });
        }
        else
        {
            // When the player cannot afford the card, the hash coin upsell dialog opens instead,
            // and Setup runs in the callback once it is shown.
            ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, (dialog) =>
             {
                 dialog.Setup();
             });
        }
    }

    /// <summary>
    /// On the USD path this method only starts a store purchase and adds no currency itself. For
    /// any other currency it swaps currencies directly, with no sound or loot animation.
    /// </summary>
    private void OnBuyHashCoins()
    {
        bool canBuy = false;
        int purchaseCurrencyQuantity = 0;
        int cost = 0;
        Vector3 rewardPosition = this.rectTransform.GetWorldRect().center;

        if (_hashCoinsCardData.purchaseCurrency == UserData.Currency.USD)
        {
            canBuy = true;
        }

        if (canBuy)
        {
            Mentor.Instance.SendEvent(new TPBActionEvent("Initialize Purchase", _hashCoinsCardData.name));
            // The reward quantity is cast to int to pick the purchase arguments from the store
            // screen.
            PurchaseArgs purchaseArgs = ScreenManager.instance.storeScreen.GetPurchaseArgs((int)_hashCoinsCardData.rewardQuantity);
            StoreService.instance.PurchaseProductByName(_hashCoinsCardData.storeProductName, purchaseArgs);
        }
        else
        {
            purchaseCurrencyQuantity = Mathf.RoundToInt((float)UserData.current.GetCurrencyQuantity(_hashCoinsCardData.purchaseCurrency));
            // Rounding works as in OnBuyLiquor. If the rounded balance is short, a BasicDialog
            // names the missing currency and nothing is spent.
            cost = Mathf.RoundToInt((float)_hashCoinsCardData.purchasePrice);

            if (purchaseCurrencyQuantity >= cost)
            {
                UserData.current.RemoveCurrency(_hashCoinsCardData.purchaseCurrency, _hashCoinsCardData.purchasePrice, logTransaction: true, reason: "Store", objectReference: _hashCoinsCardData.name);
                UserData.current.AddCurrency(UserData.Currency.HashCoins, _hashCoinsCardData.rewardQuantity, logTransaction: true, reason: "Store", objectReference: _hashCoinsCardData.name);
            }
            else
            {
                ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
                {
                    dialog.Initialize("Purchase Failed ", string.Format("Not Enough {0}", _hashCoinsCardData.purchaseCurrency.ToString()), "OK", null, null);
                });
            }
        }
    }

    private void OnBuyTimeSkip()
    {
        bool canBuy = false;
        int purchaseCurrencyQuantity = 0;
        int cost = 0;
        Vector3 rewardPosition = this.rectTransform.GetWorldRect().center;

        if (_timeSkipData.purchaseCurrency == UserData.Currency.USD)
        {
            canBuy = true;
        }
        else
        {
            purchaseCurrencyQuantity = Mathf.RoundToInt((float)UserData.current.GetCurrencyQuantity(_timeSkipData.purchaseCurrency));
            cost = Mathf.RoundToInt((float)_timeSkipData.purchasePrice);
        }

        if (canBuy || purchaseCurrencyQuantity >= cost)
        {
            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1.0f);

            // In event mode only the reason and event ID change; rewardType stays "time_skip".
            if (_timeSkipData.purchaseCurrency == UserData.Currency.HashCoins)
            {
                string reason = "Bought Time Skip";
                string eventID = string.Empty;
                string rewardType = "time_skip";
                if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
                {
                    reason = "Bought Event Time Skip";
                    eventID = DataManager.instance.eventData.eventID;
                }
                UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _timeSkipData.purchasePrice, true, reason, eventID, rewardType, string.Empty, _timeSkipData.name, string.Empty, 0, 0, UserData.Content.None);
            }
            else
            {
                UserData.current.RemoveCurrency(_timeSkipData.purchaseCurrency, _timeSkipData.purchasePrice, logTransaction: true, reason: "Store", objectReference: _timeSkipData.name);
            }

            // The Cash grant uses the amount fixed at Setup, not a fresh calculation.
            UserData.current.AddCurrency(UserData.Currency.Cash, _skipAheadReward, logTransaction: true, reason: "Time Skip", objectReference: _timeSkipData.name);

            int currencyOffsetGroupId = UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -_skipAheadReward);

            // SkipTime advances by the same hour count that was used to compute _skipAheadReward.
            UserData.current.SkipTime(_timeSkipData.timeSkipRewardLength);
            // The remote save is requested after the currency changes and SkipTime, so both are
            // already applied when it starts.
            SoltaVex.GenericStore.GenericStore.instance.SaveAsync(serviceType: SoltaVex.GenericStore.StoreServiceType.Remote);

            ScreenManager.instance.ShowDialogAsync<TimeSkipLaterDialog>("TimeSkipLaterDialog", true, false, (dialog) =>
            {
                // The offset group id is passed to TimeSkipLaterDialog. This method does not clear
                // it.
                dialog.Setup(_timeSkipData, _skipAheadReward, currencyOffsetGroupId);
            });
        }
        else
        {
            ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, (dialog) =>
            {
                dialog.Setup();
            });
        }
    }

    public bool IsReadyToDuplicate()
    {
        // Returns true once the current state on animator layer 0 has played to its end
        // (normalizedTime reaches 1), which here means the opening animation is done.
        return GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
    }

    public GameObject CreateVisualDuplicate()
    {
        // The clone is created without a parent and belongs to the caller.
        GameObject tempButton = Instantiate(buyButton.gameObject);
        return tempButton;
    }

    public object data
    {
        get
        {
            if (_liquorCardData != null)
            {
                return _liquorCardData;
            }
            else if (_hashCoinsCardData != null)
            {
                return _hashCoinsCardData;
            }
            else if (_timeSkipData != null)
            {
                return _timeSkipData;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Compares by reference against whichever field matches the runtime type of data. A null
    /// argument, or one of no listed type, returns false.
    /// </summary>
    public bool CompareData(object data)
    {
        StoreLiquorCardData liquorCardData = data as StoreLiquorCardData;
        if (liquorCardData != null)
        {
            return this._liquorCardData == liquorCardData;
        }

        StoreHashCoinsCardData hashCoinCardData = data as StoreHashCoinsCardData;
        if (hashCoinCardData != null)
        {
            return this._hashCoinsCardData == hashCoinCardData;
        }

        TimeSkipCardData timeSkipCardData = data as TimeSkipCardData;
        if (timeSkipCardData != null)
        {
            return this._timeSkipData == timeSkipCardData;
        }

        return false;
    }

    protected override void HandleBackButtonPressed()
    {
        // The back button is ignored until the opening animation finishes.
        if (IsReadyToDuplicate() == false)
        {
            return;
        }
        HandleCloseButtonPress();
    }
}
