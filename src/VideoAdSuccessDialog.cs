using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Control for displaying the success message when someone watches a video
/// </summary>
public class VideoAdSuccessDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _profitsDoubledText;

    [SerializeField]
    private TextMeshProUGUI _timerText;

    [SerializeField]
    private TextMeshProUGUI _maximumBonusText;

    [SerializeField]
    private TextMeshProUGUI _okButtontext;

    /// <summary>
    /// Start Method
    /// </summary>
    private void Start()
    {
        // All text elements come from localization data
        _titleText.text = UILocalizationSettings.main.videoAdsSuccessDialogTitle;
        // Shares the "profits doubled" text with the confirm dialog.
        _profitsDoubledText.text = UILocalizationSettings.main.videoAdConfirmDialogProfitsDoubled;
        _maximumBonusText.text = UILocalizationSettings.main.videoAdSuccessDialogMaximumBonus;
        _okButtontext.text = UILocalizationSettings.main.videoAdsSuccessDialogOKButton;

        // Timer text must set manually
        System.TimeSpan maxBonus = DataManager.instance.adMediationConfigurationData.maxBonusTime;
        // "{0:0}" rounds the hours to a whole number. For example, 12 hours shows "12h" and 1.5
        // hours shows "2h".
        _timerText.text = string.Format("{0:0}h", maxBonus.TotalHours);
    }
}
