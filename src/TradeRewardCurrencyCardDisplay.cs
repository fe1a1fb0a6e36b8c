/*
 * Reward-side currency card for trades. It shows the trade's currency, with an optional
 * per-currency text colour taken from an inspector list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class TradeRewardCurrencyCardDisplay : CurrencyCardDisplay, ITradableCardDisplay
{
    #region Inspector Data
    [SerializeField]
    private TextMeshProUGUI _quantityText;
    
    [SerializeField]
    private List<CurrencyColor> _currencyColors = new List<CurrencyColor>();
    #endregion
    
    public override void Setup(IProgressData progressData)
    {
        UserData.Currency currency;
        TradeData tradeData = progressData as TradeData;
        
        // Uses the given currency if the trade gives one, otherwise the taken one.
        if(tradeData.GivesCurrency())
        {
            currency = tradeData.givesCurrency;
        }
        else
        {
            currency = tradeData.takesCurrency;
        }

        _titleText.text = DataManager.instance.uiLocalizationSettings.GetCurrencyString(currency).ToUpper();

        // Find returns the first entry for this currency, or null when the list has none.
        CurrencyColor currencyColor = _currencyColors.Find(color => color.currency == currency);

        // With no matching entry, both texts keep their prefab colours.
        if (currencyColor != null)
        {
            _titleText.color = currencyColor.color;
            _quantityText.color = currencyColor.color;
        }

        _currencyIconImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);
        _cardBackingImage.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForCurrency(currency);
    }

    #region ITradableCardDisplay
    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
    #endregion
}
