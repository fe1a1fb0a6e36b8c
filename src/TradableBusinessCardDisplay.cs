/*
 * Business card for a trade dialog. It shows a trade quantity and a localized "you have" label
 * alongside the progress bar.
 */
using UnityEngine;
using TMPro;

public class TradableBusinessCardDisplay : NonInteractableBusinessCardDisplay, ITradableCardDisplay
{
    #region Inspector Data
    [SerializeField]
    private TextMeshProUGUI _quantityText;
    
    [SerializeField]
    private TextMeshProUGUI _youHaveText;
    #endregion

    public override void Setup(IProgressData progressData)
    {
        // The business and its display fields are resolved from the legacy card type before
        // base.Setup runs. The progress mode is then fixed to the progress bar.
        _businessData = DataManager.instance.GetDataFromCardType<BusinessData>(UpgradeableType.Business, progressData.GetLegacyCardType());
        _business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessData);
        _businessIcon.sprite = _businessData.GetDisplayIcon();
        _nameText.text = _businessData.displayName.ToUpper();

        _progressDisplayMode = CardProgressDisplayMode.PROGRESS_BAR;
        base.Setup(progressData);

        Refresh();

        // Hooks the business's upgrade event and the user's liquor and card change events to this
        // card's handlers.
        _business.onUpgraded += HandleBusinessUpgraded;
        UserData.current.onLiquorsChanged += HandleLiquorChanged;
        UserData.current.cards.onCardsChanged += HandleCardsChanged;

        _youHaveText.text = DataManager.instance.uiLocalizationSettings.tradeDialogYouHaveText.GetLocalized();
    }

    public void SetQuantity(double quantity)
    {
        // F0 rounds to whole units, so 12.7 shows "x13".
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
}
