/*
 * Fills an info dialog for either a character or a costume. Each Setup overload places the item's
 * info-display prefab into the container, sets name and rarity text, and adds a perk row for each
 * perk that applies at progress level 1. Character perks are checked for four fixed perk types in
 * turn, while costume rows come from each bonus by combining its perks up to level 1 and choosing
 * row types from the bonus's influence and multipliers. Rarity text depends on the current user's
 * content mode.
 */
using UnityEngine;
using TMPro;

public class CharacterInfoDialog : DialogBase
{
    /// <summary>
    /// Progress level at which perks are read, so the dialog shows first-level perks.
    /// </summary>
    private const int PROGRESS_FIRST_LEVEL = 1;

    [SerializeField] private RectTransform _characterContainer;

    [SerializeField] private TextMeshProUGUI _titleText;

    [SerializeField] private TextMeshProUGUI _rarityText;

    [Header("Upgrading")] [SerializeField] private Transform _upgradePerkItemContainer;

    [SerializeField] private GameObject _upgradePerkItemPrefab;

    public void Setup(CharacterData character)
    {
        GameObject display = null;

        display = character.defaultCostume.display.characterInfoPrefab;

        CostumeDisplay.AddAndScalePrefabToTransform(display, _characterContainer.transform, true);

        _titleText.text = character.displayName;
        _rarityText.text = GetRarityText(character.characterRarity);

        DisplayPerks(character);
    }

    public void Setup(CostumeData costume)
    {
        GameObject display = null;

        display = costume.display.characterInfoPrefab;

        CostumeDisplay.AddAndScalePrefabToTransform(display, _characterContainer.transform, true);

        _titleText.text = costume.displayName;
        _rarityText.text = GetRarityText(costume.rarity);

        DisplayPerks(costume);
    }

    private void DisplayPerks(CharacterData character)
    {
        // Rows appear in this fixed order, each only if the character has that perk at level 1.
        TryCreateCharacterPerkItem(character, UpgradePerkType.Payout);
        TryCreateCharacterPerkItem(character, UpgradePerkType.TimerReduction);
        TryCreateCharacterPerkItem(character, UpgradePerkType.Discount);
        TryCreateCharacterPerkItem(character, UpgradePerkType.TapPower);
    }

    private void DisplayPerks(CostumeData costume)
    {
        // A costume bonus can add zero, one or two rows.
        foreach (var bonus in costume.bonuses)
        {
            TryCreateCostumePerkItem(costume, bonus);
        }
    }

    private void TryCreateCostumePerkItem(CostumeData costume, CostumeBonusData bonus)
    {
        // Merges the bonus's perks up to level 1 into one perk whose multipliers decide which rows
        // to add.
        var perk = UpgradePerkUtilities.CombineAdditivePerks<UpgradePerk>(bonus.GetPerksUpToUpgradeLevel(PROGRESS_FIRST_LEVEL), true);

        // Click bonuses produce only a tap-power row and skip the multiplier checks.
        if (bonus.businessInfluence == BusinessInfluence.Click)
        {
            CreateCostumePerkItem(costume, bonus, UpgradePerkType.TapPower);
            return;
        }

        // A multiplier above 1 means the bonus raises payout; a bonus with both multipliers above
        // 1 gets both a payout and a timer row.
        if (perk.payoutMultiplier > 1 || perk.payoutMultiplier > 1)
        {
            CreateCostumePerkItem(costume, bonus, UpgradePerkType.Payout);
        }

        if (perk.speedMultiplier > 1 || perk.speedMultiplier > 1)
        {
            CreateCostumePerkItem(costume, bonus, UpgradePerkType.TimerReduction);
        }
    }

    private void CreateCostumePerkItem(CostumeData costumeData, CostumeBonusData bonusData, UpgradePerkType type)
    {
        GameObject perkItemPrefab = Instantiate(_upgradePerkItemPrefab, _upgradePerkItemContainer);
        PerkItem perkItem = perkItemPrefab.GetComponent<PerkItem>();
        perkItem.Setup(costumeData, bonusData, type);
    }

    private void TryCreateCharacterPerkItem(CharacterData character, UpgradePerkType perkType)
    {
        bool hasPerk = character.HasUpgradePerkAtLevel(perkType, PROGRESS_FIRST_LEVEL);
        if (hasPerk == false)
            return;

        GameObject perkItemPrefab = Instantiate(_upgradePerkItemPrefab, _upgradePerkItemContainer);
        PerkItem perkItem = perkItemPrefab.GetComponent<PerkItem>();
        // A row whose prefab lacks PerkItem stays in the container without being set up.
        if (perkItem != null)
        {
            perkItem.Setup(character, perkType);
        }
    }

    protected string GetRarityText(ItemRarity rarity)
    {
        return GetRarityText(UserData.current.contentMode, rarity);
    }

    protected string GetRarityText(UserData.Content contentMode, ItemRarity rarity)
    {
        // Permanent content uses the per-rarity string; time-limited events show one event label
        // whatever the rarity; None and unknown modes give an empty string.
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return DataManager.instance.uiLocalizationSettings.GetRarityString(rarity);
            case UserData.Content.TimeLimitedEvent:
                return DataManager.instance.eventData.localizationSettings.eventString;
            case UserData.Content.None:
            default:
                return string.Empty;
        }
    }
}
