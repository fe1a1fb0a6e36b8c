/*
 * Shows one perk at level one, taken from either a character or a costume bonus. Both Setup
 * overloads reduce their source to a multiplier, an influence and a business, and Show fills the
 * three UI elements from them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One perk row of the info dialog: the perk's icon, its multiplier at the first level, and the
/// icon of what it boosts.
/// </summary>
public class PerkItem : MonoBehaviour
{
    private const int FIRST_LEVEL = 1;

    [SerializeField]
    private Image _perkIcon;
    [SerializeField]
    private TextMeshProUGUI _valueText;
    [SerializeField]
    private Image _influenceIcon;

    public void Setup(CharacterData characterData, UpgradePerkType perkType)
    {
        // The character's multiplier is read straight from its data at FIRST_LEVEL.
        Show(perkType, characterData.GetMultiplier(perkType, FIRST_LEVEL), characterData.businessInfluence, characterData.upgradeBusinessData);
    }

    public void Setup(CostumeData costumeData, CostumeBonusData bonusData, UpgradePerkType perkType)
    {
        // A costume bonus can hold several perks up to level one; they are combined additively
        // into one perk, and then the multiplier for this type is read.
        UpgradePerk perk = UpgradePerkUtilities.CombineAdditivePerks<UpgradePerk>(bonusData.GetPerksUpToUpgradeLevel(FIRST_LEVEL), true);
        Show(perkType, perk.GetMultiplier(perkType), bonusData.businessInfluence, bonusData.upgradeBusinessData);
    }

    private void Show(UpgradePerkType perkType, double multiplier, BusinessInfluence influence, BusinessData businessData)
    {
        if (_perkIcon != null)
        {
            _perkIcon.sprite = GetPerkIcon(perkType);
        }
        if (_valueText != null)
        {
            // The formatted multiplier is shown with an "x" in front.
            _valueText.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(multiplier));
        }
        if (_influenceIcon != null)
        {
            _influenceIcon.sprite = DataManager.instance.coreConfigurationData.GetInfluenceIcon(influence, businessData);
        }
    }

    private static Sprite GetPerkIcon(UpgradePerkType perkType)
    {
        CoreConfigurationData config = DataManager.instance.coreConfigurationData;
        switch (perkType)
        {
            case UpgradePerkType.TimerReduction:
                return config.timerReductionPerkIcon.asset;
            case UpgradePerkType.TapPower:
                return config.tapPowerPerkIcon.asset;
            case UpgradePerkType.Discount:
                return config.discountPerkIcon.asset;
            default:
                // Any perk type without its own icon shows the cash currency sprite.
                return config.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
        }
    }
}
