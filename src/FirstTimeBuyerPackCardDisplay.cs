/*
 * Store card for the first-time buyer pack. It shows the pack's price and Liquor amount and runs
 * its purchase from start to finish. Tapping disables every buy button and starts the store
 * purchase; the result comes back through OnPurchaseComplete or OnPurchaseFailed. A failed
 * purchase turns the buttons back on. A successful one grants the reward, marks the pack as
 * bought, shows a success dialog and removes this card from the store screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;
using SoltaVex.Services.Mentor;

public class FirstTimeBuyerPackCardDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _bestDealText;
    [SerializeField]
    private TextMeshProUGUI _liquorCountText;
    [SerializeField]
    private TextMeshProUGUI _buttonText;
    [SerializeField]
    private Button[] _buyButtons;
    private FirstTimeBuyerPackCardData _cardData;

    public void Setup(FirstTimeBuyerPackCardData cardData)
    {
        _cardData = cardData;
        UpdateTextFields();
    }

    /// <summary>
    /// Turns the buy buttons back on, because a purchase that does not end in OnPurchaseFailed
    /// leaves them disabled.
    /// </summary>
    public void OnScreenEnter()
    {
        foreach (Button b in _buyButtons)
        {
            b.interactable = true;
        }

        UpdateTextFields();
    }

    public void OnCardPressed()
    {
        // Disabling the buttons before the purchase starts blocks a second purchase while the
        // first is still pending.
        foreach (Button b in _buyButtons)
        {
            b.interactable = false;
        }
        // The reward is cast to int, so any fractional part is dropped.
        StoreService.instance.PurchaseProductByName(_cardData.storeProductName, GetPurchaseArgs((int)_cardData.rewardQuantity));
        Mentor.Instance.SendEvent(new ELRIRAActionEvent("Initialize Purchase", _cardData.dataName));
    }

    // Private Methods
    private void UpdateTextFields()
    {
        var storeProductName = _cardData.storeProductName;
        var localizedPrice = StoreService.instance.GetLocalizedPrice(storeProductName);
        var liquorCount = _cardData.rewardQuantity.ToString();
        // In Permanent content mode the currency word is the localized Liquor name; in any other
        // mode it is the name of the event's alternative currency.
        var liquorWord = UserData.current.contentMode == UserData.Content.Permanent ? UILocalizationSettings.main.GetCurrencyString(_cardData.rewardCurrency) : DataManager.instance.eventData.GetAlternativeCurrency(_cardData.rewardCurrency).name;

        // With a reward of 500, the card shows 500 on the first line and the currency word
        // followed by "!" on the second.
        _liquorCountText.text = string.Format("{0}\n{1}!", liquorCount, liquorWord);
        _bestDealText.text = UILocalizationSettings.main.bestDeal;
        _buttonText.text = localizedPrice;
    }

    private void OnPurchaseComplete(Product product)
    {
        var productIdentifier = StoreService.instance.GetProductID(_cardData.storeProductName);
        // Results for other products, or a lookup that returns no ID, are ignored, and in that
        // case the buttons stay disabled.
        if (!string.IsNullOrEmpty(productIdentifier) && productIdentifier == product.definition.storeSpecificId)
        {
            var purchaseData = StoreService.instance.GetPurchaseDataByID(product.definition.storeSpecificId);
            var reward = _cardData.rewardQuantity;
            UserData.current.AddCurrency(UserData.Currency.Liquor, reward, true, "In-App Purchase", 
                                         product.transactionID, "Liquor Bundle", string.Empty, name, string.Empty, 0, 0, purchaseData.contentMode);
            // The offset group id is captured by the dialog's callback. The store screen receives
            // it only after the user closes the success dialog.
            int currencyOffsetGroupId = UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, -reward);
            UserData.current.didPurchaseFirstTimeBuyerPack = true;
            ScreenManager.instance.ShowDialogAsync<PurchaseSuccessfulDialog>("PurchaseSuccessfulDialog", true, false, delegate (PurchaseSuccessfulDialog dialog)
            {
                dialog.Setup((IStoreCurrencyCardData)_cardData, delegate ()
                {
                    ScreenManager.instance.storeScreen.OnAllPurchasedItemsCollected(currencyOffsetGroupId);
                });

            }, -1);
            ScreenManager.instance.storeScreen.RemoveFirstTimeBuyerPackDisplay();
        }
    }

    private void OnPurchaseFailed(Product product, PurchaseError purchaseError)
    {
        foreach (Button b in _buyButtons)
        {
            b.interactable = true;
        }
    }

    private PurchaseArgs GetPurchaseArgs(int quantity)
    {
        // The user's permanent season number is sent as text together with the purchase.
        var pt = UserData.current.permanentSeasonNumber.ToString();
        return new PurchaseArgs(quantity, pt, OnPurchaseComplete, OnPurchaseFailed);
    }
}
