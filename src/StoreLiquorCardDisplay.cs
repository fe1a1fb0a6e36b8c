/*
 * Fills a store card's image, quantity text, price text and currency icon from its data. Setup
 * stores the data and refreshes; the owning screen calls OnScreenEnter to refresh again each time
 * it is shown. With no data set, refreshing and pressing both do nothing. Any unassigned UI field
 * is skipped rather than failing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store card of a liquor pack: its art, the liquor it gives and its price. A press opens the
/// purchase confirmation.
/// </summary>
public class StoreLiquorCardDisplay : MonoBehaviour
{
    #region Inspector Data
    [SerializeField]
    private Image _displayImage;
    [SerializeField]
    private TextMeshProUGUI _quantityText;
    [SerializeField]
    private TextMeshProUGUI _priceText;
    [SerializeField]
    private Image _priceCurrencyIcon;
    #endregion

    private StoreLiquorCardData _cardData;

    public StoreLiquorCardData cardData { get { return _cardData; } }

    public void Setup(StoreLiquorCardData cardData)
    {
        _cardData = cardData;
        Refresh();
    }

    public void OnScreenEnter()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (_cardData == null)
        {
            return;
        }

        if (_displayImage != null)
        {
            _displayImage.sprite = _cardData.displaySprite;
        }
        if (_quantityText != null)
        {
            // Shown as 'x' and the number, so a quantity of 5 reads 'x5'.
            _quantityText.text = string.Format("x{0}", _cardData.liquorRewardQuantity);
        }
        if (_priceText != null)
        {
            _priceText.text = FormattingUtilities.GetFormattedNumber(_cardData.purchasePrice);
        }
        if (_priceCurrencyIcon != null)
        {
            // The icon comes from the core configuration, keyed by the card's purchase currency.
            _priceCurrencyIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_cardData.purchaseCurrency);
        }
    }

    public void OnCardPressed()
    {
        if (_cardData == null)
        {
            return;
        }

        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
        // Copied to a local so the callback sets up the dialog with the data present at press
        // time, even if Setup replaces it before the dialog loads.
        StoreLiquorCardData cardData = _cardData;
        ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("SmallCardDialog", true, false, dialog => dialog.Setup(cardData));
    }
}
