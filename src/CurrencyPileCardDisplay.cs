/*
 * Shows one currency reward as a pile with an "x" quantity, and can later add a bonus figure
 * beside that quantity.
 */
using UnityEngine;
using TMPro;

public class CurrencyPileCardDisplay : CurrencyCardDisplay
{
	#region Inspector Data
    [SerializeField]
    protected TextMeshProUGUI _quantityText;
    
    [SerializeField]
    protected TextMeshProUGUI _cardBonus;
    #endregion
    
    /// <summary>
    /// Kept from Setup so that RenderBonus can rebuild the base quantity text.
    /// </summary>
    private double _amount;
    private UserData.Currency _currencyType;

    public void Setup(UserData.Currency currencyType, double amount, UserData.Content contentMode)
    {
        base.Setup(contentMode);
        _amount = amount;
        _currencyType = currencyType;
        _titleText.text = DataManager.instance.uiLocalizationSettings.GetCurrencyString(currencyType, contentMode).ToUpper();
        _quantityText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(amount, true, true, 2, true, false));
        // Cleared so that a bonus from an earlier use of this card is not left showing.
        _cardBonus.text = string.Empty;
        _currencyIconImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currencyType, contentMode);
        _cardBackingImage.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForCurrency(currencyType, contentMode);
    }

    public void RenderBonus(int bonus)
    {
        string originalText = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(_amount, true, true, 2, true, false));
        string bonusText = string.Format(" +{0}", bonus);
        // Both texts hold the full string, with one part wrapped in a TextMeshPro colour tag whose
        // alpha is zero. This text shows the quantity and hides the bonus, while _cardBonus hides
        // the quantity and shows the bonus, so the two visible parts sit where they would in one
        // line. With bonus 5, " +5" is visible only in _cardBonus.
        _quantityText.text = originalText + "<#00000000>" + bonusText + "</color>";
        _cardBonus.text = "<#00000000>" + originalText + "</color>" + bonusText;
    }
}
