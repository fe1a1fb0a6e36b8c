using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Dialog asking the player to confirm watching another video ad while a bonus is running.
/// </summary>
public class VideoAdWithBonusConfirmDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _profitsDoubledText;

    [SerializeField]
    private TextMeshProUGUI _timerText;

    [SerializeField]
    private TextMeshProUGUI _watchAnotherVideoText;

    [SerializeField]
    private TextMeshProUGUI _watchButtonText;

    [SerializeField]
    private Slider _durationSlider;

    //--- Callback actions ---//

    private Action _onVideoStarted;
    private Action _onClosed;

    //--- Initialization ---//

    /// <summary>
    /// Initializes the dialog with given callbacks.
    /// There should be strings already filled in the UILocalizationSettings
    /// </summary>
    /// <param name="onVideoStarted"> Action to perform when the play button is pressed. </param>
    /// <param name="onClosed"> Action to perform when the close button is pressed. </param>
    public void Initialize(Action onVideoStarted, Action onClosed = null)
    {
        // Calling Initialize again replaces both callbacks. onClosed may be left null.
        _onVideoStarted = onVideoStarted;
        _onClosed = onClosed;

        string strTemplate = UILocalizationSettings.main.videoAdConfirmDialogTitle.GetLocalized();
        string cashName = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Cash);
        _titleText.text = string.Format(strTemplate, cashName);

        _profitsDoubledText.text = UILocalizationSettings.main.videoAdConfirmDialogProfitsDoubled;
        _watchAnotherVideoText.text = UILocalizationSettings.main.videoAdConfirmDialogWatchAnother;
        _watchButtonText.text = UILocalizationSettings.main.videoAdConfirmDialogAddHours;

        // Every Initialize call starts another timer loop. The loops stop only when this object is
        // disabled or destroyed.
        StartCoroutine(UpdateTimerCoroutine());
    }

    private IEnumerator UpdateTimerCoroutine()
    {
        // The maximum is read once and is the denominator for the slider's fill fraction.
        TimeSpan max = DataManager.instance.adMediationConfigurationData.maxBonusTime;

        while (true)
        {
            TimeSpan remaining = DataManager.instance.adBonusData.GetRemainingTime();

            _timerText.text = FormattingUtilities.GetFormattedFriendlyTime(remaining); 
            // For example, 3 hours left of a 4 hour maximum gives 0.75. The Slider clamps values
            // outside its range, such as a negative remainder after expiry.
            _durationSlider.value = Convert.ToSingle(remaining.TotalSeconds / max.TotalSeconds);
            // WaitForSeconds runs on scaled time, so the refresh pauses while Time.timeScale is
            // zero.
            yield return new WaitForSeconds(1);
        }
    }

    //--- Event Handlers ---//

    /// <summary>
    /// Handle the close button being pressed.
    /// </summary>
    public override void HandleCloseButtonPress()
    {
        if (_onClosed != null)
        {
            _onClosed();
        }

        base.HandleCloseButtonPress();
    }

    /// <summary>
    /// Handle the watch button being pressed.
    /// </summary>
    public void HandleWatchButtonPressed()
    {
        // The start callback runs before Close, while the dialog is still open.
        if (_onVideoStarted != null)
        {
            _onVideoStarted();
        }

        Close();
    }
}
