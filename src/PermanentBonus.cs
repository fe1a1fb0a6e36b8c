/*
 * Shows a perk multiplier as text prefixed with "x" and plays a Show animation, keeping a callback
 * to run when completion is reported. The business and character overloads pick the multiplier for
 * the perk type and forward to Run(double, Action). Perk types without a case do nothing and leave
 * any earlier callback in place.
 */
using UnityEngine;
using TMPro;

public class PermanentBonus : MonoBehaviour {
    [SerializeField] Animator _animator;
    [SerializeField] TextMeshProUGUI _text;

    /// <summary>
    /// Replaced on each Run, so only the latest caller is notified.
    /// </summary>
    System.Action _completeCallback;

    public void Setup() {
        _animator.SetTrigger("Hidden");
    }

    public void Run(Business business, UpgradePerkType upgradePerkType, System.Action onComplete) {
        switch (upgradePerkType) {
            case UpgradePerkType.Payout:
                // Business perks cover only Payout and TimerReduction, read at the current upgrade
                // level.
                Run(business.GetBusinessPayoutMultiplier(business.GetUpgradeLevel()), onComplete);
                break;
            case UpgradePerkType.TimerReduction:
                Run(business.GetBusinessTimerReductionMultiplier(business.GetUpgradeLevel()), onComplete);
                break;
        }
    }

    public void Run(Character character, UpgradePerkType upgradePerkType, System.Action onComplete) {
        switch (upgradePerkType) {
        case UpgradePerkType.Payout:
            Run(character.GetPayoutMultiplier(), onComplete);
            break;
        case UpgradePerkType.TimerReduction:
            Run(character.GetTimerReductionMultiplier(), onComplete);
            break;
        case UpgradePerkType.Discount:
            Run(character.GetDiscountMultiplier(), onComplete);
            break;
        case UpgradePerkType.TapPower:
            Run(character.GetTapPowerMultiplier(), onComplete);
            break;
        }
    }

    public void Run(double multiplier, System.Action onComplete) {
        float units = (int)multiplier;
        if (multiplier != units) {
            _text.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier,
                    true, true, 0, true, false);
        }
        else {
            _text.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier,
                    true, true, 0, true, false);
        }

        _completeCallback = onComplete;
        _animator.SetTrigger("Show");
    }

    /// <summary>
    /// Runs the callback stored by the last Run without clearing it, so a second call runs it
    /// again; nothing happens before any Run.
    /// </summary>
    public void HandleAnimationComplete() {
        if (_completeCallback != null) {
            _completeCallback();
        }
    }
}
