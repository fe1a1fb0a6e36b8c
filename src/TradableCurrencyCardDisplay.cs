/*
 * Currency card for a trade dialog. It picks the currency the trade involves, fills the title,
 * icon and backing, and shows how much of that currency the player already has. Setup does not
 * call the base Setup, which is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TradableCurrencyCardDisplay : CurrencyCardDisplay, ITradableCardDisplay
{
    #region Inspector Data
    [SerializeField]
    private TextMeshProUGUI _quantityText;
    
    [SerializeField]
    private TextMeshProUGUI _youHaveQuantityText;
    
    [SerializeField]
    private TextMeshProUGUI _youHaveText;
    
    [SerializeField]
    private Image _smallCurrencyIcon;
    #endregion
    
    public override void Setup(IProgressData progressData)
    {
        TradeData tradeData = progressData as TradeData;
        UserData.Currency currency;

        // The given currency is shown when the trade gives one; otherwise the taken currency is
        // shown.
        if(tradeData.GivesCurrency())
        {
            currency = tradeData.givesCurrency;
        }
        else
        {
            currency = tradeData.takesCurrency;
        }

        _titleText.text = DataManager.instance.uiLocalizationSettings.GetCurrencyString(currency).ToUpper();
        _currencyIconImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);
        _cardBackingImage.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForCurrency(currency);

        // Copies the large icon's sprite, so this line must come after the assignment above.
        _smallCurrencyIcon.sprite = _currencyIconImage.sprite;
        _youHaveText.text = DataManager.instance.uiLocalizationSettings.tradeDialogYouHaveText.GetLocalized();

        // Reads the player's balance once, during setup; nothing in this class updates it
        // afterwards.
        _youHaveQuantityText.text = FormattingUtilities.GetFormattedNumber(UserData.current.GetCurrencyQuantity(currency), true, true, 3, true, false);
    }
    
    #region ITradableCardDisplay
    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
    #endregion
}
