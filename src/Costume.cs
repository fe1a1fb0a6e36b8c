using System;
using System.Linq;
using UnityEngine;
using SoltaVex.GenericStore;

/// <summary>
/// A costume the player owns and its level, raised with cards, liquor and cash; each level adds the
/// next perk of every bonus of the costume.
/// </summary>
public class Costume : GSObject, IUpgradeable
{
    private const string DATA_NAME_KEY = "costumeDataName";
    private const string LEVEL_KEY = "level";

    [NonSerialized]
    private CostumeData _costumeDataCache;

    public event Action<IUpgradeable> onUpgraded;

    public Costume()
    {
    }

    public Costume(CostumeData costumeData)
    {
        _costumeDataCache = costumeData;
        costumeDataName = costumeData.name;
    }

    public string costumeDataName
    {
        get { return GetProperty<string>(string.Empty, DATA_NAME_KEY); }
        private set { SetProperty(value, DATA_NAME_KEY); }
    }

    /// <summary>
    /// Looked up by asset name once the data lists are loaded, then kept.
    /// </summary>
    public CostumeData costumeData
    {
        get
        {
            if (_costumeDataCache == null && !string.IsNullOrEmpty(costumeDataName))
            {
                _costumeDataCache = DataManager.instance.GetDataFromAssetName<CostumeData>(UpgradeableType.Costume, costumeDataName);
            }
            return _costumeDataCache;
        }
    }

    /// <summary>
    /// Starts at 1 when the costume is unlocked.
    /// </summary>
    public int level
    {
        get { return GetProperty(1, LEVEL_KEY); }
        private set { SetProperty(value, LEVEL_KEY); }
    }

    /// <summary>
    /// Set by the upgrade dialog while it shows a costume that was upgraded when it opened; not
    /// saved.
    /// </summary>
    public bool IsUpgradedWhenShowUp { get; set; }

    public bool isFullyUpgraded { get { return GetUpgradeCosts() == null; } }

    #region IUpgradeable

    public IProgressData GetDataAsset()
    {
        return costumeData;
    }

    public UpgradeableType GetUpgradeableType()
    {
        return UpgradeableType.Costume;
    }

    public ItemRarity GetRarity()
    {
        return costumeData.rarity;
    }

    public int GetUpgradeLevel()
    {
        return level;
    }

    public string GetDisplayName()
    {
        return costumeData.GetDisplayName();
    }

    /// <summary>
    /// Null once the rarity's cost table has no entry for the current level (fully upgraded).
    /// </summary>
    public UpgradeCosts GetUpgradeCosts()
    {
        return DataManager.instance.coreConfigurationData.GetUpgradeCostsByRarity(GetRarity(), level, UpgradeableType.Costume);
    }

    public int GetNumberOfOwnedCards()
    {
        return UserData.current.cards.GetCardAmount(costumeData.GetLegacyCardType());
    }

    public Sprite GetCardSprite()
    {
        return costumeData.GetDisplayIcon();
    }

    /// <summary>
    /// Raises the level by one. Unless silently (a free upgrade), the cards, liquor and cash of the
    /// cost are paid first. The businesses its bonuses act on recompute their cycles.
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
                UserData.current.cards.RemoveCards(costumeData.GetLegacyCardType(), costs.cards, true, "Upgrade Costume", costumeDataName, "costume", costumeDataName, level + 1, UserData.current.contentMode);
            if (costs.liquor > 0)
                UserData.current.RemoveCurrency(UserData.Currency.Liquor, costs.liquor, true, "Upgrade Costume", costumeDataName);
            if (costs.cash > 0)
                UserData.current.RemoveCurrency(UserData.Currency.Cash, costs.cash, true, "Upgrade Costume", costumeDataName);
        }

        level = level + 1;

        // MultiBuyService keeps customer prices; a discount perk changes them.
        if (costumeData.bonuses.Any(bonus => bonus != null && bonus.GetMultiplier(UpgradePerkType.Discount, level) != bonus.GetMultiplier(UpgradePerkType.Discount, level - 1)))
        {
            MultiBuyService.instance.ClearCachedLevelUpPrices();
        }

        foreach (Business business in UserData.current.businesses.ToList())
        {
            if (business == null)
            {
                continue;
            }
            bool influenced = costumeData.bonuses.Any(bonus => bonus != null && (bonus.businessInfluence == BusinessInfluence.All
                || (bonus.businessInfluence == BusinessInfluence.One && bonus.upgradeBusinessData == business.businessData)));
            if (influenced)
            {
                business.InvokeOnUpgradeMultiplierUpdated();
            }
        }

        if (onUpgraded != null)
        {
            onUpgraded(this);
        }
    }

    /// <summary>
    /// A costume has no timer to speed up.
    /// </summary>
    public void SpeedUp()
    {
    }

    #endregion
}
