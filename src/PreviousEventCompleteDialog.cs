/*
 * Fills the dialog for collecting an earlier event's rewards, using localized titles and the
 * summary state's converted liquor. It builds the event result from the summary's rewards and
 * thresholds.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the display for the Previous Event Complete Dialog.
/// </summary>
public class PreviousEventCompleteDialog : AbstractEventCompleteDialog
{
    /*******************************************************************/
    #region Serialized Members
	/*******************************************************************/


	[Header( "Previous Event Complete Dialog Settings" )]
	[SerializeField] private TextMeshProUGUI _bonusLiquorText = null;

	#endregion Serialized Members

	protected override void UpdateUI()
	{
		var localizedText = DataManager.instance.uiLocalizationSettings;
		_titleText.text = localizedText.collectPreviousRewardsDialogTitle;
		_bonusLiquorText.text = localizedText.collectPreviousRewardsDialogLiquorBonusTitle;
		_collectButtonText.text = localizedText.collectPreviousRewardsDialogButton;

		var convertedLiquor = UserData.current.eventSummaryState.convertedLiquor;
		_eventLiquorCountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber( convertedLiquor, true, true, 2, true ));
		// Both liquor counters show the same converted amount, formatted once.
		_permanentLiquorCountText.text = _eventLiquorCountText.text;
	}

	protected override AbstractEventCompleteDialog.EventResult CreateEventResult()
    {
		// Rewards come from the same summary call that EventController uses when crediting this
		// event.
		var rewards = UserData.current.eventSummaryState.GetCollectedRewardsAtEventEnd();
		// Thresholds are copied into a new list before being passed to the result.
		var thresholds = new List<EventMilestoneList.MilestoneThreshold>( UserData.current.eventSummaryState.GetThresholds() );
		return new AbstractEventCompleteDialog.EventResult(rewards, thresholds);
	}
}
