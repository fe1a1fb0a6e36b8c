using System;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using UnityEngine;

/// <summary>
///   Dynamic Trade Data is a ScriptableObject that the game can reference to automatically create Trade Data
///   objects that can then be put into the game.
/// </summary>
[CreateAssetMenu(menuName = "Data/Trade/Dynamic Trade Data")]
public class DynamicTradeData : ScriptableObject
{
    /// <summary>
    ///   Types of filters that the data can be set to check to see what the cards are related to one another as
    ///   it creates the trade data.
    /// </summary>
    public enum FilterType
    {
        None,
        TargetSameBusiness,
        TargetDifferentAutomationLevels
    }

    /// <summary>
    /// Only the base tradeCharacter getter reads this. RuntimeDynamicTradeData overrides that
    /// getter and leaves this reference unset.
    /// </summary>
    [SerializeField]
    [WeakReferenceAttribute]
    protected AssetReferenceCharacterData _tradeCharacterAssetReference;

    [SerializeField]
    protected bool _removeFromPoolWhenComplete;

    /// <summary>
    /// Passed unchanged into every trade this template generates, whatever the filter.
    /// </summary>
    [SerializeField]
    protected double _takesQuantity;

    /// <summary>
    /// None marks this side as an asset. Any other value makes it a currency side, and generation
    /// then ignores the upgradeable and rarity fields for this side.
    /// </summary>
    [SerializeField]
    protected UserData.Currency _takesCurrency = UserData.Currency.None;
    
    [SerializeField]
    protected UpgradeableType _takesUpgradeable;

    /// <summary>
    ///   If the takes is a asset, this is the rarity of the asset that is required for the dynamic trade
    ///   data to create a trade data object.
    /// </summary>
    [SerializeField]
    protected ItemRarity _takesRarity;

    [SerializeField]
    protected double _givesQuantity;

    /// <summary>
    /// None marks this side as an asset. Any other value makes it a currency side, and generation
    /// then ignores the upgradeable and rarity fields for this side.
    /// </summary>
    [SerializeField]
    protected UserData.Currency _givesCurrency = UserData.Currency.None;
    
    [SerializeField]
    protected UpgradeableType _givesUpgradeable;

    /// <summary>
    ///   If the gives is a asset, this is the rarity of the asset that is required for the dynamic trade
    ///   data to create a trade data object.
    /// </summary>
    [SerializeField]
    protected ItemRarity _givesRarity;

    /// <summary>
    ///   Whether the generated trade data should be limited to cards that share a common business.
    /// </summary>
    [SerializeField]
    [Tooltip("Whether the generated trade data should be limited to cards that share a common business")]
    protected bool _upgradeableForUpgradeableTargetSameBusiness;

    /// <summary>
    ///   Whether the generated trade data should be limited to cards within a business automation level range
    ///   to other cards in another business automation level range.
    /// </summary>
    [SerializeField]
    [Tooltip("Whether the generated trade data should be limited to cards within a business automation level range to other cards in another business automation level range")]
    protected bool _upgradeableForUpgradeableBusinessAutomationLevelRange;

    /// <summary>
    /// The minimum business automation level to limit card generation taken to.
    /// </summary>
    [SerializeField]
    protected int _minTakesUpgradeableBusinessAutomationLevel;

    /// <summary>
    /// The maximum business automation level to limit card generation taken to.
    /// </summary>
    [SerializeField]
    protected int _maxTakesUpgradeableBusinessAutomationLevel;

    /// <summary>
    /// The minimum business automation level to limit card generation given to.
    /// </summary>
    [SerializeField]
    protected int _minGivesUpgradeableBusinessAutomationLevel;

    /// <summary>
    /// The maximum business automation level to limit card generation given to.
    /// </summary>
    [SerializeField]
    protected int _maxGivesUpgradeableBusinessAutomationLevel;

    /// <summary>
    ///   The character that is offering this trade.
    /// </summary>
    public virtual CharacterData tradeCharacter
    {
        get
        {
            return _tradeCharacterAssetReference.asset;
        }
    }

    /// <summary>
    ///   Whether the trade should be removed from the trade pool when it is traded.
    /// </summary>
    public bool removeFromPoolWhenComplete
    {
        get
        {
            return _removeFromPoolWhenComplete;
        }
    }

    /// <summary>
    ///   The quantity that they want when trading.
    /// </summary>
    public double takesQuantity
    {
        get
        {
            return _takesQuantity;
        }
    }

    /// <summary>
    ///   The currency that they want to trade if it is a currency trade.
    /// </summary>
    public UserData.Currency takesCurrency
    {
        get
        {
            return _takesCurrency;
        }
    }

    /// <summary>
    ///   The type of upgradeable that they are looking for in the trade
    /// </summary>
    public UpgradeableType takesUpgradeable
    {
        get
        {
            return _takesUpgradeable;
        }
    }

    /// <summary>
    ///   The rarity of the upgradeable that they are looking for in the trade.
    /// </summary>
    public ItemRarity takesRarity
    {
        get
        {
            return _takesRarity;
        }
    }

    /// <summary>
    ///   The quantity that they are offering when trading.
    /// </summary>
    public double givesQuantity
    {
        get
        {
            return _givesQuantity;
        }
    }

    /// <summary>
    ///   The currency that they are offering to trade if it is a currency trade.
    /// </summary>
    public UserData.Currency givesCurrency
    {
        get
        {
            return _givesCurrency;
        }
    }

    /// <summary>
    ///   The type of upgradeable that they are trying to trade
    /// </summary>
    public UpgradeableType givesUpgradeable
    {
        get
        {
            return _givesUpgradeable;
        }
    }

    /// <summary>
    ///   The rarity of the upgradeable that they are offering in the trade.
    /// </summary>
    public ItemRarity givesRarity
    {
        get
        {
            return _givesRarity;
        }
    }

    /// <summary>
    ///   Whether the generated trade data should be limited to cards that share a common business.
    /// </summary>
    public bool upgradeableForUpgradeableTargetSameBusiness
    {
        get
        {
            return _upgradeableForUpgradeableTargetSameBusiness;
        }
    }

    /// <summary>
    ///   Whether the generated trade data should be limited to cards within a business automation level range
    ///   to other cards in another business automation level range.
    /// </summary>
    public bool upgradeableForUpgradeableBusinessAutomationLevelRange
    {
        get
        {
            return _upgradeableForUpgradeableBusinessAutomationLevelRange;
        }
    }

    /// <summary>
    /// The minimum business automation level to limit card generation taken to.
    /// </summary>
    public int minTakesUpgradeableBusinessAutomationLevel
    {
        get
        {
            return _minTakesUpgradeableBusinessAutomationLevel;
        }
    }

    /// <summary>
    /// The maximum business automation level to limit card generation taken to.
    /// </summary>
    public int maxTakesUpgradeableBusinessAutomationLevel
    {
        get
        {
            return _maxTakesUpgradeableBusinessAutomationLevel;
        }
    }

    /// <summary>
    /// The minimum business automation level to limit card generation given to.
    /// </summary>
    public int minGivesUpgradeableBusinessAutomationLevel
    {
        get
        {
            return _minGivesUpgradeableBusinessAutomationLevel;
        }
    }

    /// <summary>
    /// The maximum business automation level to limit card generation given to.
    /// </summary>
    public int maxGivesUpgradeableBusinessAutomationLevel
    {
        get
        {
            return _maxGivesUpgradeableBusinessAutomationLevel;
        }
    }

    /// <summary>
    ///   The filter type that the data to be set to to check for data.
    /// </summary>
    public FilterType filterType
    {
        get
        {
            FilterType filter;

            // Same-business takes priority. When both flags are ticked, the automation-level range
            // fields are ignored by generation.
            if (_upgradeableForUpgradeableTargetSameBusiness)
            {
                filter = FilterType.TargetSameBusiness;
            }
            else if (_upgradeableForUpgradeableBusinessAutomationLevelRange)
            {
                filter = FilterType.TargetDifferentAutomationLevels;
            }
            else
            {
                filter = FilterType.None;
            }

            return filter;
        }
    }

    /// <summary>
    ///   If the quantity taken is a currency.
    /// </summary>
    /// <returns>Returns true if it is a currency </returns>
    public bool TakesCurrency()
    {
        // TakesCurrency and TakesAsset are exact complements, as are GivesCurrency and GivesAsset.
        return _takesCurrency != UserData.Currency.None;
    }

    /// <summary>
    ///   If the quantity taken is not a currency.
    /// </summary>
    /// <returns>Returns true if it is not a currency </returns>
    public bool TakesAsset()
    {
        return _takesCurrency == UserData.Currency.None;
    }

    /// <summary>
    ///   If the quantity give is a currency.
    /// </summary>
    /// <returns>Returns true if it is a currency </returns>
    public bool GivesCurrency()
    {
        return _givesCurrency != UserData.Currency.None;
    }

    /// <summary>
    ///   If the quantity given is not a currency.
    /// </summary>
    /// <returns>Returns true if it is not a currency </returns>
    public bool GivesAsset()
    {
        return _givesCurrency == UserData.Currency.None;
    }

    /// <summary>
    ///   Evaluates the inputs to create trade data objects that will a list filled with a set of cards.
    /// </summary>
    /// <param name="seasonData">The season that will be used to filter out cards.</param>
    /// <returns>A list of trade data objects based off of a set of filter rules.</returns>
    public List<TradeData> GenerateTradeData(SeasonData seasonData)
    {
        var tradeData = new List<TradeData>();

        // Each asset check is the negation of the matching currency check, so exactly one of these
        // four is true and the empty list above is always replaced.
        bool takesCurrencyGivesCurrency = TakesCurrency() && GivesCurrency();
        bool takesCurrencyGivesAsset = TakesCurrency() && GivesAsset();
        bool takesAssetGivesCurrency = TakesAsset() && GivesCurrency();
        bool takesAssetGivesAsset = TakesAsset() && GivesAsset();

        if (takesCurrencyGivesCurrency)
        {
            tradeData = GenerateCurrencyForCurrencyTradeData();
        }
        else if (takesCurrencyGivesAsset)
        {
            tradeData = GenerateCurrencyForAssetTradeData(seasonData);
        }
        else if (takesAssetGivesCurrency)
        {
            tradeData = GenerateAssetForCurrencyTradeData(seasonData);
        }
        else if (takesAssetGivesAsset)
        {
            tradeData = GenerateAssetForAssetTradeData(seasonData);
        }

        return tradeData;
    }

    private string GenerateTradeDataName(TradeData tradeData)
    {
        var takesDescription = tradeData.GetTakesDescription();
        var givesDescription = tradeData.GetGivesDescription();

        // The format indices reorder the arguments: takes description, arrow, gives description,
        // then the template name in parentheses. For takes "A", gives "B" and template "T" this
        // yields "A -> B (T)".
        return string.Format("{1} -> {2} ({0})", name, takesDescription, givesDescription);
    }

#region Trade Data Generation Methods

    private List<TradeData> GenerateCurrencyForCurrencyTradeData()
    {
        // Always exactly one trade, and the season plays no part.
        var tradeData = new List<TradeData>();
        TradeData newTradeData = RuntimeTradeData.Create(tradeCharacter, removeFromPoolWhenComplete, takesQuantity, takesCurrency, givesQuantity, givesCurrency);

        newTradeData.name = GenerateTradeDataName(newTradeData);
        tradeData.Add(newTradeData);

        return tradeData;
    }

    private List<TradeData> GenerateCurrencyForAssetTradeData(SeasonData seasonData)
    {
        return GenerateTakesCurrencyGivesAssetTradeData(seasonData, takesCurrency);
    }

    private List<TradeData> GenerateAssetForCurrencyTradeData(SeasonData seasonData)
    {
        var tradeData = new List<TradeData>();

        // Shared factory, so every trade carries this template's character, pool flag and
        // quantities. The name is set after creation because it is built from the trade's own
        // descriptions.
        Func<IProgressData, TradeData> newTradeData = (progressData) =>
        {
            TradeData data = RuntimeTradeData.Create(tradeCharacter, removeFromPoolWhenComplete, takesQuantity, progressData, givesQuantity, givesCurrency);
            data.name = GenerateTradeDataName(data);

            return data;
        };

        // NOTE: The following logic doesn't handle the case that the business is not unlocked in a unique
        // fashion, so fix it if it ever uses that it should keep track of unlocks.
        if (takesUpgradeable == UpgradeableType.Business)
        {
            // Every business of the takes rarity qualifies, whether or not it is active in the
            // season.
            foreach (BusinessData businessData in DataManager.instance.allBusinessDatas)
            {
                if (businessData.businessRarity == takesRarity)
                {
                    tradeData.Add(newTradeData(businessData));
                }
            }
        }
        else if (takesUpgradeable == UpgradeableType.Character)
        {
            foreach (CharacterData characterData in DataManager.instance.allCharacterDatas)
            {
                // Unlock is judged against the player's current season index, not against the
                // seasonData passed in.
                var characterUnlocked = characterData.unlockSeason <= UserData.current.seasonIndex;

                if (characterData.characterRarity == takesRarity && characterUnlocked)
                {
                    tradeData.Add(newTradeData(characterData));
                }
            }
        }
        else if (takesUpgradeable == UpgradeableType.Costume)
        {
            // A costume take logs an error and adds nothing. Any other unhandled type returns the
            // empty list without a log.
            Debug.LogErrorFormat("{0}: Costumes not supported in Trades", name);
        }

        return tradeData;
    }

    private List<TradeData> GenerateAssetForAssetTradeData(SeasonData seasonData)
    {
        var tradeData = new List<TradeData>();

        // Each take candidate of the takes rarity is expanded into its own set of gives, so one
        // candidate can produce several trades.
        if (takesUpgradeable == UpgradeableType.Business)
        {
            foreach (BusinessData businessData in DataManager.instance.allBusinessDatas)
            {
                if (businessData.businessRarity == takesRarity)
                {
                    tradeData.AddRange(GenerateTakesAssetGivesAssetTradeData(seasonData, businessData));
                }
            }
        }
        else if (takesUpgradeable == UpgradeableType.Character)
        {
            foreach (CharacterData characterData in DataManager.instance.allCharacterDatas)
            {
                if (characterData.characterRarity == takesRarity)
                {
                    tradeData.AddRange(GenerateTakesAssetGivesAssetTradeData(seasonData, characterData));
                }
            }
        }
        else if (takesUpgradeable == UpgradeableType.Costume)
        {
            Debug.LogErrorFormat("{0}: Costumes not supported in Trades", name);
        }

        return tradeData;
    }

    private List<TradeData> GenerateTakesCurrencyGivesAssetTradeData(SeasonData seasonData, UserData.Currency takesCurrency)
    {
        var tradeData = new List<TradeData>();

        if (givesUpgradeable == UpgradeableType.Business)
        {
            tradeData.AddRange(GenerateTakesCurrencyGivesBusinessTradeData(seasonData, takesCurrency));
        }
        else if (givesUpgradeable == UpgradeableType.Character)
        {
            tradeData.AddRange(GenerateTakesCurrencyGivesCharacterTradeData(seasonData, takesCurrency));
        }
        else if (givesUpgradeable == UpgradeableType.Costume)
        {
            Debug.LogErrorFormat("{0}: Costumes not supported in Trades", name);
        }

        return tradeData;
    }

    private List<TradeData> GenerateTakesAssetGivesAssetTradeData(SeasonData seasonData, IProgressData takesAsset)
    {
        var tradeData = new List<TradeData>();

        if (givesUpgradeable == UpgradeableType.Business)
        {
            tradeData.AddRange(GenerateTakesAssetGivesBusinessTradeData(seasonData, takesAsset));
        }
        else if (givesUpgradeable == UpgradeableType.Character)
        {
            tradeData.AddRange(GenerateTakesAssetGivesCharacterTradeData(seasonData, takesAsset));
        }
        else if (givesUpgradeable == UpgradeableType.Costume)
        {
            Debug.LogErrorFormat("{0}: Costumes not supported in Trades", name);
        }

        return tradeData;
    }

    private List<TradeData> GenerateTakesAssetGivesBusinessTradeData(SeasonData seasonData, IProgressData takesAsset)
    {
        var tradeData = new List<TradeData>();

        Func<IProgressData, IProgressData, TradeData> newTradeData = (takesProgressData, givesProgressData) =>
        {
            TradeData data = RuntimeTradeData.Create(tradeCharacter, removeFromPoolWhenComplete, takesQuantity, takesProgressData, givesQuantity, givesProgressData);
            data.name = GenerateTradeDataName(data);

            return data;
        };

        // NOTE: We currently aren't supporting cards to give back. Once we do, then we might need to allow
        // costume data in the takes data.
        if (takesAsset is CostumeData)
        {
            Debug.LogErrorFormat("{0}: Costumes not supported in Trades", name);
            // Returns the empty list, so a costume take produces no trades.
            return tradeData;
        }

        // NOTE: When taking an asset, we should only count active businesses as we can only break down cards that are going to
        // be active anyway so that it aids in gameplay and get the player's revenue as the game changing to maximize value.

        if (filterType == FilterType.TargetSameBusiness)
        {
            // Under this filter a business take adds nothing. Only a character take can produce a
            // trade here.
            if (takesAsset is BusinessData)
            {
                // All the characters that own a business if the player also owns a business are possible for the
                // trades, however there is no way to talk about the specific characters relating to a singular
                // business.
            }
            else if (takesAsset is CharacterData)
            {
                var characterData = takesAsset as CharacterData;
                var businessAssociatedWithCharacter = characterData.upgradeBusinessData;
                
                // The character's own business must be active in this season, otherwise no trade
                // is made.
                bool playerHasBusinessActive = seasonData.HasActiveBusinessData(businessAssociatedWithCharacter);

                if (playerHasBusinessActive)
                {
                    // Only single-business characters pass. At most one trade comes out of this
                    // branch: the character's own business, if it has the gives rarity.
                    var isNotMultiOwnerCharacter = characterData.businessInfluence == BusinessInfluence.One;
                    var sameRarityOfTakes = businessAssociatedWithCharacter.businessRarity == givesRarity;

                    if (isNotMultiOwnerCharacter && sameRarityOfTakes)
                    {
                        tradeData.Add(newTradeData(takesAsset, businessAssociatedWithCharacter));
                    }
                }
            }
        }
        else if (filterType == FilterType.TargetDifferentAutomationLevels)
        {
            // A character take is measured by the automation level of its upgrade business. Any
            // other take leaves this null and produces nothing.
            BusinessData businessData = null;

            if (takesAsset is BusinessData)
            {
                businessData = takesAsset as BusinessData;
            }
            else if (takesAsset is CharacterData)
            {
                var characterData = takesAsset as CharacterData;
                businessData = characterData.upgradeBusinessData;
            }

            if (businessData != null)
            {
                ActiveBusinessData takesActiveBusinessData = seasonData.GetActiveBusinessData(businessData);

                // A take whose business is not active in the season produces nothing.
                if (takesActiveBusinessData != null)
                {
                    // Check to make sure the take's is in the correct range
                    var takesAutomationLevel = takesActiveBusinessData.requiredCharacterLevel;
                    // Both bounds are inclusive. With min 5 and max 8, levels 5 through 8 pass. A
                    // min above the max lets nothing through.
                    var automationLevelInRange = takesAutomationLevel >= _minTakesUpgradeableBusinessAutomationLevel && takesAutomationLevel <= _maxTakesUpgradeableBusinessAutomationLevel;

                    if (automationLevelInRange)
                    {
                        foreach (ActiveBusinessData givesBusinessData in seasonData.activeBusinesses)
                        {
                            // Check to make sure the give's business data is in the correct range
                            var givesAutomationLevel = givesBusinessData.requiredCharacterLevel;
                            // Same inclusive rule on the gives side. With range 7 to 10, a
                            // business at level 7 passes here and also passes a takes range of 5
                            // to 8.
                            var givesAutomationInRange = givesAutomationLevel >= _minGivesUpgradeableBusinessAutomationLevel && givesAutomationLevel <= _maxGivesUpgradeableBusinessAutomationLevel;
        
                            var sameRarity = givesBusinessData.businessData.businessRarity == givesRarity;
        
                            // Check to ensure that the business data that is being given isn't the business data that is being taken,
                            // particularly if they are businesses whose automation levels overlap.
                            //
                            // For example, if a character returns a business automation range of 5 - 8, and a business has
                            // an automation level range of 7-10. Since the character's perspective doesn't know what your business levels
                            // are, it will just offer businesses if the user has it active which can cause that to be the same business.
                            //
                            // In order to prevent this, skip all times if the take's business is the same as that of the gives'.
                            var thisIsBusinessToBusinessTrade = takesAsset is BusinessData;
                            // Only a business take is compared with the gives entry. A character
                            // take can still be offered the business it belongs to.
                            var businessIsTheSameAsTakes = (takesActiveBusinessData == givesBusinessData) && thisIsBusinessToBusinessTrade;
        
                            // Check to make sure it is a business with the correct takes rarity so that trades fit the needs of the designer.
                            if (givesAutomationInRange && sameRarity && !businessIsTheSameAsTakes)
                            {
                                IProgressData givesProgressData = givesBusinessData.businessData;

                                tradeData.Add(newTradeData(takesAsset, givesProgressData));
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // No relation filter: one trade for this take per active business of the gives rarity.
            foreach (ActiveBusinessData givesBusinessData in seasonData.activeBusinesses)
            {
                var rarityIsSame = givesBusinessData.businessData.businessRarity == givesRarity;

                if (rarityIsSame)
                {
                    IProgressData givesProgressData = givesBusinessData.businessData;

                    tradeData.Add(newTradeData(takesAsset, givesProgressData));
                }
            }
        }

        return tradeData;
    }

    private IEnumerable<TradeData> GenerateTakesCurrencyGivesBusinessTradeData(SeasonData seasonData, UserData.Currency currency)
    {
        var tradeData = new List<TradeData>();

        Func<UserData.Currency, IProgressData, TradeData> newTradeData = (takesCurr, givesProgressData) =>
        {
            TradeData data = RuntimeTradeData.Create(tradeCharacter, removeFromPoolWhenComplete, takesQuantity, takesCurr, givesQuantity, givesProgressData);
            data.name = GenerateTradeDataName(data);

            return data;
        };

        // One trade per active business of the gives rarity, each taking the template's takes
        // currency.
        foreach (ActiveBusinessData givesBusinessData in seasonData.activeBusinesses)
        {
            var rarityIsSame = givesBusinessData.businessData.businessRarity == givesRarity;

            if (rarityIsSame)
            {
                IProgressData givesProgressData = givesBusinessData.businessData;

                tradeData.Add(newTradeData(takesCurrency, givesProgressData));
            }
        }

        return tradeData;
    }

    private List<TradeData> GenerateTakesAssetGivesCharacterTradeData(SeasonData seasonData, IProgressData takesAsset)
    {
        var tradeData = new List<TradeData>();

        Func<IProgressData, IProgressData, TradeData> newTradeData = (takesProgressData, givesProgressData) =>
        {
            TradeData data = RuntimeTradeData.Create(tradeCharacter, removeFromPoolWhenComplete, takesQuantity, takesProgressData, givesQuantity, givesProgressData);
            data.name = GenerateTradeDataName(data);

            return data;
        };

        // NOTE: We currently aren't supporting cards to give back. Once we do, then we might need to allow
        // costume data in the takes data.
        if (takesAsset is CostumeData)
        {
            Debug.LogErrorFormat("{0}: Costumes not supported in Trades", name);
            return tradeData;
        }

        // NOTE: When taking an asset, we should only count active issues as we can only break down cards that are going to
        // be active anyway so that it aids in gameplay and get the player's revenue as the game changing to maximize value.

        if (filterType == FilterType.TargetSameBusiness)
        {
            // A business take needs its business active, then yields one trade per associated
            // character of the gives rarity.
            if (takesAsset is BusinessData)
            {
                var businessData = takesAsset as BusinessData;
                bool playerHasBusinessActive = seasonData.HasActiveBusinessData(businessData);

                if (playerHasBusinessActive)
                {
                    foreach (CharacterData associatedCharacterData in businessData.associatedCharacters)
                    {
                        var rarityIsSame = associatedCharacterData.characterRarity == givesRarity;

                        if (rarityIsSame)
                        {
                            tradeData.Add(newTradeData(takesAsset, associatedCharacterData));
                        }
                    }
                }
            }
            else if (takesAsset is CharacterData)
            {
                var characterData = takesAsset as CharacterData;
                var isNotMultiOwnerCharacter = characterData.businessInfluence == BusinessInfluence.One;

                // Multi-owner character takes produce nothing under this filter.
                if (isNotMultiOwnerCharacter)
                {
                    var businessAssociatedWithCharacter = characterData.upgradeBusinessData;
                    bool playerHasBusinessActive = seasonData.HasActiveBusinessData(businessAssociatedWithCharacter);

                    if (playerHasBusinessActive)
                    {
                        foreach (CharacterData associatedCharacterData in businessAssociatedWithCharacter.associatedCharacters)
                        {
                        var rarityIsSame = associatedCharacterData.characterRarity == givesRarity;
    
                        // Check to ensure that the character data that is being given isn't the character data that is being taken
                        var charactersAreNotTheSame = associatedCharacterData != characterData;
    
                        // Check to make sure it is a character with the correct takes rarity and not the character that is setting the trade
                        // so that trades fit the needs of the designer.
                        if (rarityIsSame && charactersAreNotTheSame)
                        {
                            tradeData.Add(newTradeData(takesAsset, associatedCharacterData));
                        }
                        }
                    }
                }
            }
        }
        else if (filterType == FilterType.TargetDifferentAutomationLevels)
        {
            // A character take is measured by the automation level of its upgrade business. Any
            // other take leaves this null and produces nothing.
            BusinessData businessData = null;

            if (takesAsset is BusinessData)
            {
                businessData = takesAsset as BusinessData;
            }
            else if (takesAsset is CharacterData)
            {
                var characterData = takesAsset as CharacterData;
                businessData = characterData.upgradeBusinessData;
            }

            if (businessData != null)
            {
                ActiveBusinessData takesActiveBusinessData = seasonData.GetActiveBusinessData(businessData);

                // A take whose business is not active in the season produces nothing.
                if (takesActiveBusinessData != null)
                {
                    // Check to make sure the take's is in the correct range
                    var takesAutomationLevel = takesActiveBusinessData.requiredCharacterLevel;
                    // Both bounds are inclusive, and a min above the max lets nothing through.
                    var automationLevelInRange = takesAutomationLevel >= _minTakesUpgradeableBusinessAutomationLevel && takesAutomationLevel <= _maxTakesUpgradeableBusinessAutomationLevel;

                    if (automationLevelInRange)
                    {
                        foreach (ActiveBusinessData givesBusinessData in seasonData.activeBusinesses)
                        {
                            // Check to make sure the give's business data is in the correct range
                            var givesAutomationLevel = givesBusinessData.requiredCharacterLevel;
                            var givesAutomationInRange = givesAutomationLevel >= _minGivesUpgradeableBusinessAutomationLevel && givesAutomationLevel <= _maxGivesUpgradeableBusinessAutomationLevel;

                            if (givesAutomationInRange)
                            {
                                // The offered character is the one each active business requires,
                                // so there is at most one candidate per business in the gives
                                // range.
                                CharacterData givesCharacterData = givesBusinessData.requiredCharacter;
                                var sameRarity = givesCharacterData.characterRarity == givesRarity;

                                // Check to ensure that the character data that is being given isn't the character data that is being taken,
                                // when the takes is a character, which is needed when automation levels are overlapping between the
                                // different businesses.
                                //
                                // For example, if a character returns a character automation range of 5 - 8, and a business has
                                // an automation level range of 7-10. Since the character's perspective doesn't know what your business levels
                                // are, it will just offer businesses if the user has it active which can cause them to be the same character.
                                //
                                // In order to prevent this, skip all times if the take's  character is the same as that of the gives'.
                                var thisIsCharacterToCharacterTrade = takesAsset is CharacterData;
                                // For a business take the as cast yields null, and the type check
                                // keeps this false.
                                var characterIsTheSameAsTakes = (givesCharacterData == (takesAsset as CharacterData)) && thisIsCharacterToCharacterTrade;

                                // Check to ensure that it is the a card with the correct rarity so that it fits the correct criteria.
                                if (sameRarity && !characterIsTheSameAsTakes)
                                {
                                    tradeData.Add(newTradeData(takesAsset, givesCharacterData));
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // No relation filter: the required character of each active business with the gives
            // rarity, skipping the take itself when it is a character.
            foreach (ActiveBusinessData givesBusinessData in seasonData.activeBusinesses)
            {
                CharacterData givesCharacterData = givesBusinessData.requiredCharacter;
                var sameRarity = givesCharacterData.characterRarity == givesRarity;
                var thisIsCharacterToCharacterTrade = takesAsset is CharacterData;
                var characterIsTheSameAsTakes = (givesCharacterData == (takesAsset as CharacterData)) && thisIsCharacterToCharacterTrade;

                if (sameRarity && !characterIsTheSameAsTakes)
                {
                    tradeData.Add(newTradeData(takesAsset, givesCharacterData));
                }
            }
        }

        return tradeData;
    }

    private IEnumerable<TradeData> GenerateTakesCurrencyGivesCharacterTradeData(SeasonData seasonData, UserData.Currency currency)
    {
        var tradeData = new List<TradeData>();

        Func<UserData.Currency, IProgressData, TradeData> newTradeData = (takesCurr, givesProgressData) =>
        {
            TradeData data = RuntimeTradeData.Create(tradeCharacter, removeFromPoolWhenComplete, takesQuantity, takesCurr, givesQuantity, givesProgressData);
            data.name = GenerateTradeDataName(data);

            return data;
        };

        // One trade per active business whose required character has the gives rarity.
        foreach (ActiveBusinessData givesBusinessData in seasonData.activeBusinesses)
        {
            CharacterData characterData = givesBusinessData.requiredCharacter;
            var rarityIsSame = characterData.characterRarity == givesRarity;

            if (rarityIsSame)
            {
                IProgressData givesProgressData = characterData;

                tradeData.Add(newTradeData(takesCurrency, givesProgressData));
            }
        }

        return tradeData;
    }

#endregion Trade Data Generation Methods
}

/// <summary>
///   Dynamically created Dynamic Trade Data object, which is usually created when the player requests a trade.
/// </summary>
public class RuntimeDynamicTradeData : DynamicTradeData
{
    /// <summary>
    /// Set only by Create. It replaces the asset reference that the base class reads.
    /// </summary>
    private CharacterData _tradeCharacter;

    /// <summary>
    ///   The character that is offering this trade.
    /// </summary>
    public override CharacterData tradeCharacter
    {
        get
        {
            return _tradeCharacter;
        }
    }

    /// <summary>
    /// Copies every template setting except the asset reference and fixes the offering character,
    /// so the copy generates trades for that character. The name is copied too, so generated trade
    /// names still end with the template's name.
    /// </summary>
    public static DynamicTradeData Create(CharacterData characterOfferingTrade, DynamicTradeData originalDynamicTradeData)
    {
        // CreateInstance builds an in-memory object, not a project asset.
        RuntimeDynamicTradeData runtimeDynamicTradeData = CreateInstance<RuntimeDynamicTradeData>();
        runtimeDynamicTradeData._tradeCharacter = characterOfferingTrade;

        runtimeDynamicTradeData._removeFromPoolWhenComplete = originalDynamicTradeData.removeFromPoolWhenComplete;
        runtimeDynamicTradeData._takesQuantity = originalDynamicTradeData.takesQuantity;
        runtimeDynamicTradeData._takesCurrency = originalDynamicTradeData.takesCurrency;
        runtimeDynamicTradeData._takesUpgradeable = originalDynamicTradeData.takesUpgradeable;
        runtimeDynamicTradeData._takesRarity = originalDynamicTradeData.takesRarity;
        runtimeDynamicTradeData._givesQuantity = originalDynamicTradeData.givesQuantity;
        runtimeDynamicTradeData._givesCurrency = originalDynamicTradeData.givesCurrency;
        runtimeDynamicTradeData._givesUpgradeable = originalDynamicTradeData.givesUpgradeable;
        runtimeDynamicTradeData._givesRarity = originalDynamicTradeData.givesRarity;

        runtimeDynamicTradeData._upgradeableForUpgradeableTargetSameBusiness = originalDynamicTradeData.upgradeableForUpgradeableTargetSameBusiness;
        runtimeDynamicTradeData._upgradeableForUpgradeableBusinessAutomationLevelRange = originalDynamicTradeData.upgradeableForUpgradeableBusinessAutomationLevelRange;
        runtimeDynamicTradeData._minTakesUpgradeableBusinessAutomationLevel = originalDynamicTradeData.minTakesUpgradeableBusinessAutomationLevel;
        runtimeDynamicTradeData._maxTakesUpgradeableBusinessAutomationLevel = originalDynamicTradeData.maxTakesUpgradeableBusinessAutomationLevel;
        runtimeDynamicTradeData._minGivesUpgradeableBusinessAutomationLevel = originalDynamicTradeData.minGivesUpgradeableBusinessAutomationLevel;
        runtimeDynamicTradeData._maxGivesUpgradeableBusinessAutomationLevel = originalDynamicTradeData.maxGivesUpgradeableBusinessAutomationLevel;

        runtimeDynamicTradeData.name = originalDynamicTradeData.name;

        return runtimeDynamicTradeData;
    }
}
