/*
 * Fills one perk row: an icon, the value at the current level, and the next level's value behind
 * an arrow. Both overloads compute the two values for the perk type, mark whether the next one is
 * an improvement, and end with the same rule that shows the arrow and next value only when a
 * comparison is wanted, the item is not fully upgraded, and the value improves. The character
 * overload handles payout, timer reduction, tap power and repeater rewards; the business overload
 * handles payout and timer reduction and writes nothing for tap power. Other types throw
 * NotImplementedException.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePerkItem : MonoBehaviour
{    
    [SerializeField]
    private Image _leftIcon = default;

    [SerializeField]
    private TextMeshProUGUI _currentValue = default;

    [SerializeField]
    private TextMeshProUGUI _nextValue = default;

    [SerializeField]
    private GameObject _arrow = default;

    public void Setup(Character character, UpgradePerkType perkType, bool showCurrentOnly = false)
    {
        // Starts false, so any path that doesn't set it hides the next value.
        bool isNextValueDifferent = false;

        switch (perkType)
        {
            case UpgradePerkType.Payout:
                _leftIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
                var currentMultiplier = character.GetPayoutMultiplier();
                var nextMultiplier = character.GetPayoutMultiplier(character.level + 1);
                _currentValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(currentMultiplier));
                _nextValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(nextMultiplier));
                // Values print as multipliers with an x prefix; the next value counts as different
                // only when strictly larger, e.g. x2 then x2.5 shows the arrow but x2 then x2 does
                // not.
                isNextValueDifferent = nextMultiplier > currentMultiplier;
                break;

            case UpgradePerkType.TimerReduction:
                _leftIcon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
                var currentTimerMultipler = character.GetTimerReductionMultiplier();
                var nextTimerMultiplier = character.GetTimerReductionMultiplier(character.level + 1);
                _currentValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(currentTimerMultipler));
                _nextValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(nextTimerMultiplier));
                isNextValueDifferent = nextTimerMultiplier > currentTimerMultipler;
                break;

            case UpgradePerkType.TapPower:
                _leftIcon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
                var currentTapPowerMultiplier = character.GetTapPowerMultiplier();
                var nextTapPowerMultiplier = character.GetTapPowerMultiplier(character.level + 1);
                _currentValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(currentTapPowerMultiplier));
                _nextValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(nextTapPowerMultiplier));
                isNextValueDifferent = nextTapPowerMultiplier > currentTapPowerMultiplier;
                break;

            case UpgradePerkType.Reward:
                // Rewards apply only to repeater characters; for others this throws.
                var hasReward = RepeaterUtilities.IsCharacterRepeater(character.characterData);
                if(hasReward)
                {
                    var icon = RepeaterUtilities.GetRepeaterRewardIcon(character.characterData, character.level);
                    _leftIcon.sprite = icon;

                    var currentReward = RepeaterUtilities.GetRepeaterReward(character.characterData, character.level);
                    // A missing current reward counts as quantity 0.
                    var currentRewardQuantity = currentReward != null ? currentReward.GetRewardItemQuantity() : 0;
                    _currentValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(currentRewardQuantity));

                    var nextReward = RepeaterUtilities.GetRepeaterReward(character.characterData, character.level + 1);
                    // With no next reward the next text is left unchanged and the flag stays
                    // false, so it is hidden.
                    if (nextReward != null)
                    {
                        var nextRewardQuantity = nextReward != null ? nextReward.GetRewardItemQuantity() : 0;
                        _nextValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(nextRewardQuantity));

                        // The same reward type with a larger quantity, e.g. 5 then 8, a different
                        // type, or no current reward each count as an improvement; the same type
                        // with an equal or smaller quantity does not.
                        var hasIncreasedQuantity = currentReward != null && nextReward.GetType() == currentReward.GetType() && nextRewardQuantity > currentRewardQuantity;
                        // This should be unlikely. For now this will only happen if we are limiting the quantity of smaller packs at larger levels.
                        var hasIncreasedTier = currentReward == null || nextReward.GetType() != currentReward.GetType();
                        isNextValueDifferent = hasIncreasedQuantity || hasIncreasedTier;
                    }
                }
                else
                {
                    throw new System.NotImplementedException();
                }
                
                break;

            default:
                throw new System.NotImplementedException();
        }

        // Shared visibility rule: showCurrentOnly, a fully upgraded character, or no improvement
        // each hide both the arrow and the next value.
        if(showCurrentOnly || character.isFullyUpgraded || !isNextValueDifferent)
        {
            _arrow.SetActive(false);
            _nextValue.gameObject.SetActive(false);
        }
        else
        {
            _arrow.SetActive(true);
            _nextValue.gameObject.SetActive(true);
        }
    }

    public void Setup(Business business, UpgradePerkType perkType, bool showCurrentOnly = false)
    {
        bool isNextValueDifferent = false;

        switch (perkType)
        {
            case UpgradePerkType.Payout:

                // Current values come from the business's properties and next values from upgrade
                // level plus one, e.g. upgrade level 4 compares against level 5.
                var currentMultiplier = business.payoutMultiplier;
                var nextMultiplier = business.GetPayoutMultiplier(business.GetUpgradeLevel() + 1);
                _currentValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(currentMultiplier));
                _nextValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(nextMultiplier));
                isNextValueDifferent = nextMultiplier > currentMultiplier;
                break;

            case UpgradePerkType.TimerReduction:
                _leftIcon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset; 
                var currentTimerMultipler = business.timerReductionMultiplier;
                var nextTimerMultiplier = business.GetTimerReductionMultiplier(business.GetUpgradeLevel() + 1);
                _currentValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(currentTimerMultipler));
                _nextValue.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(nextTimerMultiplier));
                isNextValueDifferent = nextTimerMultiplier > currentTimerMultipler;
                break;

            //Tap Power Not Intended For Businesses yet
            case UpgradePerkType.TapPower:
                // Tap power writes nothing and leaves the flag false, so the row shows only its
                // existing current text.
                break;

            default:
                throw new System.NotImplementedException();
        }

        // Same visibility rule as the character overload, using the business's fully-upgraded
        // state.
        if(showCurrentOnly || business.isFullyUpgraded || !isNextValueDifferent)
        {
            _arrow.SetActive(false);
            _nextValue.gameObject.SetActive(false);
        }
        else
        {
            _arrow.SetActive(true);
            _nextValue.gameObject.SetActive(true);
        }
    }
}
