/*
 * HashCoin store card for a real-money product. It shows the reward quantity and the store's
 * localized price, and opens a purchase dialog when tapped. When the store gives no price for the
 * product, the card shows "N/A" with a disabled button, and tapping does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PurchasableHashCoinDisplay : StoreHashCoinDisplay
{
    [SerializeField]
    private TextMeshProUGUI _quantityText;

    protected override void OnSetup(HashCoinsCardData cardData)
    {
        // A reward of 250 is displayed as "x250".
        _quantityText.text = string.Format("x{0}", _cardData.rewardQuantity);
        UpdateCardPrice();
    }

    // SoltaVex.Stores.IStoreCurrencyCardDisplay Methods
    public override void OnScreenEnter()
    {
        // Setup and OnScreenEnter both redraw the quantity and price, so the price follows the
        // store's current answer.
        _quantityText.text = string.Format("x{0}", _cardData.rewardQuantity);
        UpdateCardPrice();
    }

    public override void OnCardPressed()
    {
        string localizedPrice = StoreService.instance.GetLocalizedPrice(_cardData.storeProductName);
        // An empty price means the store could not provide this product, so no sound plays and no
        // dialog opens.
        if (!string.IsNullOrEmpty(localizedPrice))
        {
            SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
            ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("SmallCardDialog", true, false, delegate (SmallCardDialog dialog)
            {
                dialog.Setup(_cardData);
            });
        }
    }

    // Private Methods
    private void UpdateCardPrice()
    {
        var storeProductName = _cardData.storeProductName;
        var localizedPrice = StoreService.instance.GetLocalizedPrice(storeProductName);
        if (!string.IsNullOrEmpty(localizedPrice))
        {
            _priceText.text = localizedPrice;
            // The button image is optional. When it is unassigned, only the price text changes.
            if (_buyButtonImage != null)
                _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonEnabledIcon.asset;
        }
        else
        {
            _priceText.text = "N/A";
            if (_buyButtonImage != null)
                _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonDisabledIcon.asset;
        }
    }
}
