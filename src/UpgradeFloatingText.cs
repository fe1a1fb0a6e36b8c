/*
 * Floating text that shows a perk's new multiplier, its previous one when an old-text field is
 * assigned, and a perk icon. It then plays a Show animation and keeps a callback for when the
 * animation completes. The business and character overloads read current and previous values for
 * the perk type and forward to the general Run; types without a case do nothing.
 * UpgradeFloatingTextBehaviour calls HandleAnimationComplete when the animator state exits.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeFloatingText : MonoBehaviour {
    [SerializeField] Animator _animator;
    [SerializeField] Image _icon;
    [SerializeField] TextMeshProUGUI _text;
    [SerializeField] TextMeshProUGUI _oldText;

    bool _permanentDisplayDone;

    System.Action _completeCallback;

    // This is a hack to prevent the StateMachine's OnExit from being called on all displays
    // Also see Bug: C0NTENT-9384
    public bool permanentDisplayDone { get { return _permanentDisplayDone; } set { _permanentDisplayDone = value; } }

    public void Setup() {
        _animator.SetTrigger("Hide");
    }

    public void Run(Business business, UpgradePerkType upgradePerkType, System.Action onComplete) {
        switch (upgradePerkType) {
            case UpgradePerkType.Payout:
                // Business values come from the current upgrade level and the level below; at
                // level 3, for example, the new text uses level 3 and the old text uses level 2.
                Run(upgradePerkType, business.GetBusinessPayoutMultiplier(business.GetUpgradeLevel()), business.GetBusinessPayoutMultiplier(business.GetUpgradeLevel() - 1), onComplete);
                break;
            case UpgradePerkType.TimerReduction:
                Run(upgradePerkType, business.GetBusinessTimerReductionMultiplier(business.GetUpgradeLevel()), business.GetBusinessTimerReductionMultiplier(business.GetUpgradeLevel() - 1), onComplete);
                break;
        }
    }

    public void Run(Character character, UpgradePerkType upgradePerkType, System.Action onComplete) {
        switch(upgradePerkType) {
            case UpgradePerkType.Payout:
                Run(upgradePerkType, character.GetPayoutMultiplier(), character.GetPreviousPayoutMultiplier(), onComplete);
                break;
            case UpgradePerkType.TimerReduction:
                Run(upgradePerkType, character.GetTimerReductionMultiplier(), character.GetPreviousTimerReductionMultiplier(), onComplete);
                break;
            case UpgradePerkType.Discount:
                Run(upgradePerkType, character.GetDiscountMultiplier(), character.GetDiscountMultiplier(), onComplete);
                break;
            case UpgradePerkType.TapPower:
                Run(upgradePerkType, character.GetTapPowerMultiplier(), character.GetPreviousTapPowerMultiplier(), onComplete);
                break;
        }
    }

    /// <summary>
    /// Both texts use GetFormattedMultiplier with an "x" prefix; the old text is skipped when not
    /// assigned.
    /// </summary>
    public void Run(UpgradePerkType upgradePerkType, double multiplier, double oldMultiplier, System.Action onComplete) {
        _text.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(multiplier));
        if (null != _oldText) {
            _oldText.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(oldMultiplier));
        }

        switch (upgradePerkType) {
            case UpgradePerkType.Payout:
                // Payout shows the cash currency sprite; other perks read fixed icons from core
                // configuration, and unlisted types keep the previous sprite.
                _icon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
                break;
            case UpgradePerkType.TimerReduction:
                _icon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
                break;
            case UpgradePerkType.Discount:
                _icon.sprite = DataManager.instance.coreConfigurationData.discountPerkIcon.asset;
                break;
            case UpgradePerkType.TapPower:
                _icon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
                break;
        }

        // Overwritten by every Run and not cleared after it fires, so each animation completion
        // runs it again.
        _completeCallback = onComplete;
        _animator.SetTrigger("Show");

    }

    public void HandleAnimationComplete() {
        if (_completeCallback != null) {
            _completeCallback();
        }
    }
}
