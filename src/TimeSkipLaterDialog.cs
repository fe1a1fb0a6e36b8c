/*
 * First step of a two-dialog time-skip sequence. Setup stores the card, payout and offset group
 * and shows the skip icon and length. OK or back closes this dialog and opens
 * TimeSkipCompleteDialog with the same three values. On closing, it switches to the map screen
 * under a black overlay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeSkipLaterDialog : DialogBase
{
    [SerializeField] private Image _backdrop;
    [SerializeField] private Image _skipIcon;
    [SerializeField] private TextMeshProUGUI _timeSkipText;

    private TimeSkipCardData _timeSkipData;
    private double _payout;

    private int _currencyOffsetGroupId;

    private void Start()
    {
        AllowBackButtonDuringPlotPoints(0.25f);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        ScreenManager.instance.ShowScreen(ScreenID.Map);
        ScreenManager.instance.ShowOverlay(Color.black, 1);
        // The overlay stays up only when the current season has an intro plot point sequence;
        // otherwise the flag is reset before base.OnClosed runs.
        ScreenManager.instance.keepOverlayActive = true;

        if(SeasonService.instance.currentSeasonData.introPlotPointSequenceData == null)
        {
            ScreenManager.instance.keepOverlayActive = false;
        }

        base.OnClosed(dialog);
    }

    public void Setup(TimeSkipCardData timeSkipData, double payout, int currencyOffsetGroupId = -1)
	{
        _timeSkipData = timeSkipData;
        _payout = payout;
        _currencyOffsetGroupId = currencyOffsetGroupId;

		_skipIcon.sprite = _timeSkipData.displaySprite;

		// Same rule as the completion dialog: a length above 24 that divides evenly by 24 is shown
		// in days, so 72 gives "3", and anything else is shown in hours.
		if(_timeSkipData.timeSkipRewardLength > 24 && (_timeSkipData.timeSkipRewardLength % 24 <= 0))
			_timeSkipText.text = string.Format(UILocalizationSettings.main.timeSkipDaysLaterDialogText.GetLocalized(), (_timeSkipData.timeSkipRewardLength / 24).ToString());
		else
			_timeSkipText.text = string.Format(UILocalizationSettings.main.timeSkipHoursLaterDialogText.GetLocalized(), _timeSkipData.timeSkipRewardLength.ToString());        
	}

    protected override void HandleBackButtonPressed()
    {
        HandleOkPressed();
    }

    public void HandleOkPressed()
	{
        Close();

        ScreenManager.instance.ShowDialogAsync<TimeSkipCompleteDialog>("TimeSkipCompleteDialog", true, false, delegate (TimeSkipCompleteDialog dialog)
        {
            dialog.Setup(_timeSkipData, _payout, _currencyOffsetGroupId);
        });
    }
}
