/*
 * Provides the event's final summary to the complete dialog. It shows the event liquor balance and
 * its converted permanent amount, and builds the event result from the summary state's collected
 * rewards and milestone thresholds.
 */
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;

public class EventCompleteDialog : AbstractEventCompleteDialog 
{
    protected override void UpdateUI()
    {
        EventLocalizationSettings localizationSettings = DataManager.instance.eventData.localizationSettings;
        
        _titleText.text = localizationSettings.displayName;
        _collectButtonText.text = localizationSettings.collectRewards;
        
        double eventLiquor = UserData.current.eventSummaryState.liquor;
        // The permanent count is derived from the event liquor balance through the event data's
        // conversion.
        double permanentLiquorCount = DataManager.instance.eventData.ConvertEventLiquorToPermanentLiquor(eventLiquor);
        // Both counts get an "x" prefix in front of the formatted number.
        _eventLiquorCountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(eventLiquor, true, true, 2, true, false));
        _permanentLiquorCountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(permanentLiquorCount, true, true, 2, true, false)); ;
    }

    protected override EventResult CreateEventResult()
    {
        List<CrateItemDataBase> unlockedRewards = new List<CrateItemDataBase>();
        List<EventMilestoneList.MilestoneThreshold> milestoneThresholds = new List<EventMilestoneList.MilestoneThreshold>();
        
        EventSummaryState eventSummaryState = UserData.current.eventSummaryState;
        unlockedRewards = UserData.current.eventSummaryState.GetCollectedRewardsAtEventEnd();
        // The thresholds are copied into a new list, so the dialog does not iterate the summary's
        // own list object.
        milestoneThresholds = new List<EventMilestoneList.MilestoneThreshold>(UserData.current.eventSummaryState.milestoneList.thresholds);

        return new EventResult(unlockedRewards, milestoneThresholds);
    }
}
