using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.GenericStore;

/// <summary>
/// A character the player owns: its level, raised with cards, liquor and cash, the costume it wears
/// and, for repeaters, when its collect timer started. Its multipliers come from the perks of its
/// CharacterData levels; the tap bonuses of its costumes are counted apart.
/// </summary>
public class Character : GSObject, IUpgradeable
{
    private const string DATA_NAME_KEY = "characterDataName";
    private const string LEVEL_KEY = "level";
    private const string EQUIPPED_COSTUME_KEY = "equippedCostume";
    private const string REPEATER_START_KEY = "repeaterStartTimeUtc";

    [NonSerialized]
    private CharacterData _characterDataCache;

    public event Action<IUpgradeable> onUpgraded;

    public Character()
    {
    }

    public Character(CharacterData characterData)
    {
        _characterDataCache = characterData;
        characterDataName = characterData.name;
    }

    #region state

    public string characterDataName
    {
        get { return GetProperty<string>(string.Empty, DATA_NAME_KEY); }
        private set { SetProperty(value, DATA_NAME_KEY); }
    }

    /// <summary>
    /// Looked up by asset name once the data lists are loaded, then kept.
    /// </summary>
    public CharacterData characterData
    {
        get
        {
            if (_characterDataCache == null && !string.IsNullOrEmpty(characterDataName))
            {
                _characterDataCache = DataManager.instance.GetDataFromAssetName<CharacterData>(UpgradeableType.Character, characterDataName);
            }
            return _characterDataCache;
        }
    }

    /// <summary>
    /// Starts at 1 when the character is unlocked.
    /// </summary>
    public int level
    {
        get { return GetProperty(1, LEVEL_KEY); }
        private set { SetProperty(value, LEVEL_KEY); }
    }

    /// <summary>
    /// Legacy card type of the equipped costume; empty for the default costume.
    /// </summary>
    public string equippedCostumeType
    {
        get { return GetProperty<string>(string.Empty, EQUIPPED_COSTUME_KEY); }
        set { SetProperty(value, EQUIPPED_COSTUME_KEY); }
    }

    public bool isFullyUpgraded { get { return GetUpgradeCosts() == null; } }

    #endregion

    #region multipliers

    /// <summary>
    /// The multiplier the character's own perks give at the given level.
    /// </summary>
    public double GetMultiplier(UpgradePerkType perkType, int atLevel)
    {
        return characterData.GetMultiplier(perkType, atLevel);
    }

    /// <summary>
    /// The tap power bonuses of the character's unlocked costumes, summed over 1x (0.1 and 0.2 give
    /// 0.3); with includeBase the 1x is added (1.3).
    /// </summary>
    public double GetAllCostumesTapPowerMultiplier(bool includeBase)
    {
        double result = 0;
        foreach (CostumeData costumeData in characterData.allCostumeData)
        {
            if (!costumeData.HasBonuses())
            {
                continue;
            }
            Costume costume = UserData.current.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, costumeData);
            if (costume == null)
            {
                continue;
            }
            foreach (CostumeBonusData bonus in costumeData.bonuses)
            {
                if (bonus != null && bonus.businessInfluence == BusinessInfluence.TapPower)
                {
                    result += bonus.GetMultiplier(UpgradePerkType.TapPower, costume.level) - 1;
                }
            }
        }
        return includeBase ? 1 + result : result;
    }

    public double GetPayoutMultiplier() { return GetPayoutMultiplier(level); }
    public double GetPayoutMultiplier(int atLevel) { return GetMultiplier(UpgradePerkType.Payout, atLevel); }
    public double GetPreviousPayoutMultiplier() { return GetPayoutMultiplier(level - 1); }

    public double GetTimerReductionMultiplier() { return GetTimerReductionMultiplier(level); }
    public double GetTimerReductionMultiplier(int atLevel) { return GetMultiplier(UpgradePerkType.TimerReduction, atLevel); }
    public double GetPreviousTimerReductionMultiplier() { return GetTimerReductionMultiplier(level - 1); }

    public double GetTapPowerMultiplier() { return GetTapPowerMultiplier(level); }
    public double GetTapPowerMultiplier(int atLevel) { return GetMultiplier(UpgradePerkType.TapPower, atLevel); }
    public double GetPreviousTapPowerMultiplier() { return GetTapPowerMultiplier(level - 1); }

    public double GetDiscountMultiplier() { return GetDiscountMultiplier(level); }
    public double GetDiscountMultiplier(int atLevel) { return GetMultiplier(UpgradePerkType.Discount, atLevel); }

    /// <summary>
    /// The perks the current level added.
    /// </summary>
    public List<UpgradePerkType> GetUpgradePerkTypes()
    {
        List<UpgradePerkType> result = new List<UpgradePerkType>();
        foreach (UpgradePerkType perkType in Enum.GetValues(typeof(UpgradePerkType)))
        {
            if (characterData.HasUpgradePerkAtLevel(perkType, level))
            {
                result.Add(perkType);
            }
        }
        return result;
    }

    #endregion

    #region repeater

    /// <summary>
    /// DateTime.MinValue while the repeater has never been started.
    /// </summary>
    public DateTime GetRepeaterStartTimeUtc()
    {
        return GetProperty(DateTime.MinValue, REPEATER_START_KEY);
    }

    public void StartRepeater()
    {
        SetProperty(TimerService.instance.utcNow, REPEATER_START_KEY);
    }

    /// <summary>
    /// Moves the start time by the given seconds; a negative value makes the timer further along.
    /// </summary>
    public void AdjustRepeaterStartTime(int seconds)
    {
        DateTime start = GetRepeaterStartTimeUtc();
        if (start != DateTime.MinValue)
        {
            SetProperty(start.AddSeconds(seconds), REPEATER_START_KEY);
        }
    }

    /// <summary>
    /// Makes a started repeater ready to collect now.
    /// </summary>
    public void SpeedUp()
    {
        if (GetRepeaterStartTimeUtc() == DateTime.MinValue || !RepeaterUtilities.IsCharacterRepeater(characterData))
        {
            return;
        }
        TimeSpan total = RepeaterUtilities.GetRepeaterTotalTime(characterData, UserData.current.contentMode);
        SetProperty(TimerService.instance.utcNow - total, REPEATER_START_KEY);
    }

    #endregion

    #region IUpgradeable

    public IProgressData GetDataAsset()
    {
        return characterData;
    }

    public UpgradeableType GetUpgradeableType()
    {
        return UpgradeableType.Character;
    }

    public ItemRarity GetRarity()
    {
        return characterData.characterRarity;
    }

    public int GetUpgradeLevel()
    {
        return level;
    }

    public string GetDisplayName()
    {
        return characterData.GetDisplayName();
    }

    /// <summary>
    /// Null once the rarity's cost table has no entry for the current level (fully upgraded).
    /// </summary>
    public UpgradeCosts GetUpgradeCosts()
    {
        return DataManager.instance.coreConfigurationData.GetUpgradeCostsByRarity(GetRarity(), level, UpgradeableType.Character);
    }

    public int GetNumberOfOwnedCards()
    {
        return UserData.current.cards.GetCardAmount(characterData.GetLegacyCardType());
    }

    public Sprite GetCardSprite()
    {
        return characterData.defaultHeadSprite;
    }

    /// <summary>
    /// Raises the level by one. Unless silently (a free upgrade), the cards, liquor and cash of the
    /// cost are paid first. The businesses the character acts on recompute their cycles.
    /// </summary>
    public void Upgrade(bool silently)
    {
        UpgradeCosts costs = GetUpgradeCosts();
        if (costs == null)
        {
            return;
        }

        if (!silently)
        {
            if (costs.cards > 0)
                UserData.current.cards.RemoveCards(characterData.GetLegacyCardType(), costs.cards, true, "Upgrade Character", characterDataName, "character", characterDataName, level + 1, UserData.current.contentMode);
            if (costs.liquor > 0)
                UserData.current.RemoveCurrency(UserData.Currency.Liquor, costs.liquor, true, "Upgrade Character", characterDataName);
            if (costs.cash > 0)
                UserData.current.RemoveCurrency(UserData.Currency.Cash, costs.cash, true, "Upgrade Character", characterDataName);
        }

        level = level + 1;

        // MultiBuyService keeps customer prices; a discount perk changes them.
        if (characterData.HasUpgradePerkAtLevel(UpgradePerkType.Discount, level))
        {
            MultiBuyService.instance.ClearCachedLevelUpPrices();
        }

        foreach (Business business in UserData.current.businesses.ToList())
        {
            if (business != null && business.IsInfluencedBy(characterData))
            {
                business.InvokeOnUpgradeMultiplierUpdated();
            }
        }

        if (onUpgraded != null)
        {
            onUpgraded(this);
        }
    }

    #endregion
}
