/*
 * Renders a single goal slot: its title, icons, progress bar with "current/required" text, and a
 * claim button once the goal can be claimed. Setup stores the goal data and Refresh redraws from
 * it. Cleanup empties the slot, after which SetState and Refresh do nothing. Pressing claim opens
 * a GoalClaimedDialog, and closing that dialog refreshes the slot again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex.Services.Mentor;

public class GoalDisplayItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private Image _goalIcon;
    [SerializeField] private Image _rewardIcon;
    [SerializeField] private Image _unclaimedGoalBacking;
    [SerializeField] private ProgressBar _progressBar;
    [SerializeField] private TextMeshProUGUI _progressText;
    [SerializeField] private GameObject _claimButton;
    [SerializeField] private Image _claimButtonRewardIcon;
    [SerializeField] private Animator _animator;
    public ProgressBar progressBar {get { return _progressBar; } }
    public TextMeshProUGUI progressText {get { return _progressText; } }
    public GameObject claimButton { get { return _claimButton; } }

    private GoalTargetData _goalTargetData;
    public GoalTargetData goalTargetData { get { return _goalTargetData; } }
    
    /// <summary>
    /// Also sets the opened or closed animation state from UserData.current.goalsOpen before
    /// drawing progress.
    /// </summary>
    public void Setup(GoalTargetData goalTargetData)
    {
        _goalTargetData = goalTargetData;
        _titleText.text = _goalTargetData.GetRequirementText();
        _goalIcon.sprite = _goalTargetData.GetGoalIcon(false);

        SetState(UserData.current.goalsOpen ? "Opened" : "Closed");

        Refresh();
    }

    public void Cleanup()
    {
        _goalTargetData = null;
    }

    /// <summary>
    /// The isReady bool is set before the trigger fires, so the transition the trigger starts sees
    /// the current claimable state.
    /// </summary>
    public void SetState(string state)
    {
        if(_goalTargetData != null)
        {
            _animator.SetBool("isReady", _goalTargetData.CanClaimGoal());
            _animator.SetTrigger(state);
        }
    }

    /// <summary>
    /// A claimable goal swaps the progress bar and goal icon for an interactable claim button
    /// carrying the reward icon. Otherwise the progress view is shown and the claim button is
    /// hidden.
    /// </summary>
    public void Refresh()
    {
        if (_goalTargetData == null)
        {
            return;
        }

        bool isComplete = _goalTargetData.CanClaimGoal();
        _animator.SetBool("isReady", isComplete);

        if (isComplete)
        {
            _progressBar.gameObject.SetActive(false);
            _goalIcon.gameObject.SetActive(false);

            _claimButton.gameObject.SetActive(true);
            _claimButton.GetComponent<Button>().interactable = true;
            _unclaimedGoalBacking.GetComponent<Image>().enabled = false;
            _rewardIcon.gameObject.SetActive(false);
            _claimButtonRewardIcon.sprite = _goalTargetData.GetRewardIcon();
        }
        else
        {
            _unclaimedGoalBacking.GetComponent<Image>().enabled = true;
            _rewardIcon.sprite = _goalTargetData.GetRewardIcon();
            _goalIcon.gameObject.SetActive(true);
            _rewardIcon.gameObject.SetActive(true);
            _progressBar.gameObject.SetActive(true);

            _claimButton.gameObject.SetActive(false);

            double currentAmount = 0;
            double requiredAmount = _goalTargetData.GetRequiredAmount(ref currentAmount);

            // The ratio is computed from the amounts the goal data reports. GetRequiredAmount
            // fills currentAmount through the ref argument.
            _progressBar.progress = (float)(currentAmount / requiredAmount);
            int currentDecimals = 0;
            int totalDecimals = 0;
            
            // Amounts above 10000 get one decimal. For example, current 12000 with required 9000
            // gives 1 and 0 decimals respectively.
            if (currentAmount > 10000)
            {
                currentDecimals = 1;
            }
            
            if (requiredAmount > 10000)
            {
                totalDecimals = 1;
            }
            
            var formattedCurrentAmount = FormattingUtilities.GetFormattedNumber(currentAmount, true, true, currentDecimals);
            var formattedRequiredAmount = FormattingUtilities.GetFormattedNumber(requiredAmount, true, true, totalDecimals);
            
            // If two different large amounts format to the same text, the alternate format is
            // tried first. If that still collides, both are formatted again with two decimals.
            if (requiredAmount > 10000 && formattedCurrentAmount == formattedRequiredAmount)
            {
                //we don't want to show like a whole number  107.6k to 107.4k instead of 107k to 107k
                var betterFormattedCurrentAmount = FormattingUtilities.GetFormattedNumber(currentAmount, true, false, currentDecimals);
                var betterFormattedRequiredAmount = FormattingUtilities.GetFormattedNumber(requiredAmount, true, false, totalDecimals);
                if (betterFormattedCurrentAmount == betterFormattedRequiredAmount)
                {
                    currentDecimals = 2;
                    totalDecimals = 2;
                    formattedCurrentAmount = FormattingUtilities.GetFormattedNumber(currentAmount, true, true, currentDecimals);
                    formattedRequiredAmount = FormattingUtilities.GetFormattedNumber(requiredAmount, true, true, totalDecimals);
                }
            }
            
            _progressText.SetText(formattedCurrentAmount + "/" + formattedRequiredAmount);
        }
    }


    /// <summary>
    /// The button is disabled first so repeated taps cannot open several dialogs. It is re-enabled
    /// here only when there is no goal. When there is a goal, the dialog's close handler calls
    /// Refresh, which turns the button back on if the goal is still claimable.
    /// </summary>
    public void HandleClaimButtonPressed()
    {
        _claimButton.GetComponent<Button>().interactable = false;

        if (_goalTargetData != null)
        {

            // Running breakpoint sequences on the map screen are interrupted before the claim
            // dialog is shown.
            if (ScreenManager.instance.mapScreen.GetBreakpointSequenceCount() > 0)
            {
                ScreenManager.instance.mapScreen.InterruptBreakpointSequences();
            }

            ScreenManager.instance.ShowDialogAsync<GoalClaimedDialog>("GoalClaimedDialog", true, false,
                delegate (GoalClaimedDialog dialog)
                {
                    dialog.Setup(_goalTargetData);
                    dialog.onClosed += delegate (DialogBase closedDialog)
                    {
                        Refresh();
                    };
                });
        }
        else if (_claimButton != null)
        {
            _claimButton.GetComponent<Button>().interactable = true;
        }
    }

}
