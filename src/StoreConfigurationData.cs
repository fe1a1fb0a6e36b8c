/*
 * Holds the store's tuning as a ScriptableObject asset made from the "Settings/Store" menu: crate
 * panel sprites, card lists, first-time buyer pack data, hash coin cards with their display
 * prefabs, and the cost equation and currency for each card rarity. Most getters return serialized
 * fields as they are. The timer interval and liquor card getters switch on
 * UserData.current.contentMode and can return data from DataManager's event data instead.
 * GetCostForUpgradeable passes to GetCostForCard, which feeds the player's purchase count for a
 * card into the equation for its rarity. The rarity currency and cost lookups read their fields
 * through DataManager.instance.storeConfigurationData rather than through this instance.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.ThirdParty.TypeReferences;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "Settings/Store")]
public class StoreConfigurationData : ScriptableObject
{
    [Header("Low Crate")]
    [SerializeField]
    private Sprite _lowTrunkPanelBacking = null;

    [Header("Mid Crate")]
    [SerializeField]
    private Sprite _midTrunkPanelBacking = null;

    [Header("High Crate")]
    [SerializeField]
    private Sprite _highTrunkPanelBacking = null;

    [Header("Legendary Crate")]
    [SerializeField]
    private Sprite _legendaryTrunkPanelBacking = null;

    [Header("Timer Crate")]
    [SerializeField]
    private float _timerTrunkIntervalSeconds;
    [SerializeField]
    private Sprite _timerTrunkPanelBacking = null;

    [Header("Default Crate Assets")]
    [SerializeField]
    private Sprite[] _epicCrateHeadSprites = null;

    [Header("Time Skip Card")]
    [SerializeField]
    [WeakReference]
    private List<AssetReferenceTimeSkipCardData> _timeSkipList;

    [Header("Liquor Card")]
    [SerializeField]
    [WeakReference]
    private List<AssetReferenceLiquorCardData> _liquorCardList;

    [Header("First Time Buyer Pack")]
    [SerializeField]
    private int _firstTimeBuyerPackSeason = 2;
    [SerializeField]
    private int _firstTimeBuyerPackCompletedGoals = 0;
    /// <summary>
    /// Read through .asset in firstTimeBuyerPackData; GetStoreCurrencyData checks the pack held by
    /// promoConfigurationData instead of this one.
    /// </summary>
    [SerializeField]
    [WeakReference]
    private AssetReferenceFirstTimeBuyerPackData _firstTimeBuyerPackData = null;
    [SerializeField]
    private GameObject _firstTimeBuyerPackPrefab = null;

    [Header("Hash Coins Cards")]
    [SerializeField]
    private string _hashCoinsAbTestName;
    [SerializeField]
    [WeakReference]
    private List<AssetReferenceHashCoinsCardData> _hashCoinsCardList;
    /// <summary>
    /// Searched in list order by GetHashCoinCardPrefabForType, so if two entries name the same
    /// type, the first one wins.
    /// </summary>
    [SerializeField]
    private List<HashCoinDisplayPrefab> _hashCoinCardPrefabs = null;

    [Header("Card Costs")]
    [SerializeField]
    private double _cardResetIntervalSeconds;

    /// <summary>
    /// The "numberPurchased" name listed here is the key that GetCostForCard puts in the values
    /// dictionary before it evaluates the equation.
    /// </summary>
    [SerializeField]
    [EconomyDisplay("commonCardCost", new string[] { "numberPurchased" })]
    private EconomyEquation _commonCardCost = null;
    [SerializeField]
    private UserData.Currency _commonCardCurrency;

    [SerializeField]
    [EconomyDisplay("rareCardCost", new string[] { "numberPurchased" })]
    private EconomyEquation _rareCardCost = null;
    [SerializeField]
    private UserData.Currency _rareCardCurrency;

    [SerializeField]
    [EconomyDisplay("epicCardCost", new string[] { "numberPurchased" })]
    private EconomyEquation _epicCardCost = null;
    [SerializeField]
    private UserData.Currency _epicCardCurrency;

    [SerializeField]
    [EconomyDisplay("legendaryCardCost", new string[] { "numberPurchased" })]
    private EconomyEquation _legendaryCardCost = null;
    [SerializeField]
    private UserData.Currency _legendaryCardCurrency;

    [Header("Free Offer Credits")]
    private int _facebookLikeAmount = 5;
    private int _twitterAmount = 5;
    private int _instagramAmount = 5;
    private int _emailSignupAmount = 25;

    [Header("OfferWall MapScreen Entrance")]
    [SerializeField]
    private bool _EntranceVisibleOnMapScreen = true;
    [SerializeField]
    private int _minimumRequiredSeason = 3;

    public Sprite lowTrunkPanelBacking
    {
        get { return _lowTrunkPanelBacking; }
    }

    public Sprite midTrunkPanelBacking
    {
        get { return _midTrunkPanelBacking; }
    }

    public Sprite highTrunkPanelBacking
    {
        get { return _highTrunkPanelBacking; }
    }

    public Sprite legendaryTrunkPanelBacking
    {
        get { return _legendaryTrunkPanelBacking; }
    }

    public float timerTrunkIntervalSeconds 
    { 
        get
        {
            // Only Permanent mode reads the asset's own interval; TimeLimitedEvent, None and any
            // other mode fall through to the event data, so DataManager.instance.eventData must be
            // available whenever the mode is not Permanent.
            switch (UserData.current.contentMode)
            {
                case UserData.Content.Permanent:
                    return _timerTrunkIntervalSeconds;
                case UserData.Content.TimeLimitedEvent:
                default:
                    return DataManager.instance.eventData.timerTrunkIntervalSeconds;
            }
        }
    }
    public Sprite timerTrunkPanelBacking 
    { 
        get
        {
            return _timerTrunkPanelBacking;
        }
    }

    public Sprite GetEpicHeadSprite(int index)
    {
        // Bounds check: with three sprites, index 2 returns the last one, while 3 or -1 returns
        // null and does not throw.
        if (index >= 0 && index < _epicCrateHeadSprites.Length)
        {
            return _epicCrateHeadSprites[index];
        }
        return null;
    }

    public List<TimeSkipCardData> timeSkipList
    {
        // ConvertAll builds a new list on every call, taking each reference's asset in the same
        // order, so callers can change the result without touching the serialized list.
        get { return _timeSkipList.ConvertAll((reference => reference.asset)); }
    }

    public List<StoreLiquorCardData> liquorCardList
    {
        get
        {
            // Unlike timerTrunkIntervalSeconds, None and unknown modes return null here, so
            // callers must handle a null list.
            switch (UserData.current.contentMode)
            {
                case UserData.Content.Permanent:
                    return _liquorCardList.ConvertAll((reference => reference.asset));
                case UserData.Content.TimeLimitedEvent:
                    // In event mode the cards come from the event theme settings, and the
                    // serialized _liquorCardList is ignored.
                    return DataManager.instance.eventData.themeSettings.GetStoreLiquorCards();
                case UserData.Content.None:
                default:
                    return null;
            }
        }
    }

    public int firstTimeBuyerPackSeason
    {
        get { return _firstTimeBuyerPackSeason; }
    }

    public int firstTimeBuyerPackCompletedGoals
    {
        get { return _firstTimeBuyerPackCompletedGoals; }
    }

    public FirstTimeBuyerPackCardData firstTimeBuyerPackData
    {
        get { return _firstTimeBuyerPackData.asset; }
    }

    public GameObject firstTimeBuyerPackPrefab
    {
        get { return _firstTimeBuyerPackPrefab; }
    }

    public string hashCoinsAbTestName
    {
        get { return _hashCoinsAbTestName; }
    }

    public List<HashCoinsCardData> hashCoinsCardList
    {
        get { return _hashCoinsCardList.ConvertAll((reference => reference.asset)); }
    }

    public double cardResetIntervalSeconds { get { return _cardResetIntervalSeconds; } }

    public EconomyEquation commonCardCost { get { return _commonCardCost; } }
    public UserData.Currency commonCardCurrency { get { return _commonCardCurrency; } }

    public EconomyEquation rareCardCost { get { return _rareCardCost; } }
    public UserData.Currency rareCardCurrency { get { return _rareCardCurrency; } }

    public EconomyEquation epicCardCost { get { return _epicCardCost; } }
    public UserData.Currency epicCardCurrency { get { return _epicCardCurrency; } }

    public EconomyEquation legendaryCardCost { get { return _legendaryCardCost; } }
    public UserData.Currency legendaryCardCurrency { get { return _legendaryCardCurrency; } }


    public int freeOfferFacebookLikeAmount { get { return _facebookLikeAmount; } }
    public int freeOfferTwitterAmount { get { return _twitterAmount; } }
    public int freeOfferInstagramAmount { get { return _instagramAmount; } }

    public int freeOfferEmailSignupAmount { get { return _emailSignupAmount; } }

    public bool EntranceVisibleOnMapScreen
    {
        get { return _EntranceVisibleOnMapScreen; }
    }

    public int minimumRequiredSeason
    {
        get { return _minimumRequiredSeason; }
    }

    /// <summary>
    /// Maps store crates to backings by tier. Timer and Cash crates share the timer backing, and
    /// any other crate type gets the low-tier backing, so this never picks a sprite outside the
    /// five fields.
    /// </summary>
    public Sprite GetTrunkPanelBackingFromTrunkType(CrateType crateType)
    {
        switch (crateType)
        {
            case CrateType.StoreBronze:
                return _lowTrunkPanelBacking;
            case CrateType.StoreSilver:
                return _midTrunkPanelBacking;
            case CrateType.StoreGold:
                return _highTrunkPanelBacking;
            case CrateType.StoreLegendary:
                return _legendaryTrunkPanelBacking;
            case CrateType.Timer:
                return _timerTrunkPanelBacking;
            case CrateType.Cash:
                return _timerTrunkPanelBacking;
            default:
                return _lowTrunkPanelBacking;
        }
    }

    /// <summary>
    /// Reads each currency from the instance that DataManager exposes, not from this object's
    /// fields. A rarity other than the four listed returns Currency.None.
    /// </summary>
    public UserData.Currency GetCurrencyForCardRarity(ItemRarity rarity)
    {
        if (rarity == ItemRarity.Common)
        {
            return DataManager.instance.storeConfigurationData.commonCardCurrency;
        }
        else if (rarity == ItemRarity.Rare)
        {
            return DataManager.instance.storeConfigurationData.rareCardCurrency;
        }
        else if (rarity == ItemRarity.Epic)
        {
            return DataManager.instance.storeConfigurationData.epicCardCurrency;
        }
        else if (rarity == ItemRarity.Legendary)
        {
            return DataManager.instance.storeConfigurationData.legendaryCardCurrency;
        }

        return UserData.Currency.None;
    }

    /// <summary>
    /// A null upgradeable costs 0. Otherwise its rarity and data asset go to GetCostForCard.
    /// </summary>
    public double GetCostForUpgradeable(IUpgradeable upgradeable)
    {
        if(upgradeable != null)
        {
            return GetCostForCard(upgradeable.GetRarity(), upgradeable.GetDataAsset());
        }

        return 0;
    }

    public double GetCostForCard(ItemRarity rarity, IProgressData dataAsset)
    {
        // With no data asset there is no purchase count to look up, so the cost is 0 before any
        // equation is chosen.
        if(dataAsset == null)
        {
            return 0;
        }

        // The equation takes one variable. For example, a Rare card already bought twice evaluates
        // rareCardCost with numberPurchased = 2, so the price follows the player's purchase count
        // for that card.
        Dictionary<string, double> values = new Dictionary<string, double>(1);
        values.Add("numberPurchased", UserData.current.storeState.GetCardPurchases(dataAsset));

        EconomyEquation cardCostEquation = null;
        // The equation comes from the DataManager instance, not from this object. A rarity with no
        // case here leaves it null, and the method returns 0.
        switch(rarity)
        {
            case ItemRarity.Common:
                cardCostEquation = DataManager.instance.storeConfigurationData.commonCardCost;
                break;
            case ItemRarity.Rare:
                cardCostEquation = DataManager.instance.storeConfigurationData.rareCardCost;
                break;
            case ItemRarity.Epic:
                cardCostEquation = DataManager.instance.storeConfigurationData.epicCardCost;
                break;
            case ItemRarity.Legendary:
                cardCostEquation = DataManager.instance.storeConfigurationData.legendaryCardCost;
                break;
        }

        if(cardCostEquation != null)
        {
            return cardCostEquation.Evaluate(values, false);
        }

        return 0;
    }

    /// <summary>
    /// Hash coin cards are searched first, in list order, and the first one whose product name
    /// matches is returned. Only then is the promo configuration's first-time buyer pack checked.
    /// If neither matches, the result is null.
    /// </summary>
    public IStoreCurrencyCardData GetStoreCurrencyData(String storeProductName)
    {
        foreach (IStoreCurrencyCardData hashCoinsData in hashCoinsCardList)
        {
            if (hashCoinsData.storeProductName == storeProductName)
            {
                return hashCoinsData;
            }
        }

        // This dereferences firstTimeBuyerPackData directly, so the promo configuration must
        // supply one whenever no hash coin card matches.
        if (DataManager.instance.promoConfigurationData.firstTimeBuyerPackData.storeProductName == storeProductName)
        {
            return DataManager.instance.promoConfigurationData.firstTimeBuyerPackData;
        }

        return null;
    }

    public GameObject GetHashCoinCardPrefabForType(Type type)
    {
        // TypeEquals uses exact type equality, so a subclass of a registered type does not match
        // its parent's entry. If no entry matches, the method returns null.
        HashCoinDisplayPrefab prefabInfo = _hashCoinCardPrefabs.Find(match => match.TypeEquals(type));
        return prefabInfo != null ? prefabInfo.prefab : null;
    }

    [Serializable]
    private class HashCoinDisplayPrefab
    {
        [SerializeField]
        [HashCoinCardDataConstraint]
        private ClassTypeReference _type = null;
        [SerializeField]
        private GameObject _prefab = null;

        public GameObject prefab { get { return _prefab; } }

        public bool TypeEquals(Type type) { return _type.Type == type; }
    }

    /// <summary>
    /// Limits the types accepted for _type to classes that derive from HashCoinsCardData.
    /// IsSubclassOf returns false for HashCoinsCardData itself, so the base class is excluded.
    /// </summary>
    private class HashCoinCardDataConstraintAttribute : ClassTypeConstraintAttribute
    {
        public override bool IsConstraintSatisfied(Type type)
        {
            return type.IsSubclassOf(typeof(HashCoinsCardData));
        }
    }
}
