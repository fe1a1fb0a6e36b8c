/*
 * Store entry for one seasonal crate. Setup stores the crate data and the purchase callback, sets
 * the price label and currency icon, and enables the buy button only when the player's balance
 * covers the price. Pressing buy removes the price in the matching currency and then reports the
 * purchased crate through the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoreDialogCrate : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField]
    Image _icon;
    [SerializeField]
    Button _buyButton;
    [SerializeField]
    Image _buyButtonIcon;
    [SerializeField]
    TextMeshProUGUI _buyButtonText;
    [SerializeField]
    Sprite _cashIconSprite;
    [SerializeField]
    Sprite _hashCoinsIconSprite;
    #endregion // Serialized Fields


    #region Private Fields
    SeasonData.SeasonalStoreCrateData _seasonalCrateData;
    System.Action<CrateData> _onCratePurchased;
    #endregion // Private Fields


    #region Public Methods
    public void Setup(SeasonData.SeasonalStoreCrateData seasonalCrateData, System.Action<CrateData> onCratePurchased)
    {
        _seasonalCrateData = seasonalCrateData;
        _onCratePurchased = onCratePurchased;
        // Only cash and hash coins are handled; for any other currency, the icon and the button
        // state keep whatever they had before.
        if (_seasonalCrateData.purchaseCurrency == UserData.Currency.Cash)
        {
            _buyButtonIcon.sprite = _cashIconSprite;
            // For example, a price of 500 with 450 cash disables the button, and 500 cash enables
            // it.
            _buyButton.interactable = UserData.current.cash >= seasonalCrateData.purchasePrice;
        }
        else if (_seasonalCrateData.purchaseCurrency == UserData.Currency.HashCoins)
        {
            _buyButtonIcon.sprite = _hashCoinsIconSprite;
            _buyButton.interactable = UserData.current.hashCoins >= seasonalCrateData.purchasePrice;
        }
        _buyButtonText.text = FormattingUtilities.GetFormattedNumber(seasonalCrateData.purchasePrice, true, true);
    }

    public void Cleanup()
    {
        _seasonalCrateData = null;
    }

    /// <summary>
    /// Uses the data stored by Setup; after Cleanup that data is null.
    /// </summary>
    public void HandleBuyButtonPressed()
    {
        if (_seasonalCrateData.purchaseCurrency == UserData.Currency.Cash)
        {
            UserData.current.RemoveCurrency(UserData.Currency.Cash, _seasonalCrateData.purchasePrice, true, "Store", _seasonalCrateData.crateData.name, "", "", "");
        }
        else if (_seasonalCrateData.purchaseCurrency == UserData.Currency.HashCoins)
        {
            UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _seasonalCrateData.purchasePrice, true, "Store", _seasonalCrateData.crateData.name, "", "", "");
        }
        // The callback runs after the currency is removed and receives the crate data of this
        // entry.
        _onCratePurchased?.Invoke(_seasonalCrateData.crateData);
    }
    #endregion // Public Methods
}
