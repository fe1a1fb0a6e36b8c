/*
 * Character card for a trade dialog. It is non-interactive and has a progress bar, a localized
 * "you have" label and a quantity set from outside.
 */
using UnityEngine;
using TMPro;

public class TradableCharacterCardDisplay : NonInteractableCharacterCardDisplay, ITradableCardDisplay
{
    #region Inspector Data
    [SerializeField]
    private TextMeshProUGUI _quantityText;
    
    [SerializeField]
    private TextMeshProUGUI _youHaveText;
    #endregion

    public override void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        base.Setup(progressData, progressDisplayMode);

        _youHaveText.text = DataManager.instance.uiLocalizationSettings.tradeDialogYouHaveText.GetLocalized();
    }
    
    public override void Setup(IProgressData progressData)
    {
        // The one-argument form always uses the progress-bar mode and goes through the override
        // above, so the label is also set.
        Setup(progressData, CardProgressDisplayMode.PROGRESS_BAR);
    }

    #region ITradableCardDisplay
    public void SetQuantity(double quantity)
    {
        // Rounded to a whole number, so 3.2 shows "x3".
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
    #endregion
}
