/*
 * Fills a character's perk panel from pre-built slots, one per upgrade perk type the character
 * reports, each with an icon and an "x" multiplier text. Slots left over are hidden, and the large
 * business icon is set from the character data. Nothing refreshes afterwards, so Setup must be
 * called again whenever the character changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex;

public class CharacterBusinessInfluenceDisplay : MonoBehaviour
{
    /// <summary>
    /// One Inspector slot: a container toggled for visibility, plus its icon and text.
    /// </summary>
    [Serializable]
    class UpgradePerkDisplay
    {
        public GameObject container;
        public Image icon;
        public TextMeshProUGUI textField;
    }

    [SerializeField] Image _businessIcon = null;
    [SerializeField] UpgradePerkDisplay[] _upgradePerkDisplays = null;

    [NonSerialized] private Character _character;

    public void Setup(Character character)
    {
        _character = character;
        
        List<UpgradePerkType> upgradePerkTypes = _character.GetUpgradePerkTypes();

        // Perks beyond the slot count are dropped; with 4 perks and 3 slots, only the first 3
        // show.
        for (int i = 0; i < upgradePerkTypes.Count && i < _upgradePerkDisplays.Length; i++)
        {
            UpgradePerkDisplay display = _upgradePerkDisplays[i];
            display.container.SetActive(true);

            // A perk type other than these three leaves the slot active with whatever icon and
            // text it already had.
            switch (upgradePerkTypes[i])
            {
                case UpgradePerkType.Payout:
                    double cashMultiplier = _character.GetPayoutMultiplier();
                    display.icon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
                    display.textField.text = $"x{FormattingUtilities.GetFormattedMultiplier(cashMultiplier)}";
                    break;

                case UpgradePerkType.TapPower:
                    double tapPowerMultiplier = _character.GetTapPowerMultiplier();
                    display.icon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
                    display.textField.text = $"x{FormattingUtilities.GetFormattedMultiplier(tapPowerMultiplier)}";
                    // Tap power also swaps the business icon, but the check after the loop
                    // overrides it if the character affects all businesses or has a business.
                    _businessIcon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
                    break;

                case UpgradePerkType.TimerReduction:
                    double speedMultiplier = _character.GetTimerReductionMultiplier();
                    display.icon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
                    display.textField.text = $"x{FormattingUtilities.GetFormattedMultiplier(speedMultiplier)}";
                    break;
            }
        }

        // With 1 perk and 3 slots, slots 1 and 2 are hidden.
        if (upgradePerkTypes.Count < _upgradePerkDisplays.Length)
        {
            for (int i = upgradePerkTypes.Count; i < _upgradePerkDisplays.Length; i++)
            {
                _upgradePerkDisplays[i].container.SetActive(false);
            }
        }

        // If neither branch applies, the business icon keeps its earlier sprite.
        if (_character.characterData.affectAllBusinesses)
        {
            _businessIcon.sprite = DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset;
        }
        else if (_character.characterData.upgradeBusinessData != null)
        {
            _businessIcon.sprite = _character.characterData.upgradeBusinessData.iconSprite;
        }
    }
}
