/*
 * A purchase dialog for one business or character card. Setup shows the matching card display,
 * subscribes Refresh to the card and store-state change events, and refreshes right away. Refresh
 * and HandleBuyButtonPressed both take the currency from the card's rarity and the price from
 * storeConfigurationData. OnClosed releases the display and unsubscribes, so Setup must run before
 * any refresh or buy and each Setup is paired with one close.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreCardDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private NonInteractableBusinessCardDisplay _businessCardDisplay;

    [SerializeField]
    private NonInteractableCharacterCardDisplay _characterCardDisplay;

    [SerializeField]
    private TextMeshProUGUI _buyButtonText;

    [SerializeField]
    private Image _buyButtonCurrencyIcon;

    [SerializeField]
    private Button _buyButton;

    /// <summary>
    /// This is the card being offered. It is set by Setup and set to null in OnClosed.
    /// </summary>
    private IUpgradeable _cardUpgradeable;

    /// <summary>
    /// This is the display activated in Setup; Refresh and OnClosed use it.
    /// </summary>
    private ICardDisplay _cardDisplay;

    public void Setup(IUpgradeable cardUpgradeable)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1.0f);
        _cardUpgradeable = cardUpgradeable;

        IProgressData progressData = cardUpgradeable.GetDataAsset();

        // Only the display that matches the upgradeable type is activated and kept as
        // _cardDisplay; the other is hidden.
        if (_cardUpgradeable.GetUpgradeableType() == UpgradeableType.Business)
        {
            _characterCardDisplay.gameObject.SetActive(false);
            _businessCardDisplay.gameObject.SetActive(true);
            _businessCardDisplay.Setup((progressData), CardProgressDisplayMode.PROGRESS_BAR);
            _cardDisplay = _businessCardDisplay;
        }
        else if (_cardUpgradeable.GetUpgradeableType() == UpgradeableType.Character)
        {
            _businessCardDisplay.gameObject.SetActive(false);
            _characterCardDisplay.gameObject.SetActive(true);
            _characterCardDisplay.Setup((progressData), CardProgressDisplayMode.PROGRESS_BAR);
            _cardDisplay = _characterCardDisplay;
        }

        // Subscribes after _cardDisplay is assigned, because Refresh uses it. OnClosed removes
        // these same two handlers.
        UserData.current.cards.onCardsChanged += this.Refresh;
        UserData.current.storeState.onCardsUpdated += this.Refresh;
        Refresh();
    }

    protected override void OnClosed(DialogBase dialog)
    {
        _cardUpgradeable = null;
        _cardDisplay.Cleanup();
        UserData.current.cards.onCardsChanged -= this.Refresh;
        UserData.current.storeState.onCardsUpdated -= this.Refresh;
        base.OnClosed(dialog);
    }

    private void Refresh()
    {
        _titleText.text = _cardUpgradeable.GetDataAsset().GetDisplayName().ToUpper();
        _cardDisplay.Refresh();

        ItemRarity rarity = _cardUpgradeable.GetRarity();
        UserData.Currency purchaseCurrency = DataManager.instance.storeConfigurationData.GetCurrencyForCardRarity(rarity);
        double price = DataManager.instance.storeConfigurationData.GetCostForUpgradeable(_cardUpgradeable);
        _buyButtonCurrencyIcon.sprite = DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(purchaseCurrency);
        _buyButtonText.text = FormattingUtilities.GetFormattedNumber(price, true, true, 3);
        // The button is enabled only while the balance covers the price. For example, a balance of
        // 250 against a price of 200 enables it. This is re-evaluated on every card or store-state
        // event.
        _buyButton.interactable = UserData.current.GetCurrencyQuantity(purchaseCurrency) >= price;
    }

    public void HandleBuyButtonPressed()
    {
        ItemRarity rarity = _cardUpgradeable.GetRarity();
        UserData.Currency purchaseCurrency = DataManager.instance.storeConfigurationData.GetCurrencyForCardRarity(rarity);
        double cost = DataManager.instance.storeConfigurationData.GetCostForUpgradeable(_cardUpgradeable);

        // Re-checks the balance at press time, because it can change after the last Refresh.
        if (UserData.current.GetCurrencyQuantity(purchaseCurrency) >= cost)
        {
            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1.0f);
            // The purchase is recorded in the store state before any currency moves.
            UserData.current.storeState.AddCardPurchase(_cardUpgradeable.GetDataAsset());
            UpgradeableType cardType = _cardUpgradeable.GetUpgradeableType();
            string reason = cardType == UpgradeableType.Business ? "Bought Business Card" : "Bought Character Card";
            string rewardType = cardType == UpgradeableType.Business ? "business" : "character";

            if (purchaseCurrency == UserData.Currency.Liquor)
            {
                // Liquor spending uses the long RemoveCurrency overload with the card-type reason
                // and reward type. Other currencies are logged as "Store".
                UserData.current.RemoveCurrency(UserData.Currency.Liquor, cost, true, reason, string.Empty, rewardType, string.Empty, _cardUpgradeable.GetDisplayName(), string.Empty, 1);
            }
            else
            {
                UserData.current.RemoveCurrency(purchaseCurrency, cost, logTransaction: true, reason: "Store", objectReference: (_cardUpgradeable.GetDataAsset() as ScriptableObject).name);
            }

            // Each press adds exactly one copy of the card.
            UserData.current.cards.AddCards(_cardUpgradeable.GetDataAsset(), 1, logTransaction: true, reason: reason, objectReference: (_cardUpgradeable.GetDataAsset() as ScriptableObject).name);
        }
        else
        {
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
            {
                dialog.Initialize("Empty Pockets!", string.Format("You don't have {0} {1}s, Buy it for [xxx]?", cost, purchaseCurrency.ToString()), "OK");
            });
        }
    }
}
