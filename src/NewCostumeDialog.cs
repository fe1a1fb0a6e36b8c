/*
 * Announces a costume. Show looks up the player's costume and its character, then fills the
 * background and title, places a non-interactive card, lists bonus rows and plays a particle
 * burst. Bonus rows appear only when the character is unlocked. Each row shows a bonus multiplier
 * at the current upgrade level and at the next one. OnDestroy removes the Close listener that Show
 * adds to the continue button.
 */
using SoltaVex.Services.AssetManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewCostumeDialog : DialogBase
{
    [SerializeField]
    Image _background;

    [SerializeField]
    TextMeshProUGUI _titleText;

    [SerializeField]
    Transform _cardContainer;

    [SerializeField, WeakReference]
	AssetReferencePrefab _cardPrefab;

    [SerializeField]
    Transform _particlesContainer;

    [SerializeField, WeakReference]
    AssetReferencePrefab _particleBurst;

    [SerializeField]
    Transform _bonusesContainer;

    [SerializeField, WeakReference]
	AssetReferencePrefab _bonusPrefab;

    [SerializeField]
    Button _continueButton;

    Costume _costume;

    CostumeCardDisplay _card;

    CharacterData _characterData;

    public void Show(CostumeData costumeData)
    {
        _costume = UserData.current.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, costumeData);

        _characterData = UserData.current.GetCharacterDataFromCostumeData(costumeData);

        _background.sprite = DataManager.instance.coreConfigurationData.GetPanelBackingForRarity(UpgradeableType.Costume, _costume.GetRarity());

        _titleText.text = DataManager.instance.uiLocalizationSettings.newCostumeDialogTitle.GetLocalized();

        _card = Instantiate(_cardPrefab.asset).GetComponent<CostumeCardDisplay>();
        // Passing false keeps the prefab's local layout instead of its world position when
        // reparenting.
        _card.transform.SetParent(_cardContainer, false);
        _card.Setup(costumeData);

        // Turns off the card's button and badges so it serves only as an illustration.
        _card.cardButton.enabled = false;
        _card.showDetailsButton = false;
        _card.showEquippedBadge = false;
        _card.showNewBadge = false;
        _card.showAffordableBadge = false;

        UpdateBonusDisplays();

        _continueButton.onClick.AddListener(Close);

        AllowBackButtonDuringPlotPoints(1);

        var particleObject = Instantiate(_particleBurst.asset) as GameObject;
        particleObject.transform.SetParent(_particlesContainer, false);
        particleObject.GetComponent<ParticleSystem>().Play();
    }

    void OnDestroy()
    {
        _continueButton.onClick.RemoveListener(Close);
    }

    void UpdateBonusDisplays()
    {
        // Destroy is deferred to the end of the frame, so destroying children here does not
        // disturb the enumeration, and old rows disappear after the new ones are added.
        foreach (Transform child in _bonusesContainer)
        {
            Destroy(child.gameObject);
        }

        if (!_characterData.IsUnlocked())
        {
            _bonusesContainer.gameObject.SetActive(false);
            return;
        }

        _bonusesContainer.gameObject.SetActive(true);

        var currentUpgradeLevel = _costume.GetUpgradeLevel();
        foreach (var role in _costume.costumeData.bonuses)
        {
            // Combines every perk up to the current level, and separately every perk up to the
            // next level, to give the before and after values shown in each row.
            var currentLevelPerk = UpgradePerkUtilities.CombineAdditivePerks(role.GetPerksUpToUpgradeLevel(currentUpgradeLevel), true);
            var nextLevelPerk = UpgradePerkUtilities.CombineAdditivePerks(role.GetPerksUpToUpgradeLevel(currentUpgradeLevel+1), true);

            // Global bonuses always get a tap power row. Other bonuses get a payout row and a
            // speed row only when that multiplier exceeds 1 at either level. For example, payout 1
            // now and 1.5 next shows 1 to 1.5, while 1 and 1 is skipped.
            if (role.businessInfluence == BusinessInfluence.Global)
            {
                CreatePerkItem(role, UpgradePerkType.TapPower, currentLevelPerk.tapPowerMultiplier, nextLevelPerk.tapPowerMultiplier);
            }
            else
            {
                if (currentLevelPerk.payoutMultiplier > 1 || nextLevelPerk.payoutMultiplier > 1)
                {
                    CreatePerkItem(role, UpgradePerkType.Payout, currentLevelPerk.payoutMultiplier, nextLevelPerk.payoutMultiplier);
                }

                if (currentLevelPerk.speedMultiplier > 1 || nextLevelPerk.speedMultiplier > 1)
                {
                    // Speed multipliers are shown with the TimerReduction icon type.
                    CreatePerkItem(role, UpgradePerkType.TimerReduction, currentLevelPerk.speedMultiplier, nextLevelPerk.speedMultiplier);
                }
            }
        }
    }

    void CreatePerkItem(CostumeBonusData bonus, UpgradePerkType perkType, double currentLevelMult, double nextLevelMult)
	{
		var bonusDisplay = Instantiate(_bonusPrefab.asset, _bonusesContainer).GetComponent<CostumePerkItem>();
		bonusDisplay.SetInfluenceIcon(DataManager.instance.coreConfigurationData.GetInfluenceIcon(bonus.businessInfluence, bonus.upgradeBusinessData));
		bonusDisplay.SetInfluenceTypeIcon(perkType);
		bonusDisplay.SetMultipliers(currentLevelMult, nextLevelMult);
	}
}
