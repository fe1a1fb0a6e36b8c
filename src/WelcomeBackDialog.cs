/*
 * Dialog that reports time away and cash earned, filling its labels from localization settings.
 * Show formats the away time and cash amount, wires the close and confirm buttons, and plays the
 * popup sound; confirm adds a cash-collect sound before closing. On closing, false is passed to
 * the map screen reward tracker's WaitForWelcomeBack.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WelcomeBackDialog : DialogBase
{
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _youWereGoneText;
    [SerializeField] private TextMeshProUGUI _youEarnedText;
    [SerializeField] private TextMeshProUGUI _whileYouWereAwayText;
    [SerializeField] private TextMeshProUGUI _awayTimeText;
    [SerializeField] private TextMeshProUGUI _cashAmountText;
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _confirmButton;

    public void Show(TimeSpan awayTime, double cashAmount)
    {
        _titleText.text = DataManager.instance.uiLocalizationSettings.welcomeBackTitle;
        _youWereGoneText.text = DataManager.instance.uiLocalizationSettings.welcomeBackYouWereGone;
        _youEarnedText.text = DataManager.instance.uiLocalizationSettings.welcomeBackYouEarned;
        _whileYouWereAwayText.text = DataManager.instance.uiLocalizationSettings.welcomeBackWhileYouWereAway;
        ShowAwayTimeText(awayTime);
        ShowCashAmountText(cashAmount);
        // Both buttons end in Close, so OnClosed runs whichever path the player takes.
        _closeButton.onClick.AddListener(Close);
        _confirmButton.onClick.AddListener(Confirm);
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.popupOpen.asset, 1f);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // Runs before the base close handling.
        ScreenManager.instance.mapScreen.goalDisplay.rewardTracker.WaitForWelcomeBack(false);
        base.OnClosed(dialog);
    }

    private void ShowAwayTimeText(TimeSpan awayTime)
    {
        // DateTime.MinValue means no last active time was recorded; in that case the away text
        // stays empty whatever awayTime holds.
        if (UserData.current.currentUserDataProgress.lastActiveTime != DateTime.MinValue)
        {
            _awayTimeText.text = FormattingUtilities.GetFormattedAwayTime(awayTime);
        }
        else
        {
            _awayTimeText.text = string.Empty;
        }
    }

    private void ShowCashAmountText(double cashAmount)
    {
        _cashAmountText.text = FormattingUtilities.GetFormattedNumber(cashAmount, true, true, 2, true, false);
    }

    private void Confirm()
    {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.cashCollect.asset, 1f);
        Close();
    }
}
