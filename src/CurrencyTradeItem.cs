/*
 * Fills one currency row of a trade or reward view with the currency's localized name, its icon
 * and the traded amount. Outside reward view it also shows how much of that currency the player
 * holds; reward view hides that bar and label instead.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CurrencyTradeItem : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private Image _icon;
    [SerializeField] private TextMeshProUGUI _givesAmount;
    [SerializeField] private TextMeshProUGUI _youHaveLabel;
    [SerializeField] private Image _smallIcon;
    [SerializeField] private TextMeshProUGUI _youHaveAmount;
    [SerializeField] private GameObject _youHaveBar;
    #endregion // Serialized Fields

    #region Public Methods
    public void Setup(UserData.Currency currency, double amount, bool isRewardView = false)
    {
        _title.text = UILocalizationSettings.main.GetCurrencyString(currency);
        _icon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);
        // The small icon in the "you have" bar uses the same sprite lookup as the main icon.
        _smallIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);
        _givesAmount.text = FormattingUtilities.GetFormattedNumber(amount, true, true);

        if (isRewardView)
        {
            _youHaveBar.SetActive(false);
            _youHaveLabel.gameObject.SetActive(false);
        }
        else
        {
            _youHaveLabel.text = UILocalizationSettings.main.tradeDialogYouHaveText.GetLocalized();
            // The held amount is read from the current user data when Setup runs and is not
            // updated if the balance changes afterwards.
            _youHaveAmount.text =
                FormattingUtilities.GetFormattedNumber(UserData.current.GetCurrencyQuantity(currency), true, true);
        }
    }
    #endregion // Public Methods
}
