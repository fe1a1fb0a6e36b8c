/*
 * Shows the result of a time skip and pays it out. Setup stores the card, payout and currency
 * offset group and fills in the texts. Pressing OK or back launches a cash loot burst from the OK
 * button and closes the dialog. When the burst completes, the offset for the stored group is
 * cleared.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeSkipCompleteDialog : DialogBase
{
    [SerializeField] private Image _backdrop;
    [SerializeField] private TextMeshProUGUI _timeSkipText;
    [SerializeField] private TextMeshProUGUI _payoutText;
    [SerializeField] private TextMeshProUGUI _okButtonText;

    [SerializeField] private GameObject _okButton;

    private TimeSkipCardData _timeSkipData;
    private double _payout;

    private int _currencyOffsetGroupId;

	public void Setup(TimeSkipCardData timeSkipData, double payout, int currencyOffsetGroupId = -1)
	{
		_timeSkipData = timeSkipData;
		_payout = payout;
        _currencyOffsetGroupId = currencyOffsetGroupId;

		// Whole multiples of a day above 24 hours are shown in days, so 48 gives "2". Lengths of
		// exactly 24 or 30 fail the check and are shown in hours.
		if(_timeSkipData.timeSkipRewardLength > 24 && (_timeSkipData.timeSkipRewardLength % 24 <= 0))
			_timeSkipText.text = string.Format(UILocalizationSettings.main.timeSkipCompleteDaysDialogText.GetLocalized(), (_timeSkipData.timeSkipRewardLength / 24).ToString());
		else
			_timeSkipText.text = string.Format(UILocalizationSettings.main.timeSkipCompleteHoursDialogText.GetLocalized(), _timeSkipData.timeSkipRewardLength.ToString());

		_payoutText.text = FormattingUtilities.GetFormattedNumber(_payout, true, true,2, true, false);
        _okButtonText.text = UILocalizationSettings.main.timeSkipCompleteButtonText.GetLocalized();

        AllowBackButtonDuringPlotPoints(0.25f);
    }

    protected override void HandleBackButtonPressed()
    {
        HandleOkPressed();
    }

    public void HandleOkPressed()
	{   
		LootExplosion.Explode(
			LootType.cash, 
			_payout, 
			new LootExplosion.SpawnParameters(_okButton.transform.position),
            mentorParameters: new LootExplosion.MentorParameters(false, string.Empty, string.Empty),
            offsetParameters: new LootExplosion.OffsetParameters(true, _currencyOffsetGroupId),
            complete: HandleCashExplodeComplete
		);
		
		// Close runs right after the burst starts, so HandleCashExplodeComplete fires later and
		// reads the group id kept in the field.
		Close();
	}

    private void HandleCashExplodeComplete()
    {
        UserData.current.ClearCurrencyOffset(_currencyOffsetGroupId);
    }
}
