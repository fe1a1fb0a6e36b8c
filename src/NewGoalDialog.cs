/*
 * Fills a goal announcement with a title, reward icon and requirement text, plus an amount line
 * whose format depends on whether the goal is met.
 */
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewGoalDialog : DialogBase
{
    [SerializeField]
    TextMeshProUGUI _title;

    [SerializeField]
    Image _rewardIcon;

    [SerializeField]
    TextMeshProUGUI _goalText;

    [SerializeField]
    TextMeshProUGUI _amountText;

    public void Setup(GoalTargetData goalTargetData)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);

        _title.text = UILocalizationSettings.main.newGoalDialogTitle.GetLocalized();

        _rewardIcon.sprite = goalTargetData.GetGoalIcon(true);

        _goalText.text = goalTargetData.GetRequirementText();

        double down = 0;
        // GetRequiredAmount returns up and writes down through the ref argument.
        var up = goalTargetData.GetRequiredAmount(ref down);
        // For collect-style goals (cash, liquor or a positive dynamic cash amount), down is forced
        // to 0, so they use the not-met format whenever up is positive.
        if((goalTargetData.cashCollectRequired > 0) || 
           (goalTargetData.liquorCollectRequired > 0) ||
           ((goalTargetData.dynamicCashCollectRequired != null) && (goalTargetData.dynamicCashCollectRequired.Evaluate(null) > 0)))

        {
            down = 0;
        }

        string downText = FormattingUtilities.GetFormattedNumber(down, true, true, 2, true);
        string upText = FormattingUtilities.GetFormattedNumber(up, true, true, 2, true);
        // For example, down 0 and up 500 selects the not-met format, while down 500 and up 500
        // selects the regular one.
        if (down < up)
        {
            _amountText.text = UILocalizationSettings.main.newGoalDialogAmountNotMetFormatting.FormatLocalized(downText, upText);
        }
        else
        {
            _amountText.text = UILocalizationSettings.main.newGoalDialogAmountFormatting.FormatLocalized(downText, upText);
        }

        base.AllowBackButtonDuringPlotPoints(0.25f);
    }
}
