/*
 * Defines one seasonal goal as a Unity asset: a set of requirement fields, of which normally one
 * is filled in, plus the reward granted when the goal is met. The icon, requirement text, progress
 * amount and claimability methods each walk their own if/else-if chain over the requirement fields
 * and act on the first one that is set, so a goal with several requirements set can be judged by
 * different fields in different methods. Player progress is read from UserData.current, mostly
 * through counters keyed by this asset, so the asset itself holds no per-player state.
 * PreloadRewardCrate and UnloadRewardCrate bracket the use of the reward crate.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using UnityEngine;
using Random = System.Random;

[CreateAssetMenu(menuName = "Data/Seasons/Goal Target Data")]
public class GoalTargetData : ScriptableObject
{
    /// <summary>
    /// Compared with the player's current cash balance, not with cash collected since the goal
    /// began. Any non-zero value selects this requirement, because the chains test it with != 0.
    /// </summary>
    [Header("Currency Requirement")]
    [SerializeField]
    double _cashRequired;

    /// <summary>
    /// Progress comes from UserData.current.GetGoalCashCollected(this), a per-goal counter kept by
    /// UserData.
    /// </summary>
    [SerializeField]
    double _cashCollectRequired;

    /// <summary>
    /// Progress comes from GetGoalLiquorCollected(this). The requirement text names the currency
    /// but shows no amount.
    /// </summary>
    [SerializeField]
    double _liquorCollectRequired;

    /// <summary>
    /// Tested with &gt; 0, so a zero or negative value leaves this requirement unselected.
    /// </summary>
    [SerializeField]
    double _spendLiquorRequired;

    /// <summary>
    /// Progress comes from GetGoalHashCoinsSpent(this). The icon for this requirement comes from
    /// the hash coin currency settings rather than from GetCurrencySpriteFromCurrency.
    /// </summary>
    [SerializeField]
    double _spendHashCoinsRequired;

    /// <summary>
    /// The real cash target is not stored here but read per player from
    /// GetGoalDynamicCashRequired(this). In CanClaimGoal a non-null equation is enough to select
    /// this branch, while the text and amount chains also need that target to be above 0.
    /// </summary>
    [SerializeField][EconomyDisplay("dynamicCashCollectRequired")]
    EconomyEquation _dynamicCashCollectRequired;

    [SerializeField]
    int _dynamicCashDurationFallback;

    /// <summary>
    /// Progress comes from GetGoalCardsCollected(this). Only values above 0 select it.
    /// </summary>
    [Header("Card Requirement")]
    [SerializeField]
    double _cardsCollectRequired;

    /// <summary>
    /// Names a single business whose level is checked against _businessLevelToReach. In
    /// GetRequiredAmount, a business the player has not built counts as level 0.
    /// </summary>
    [Header("Business Level Requirement")]
    [SerializeField][WeakReference]
    AssetReferenceBusinessData _businessDataForLevelGoalAssetReference;

    /// <summary>
    /// Shared threshold: it is the target level for the single business above and also the
    /// per-business level counted by the _numberOfBusinessLevelToReach goal.
    /// </summary>
    [SerializeField]
    [Tooltip("The Goal will be met when a ceratin level of reward Business is reached")]
    int _businessLevelToReach;

    /// <summary>
    /// Count of the player's businesses that must each be at or above _businessLevelToReach, for
    /// example 3 businesses at level 10.
    /// </summary>
    [SerializeField]
    int _numberOfBusinessLevelToReach;

    /// <summary>
    /// The level for this goal is read straight from the CharacterData's level, not looked up in
    /// UserData.
    /// </summary>
    [Header("Upgrade Requirement")]
    [SerializeField][WeakReference]
    AssetReferenceCharacterData _characterToUpgradeAssetReference;

    /// <summary>
    /// Shared threshold for the single-character goal above and for the
    /// _numberOFCharactersToUpgrade count goal.
    /// </summary>
    [SerializeField]
    int _characterCardLevelToReach;

    /// <summary>
    /// Number of player characters whose level must be at least _characterCardLevelToReach.
    /// </summary>
    [SerializeField]
    [Tooltip("How many characters to get to a specific level")]
    int _numberOFCharactersToUpgrade;

    /// <summary>
    /// Progress comes from GetGoalCharacterUpgradesCompleted(this), a per-goal counter rather than
    /// a level check.
    /// </summary>
    [SerializeField]
    [Tooltip("The number of character upgrades to complete")]
    int _numberOfCharacterUpgradesRequired;

    /// <summary>
    /// Compared using the business's GetUpgradeLevel(), not its level, so it tracks upgrades
    /// separately from the level goals above.
    /// </summary>
    [SerializeField][WeakReference]
    AssetReferenceBusinessData _businessToUpgradeAssetReference;

    /// <summary>
    /// Shared threshold for the single business upgrade goal and the _numberOFBusinessesToUpgrade
    /// count goal.
    /// </summary>
    [SerializeField]
    int _businessCardLevelToReach;

    /// <summary>
    /// Number of player businesses whose GetUpgradeLevel() must reach _businessCardLevelToReach.
    /// </summary>
    [SerializeField]
    [Tooltip("How many businesses to get to a specific level")]
    int _numberOFBusinessesToUpgrade;

    /// <summary>
    /// Progress comes from GetGoalBusinessUpgradesCompleted(this).
    /// </summary>
    [SerializeField]
    [Tooltip("The number of business upgrades to complete")]
    int _numberOfBusinessUpgradesRequired;

    /// <summary>
    /// CanClaimGoal needs both this reference and _numberOfCollect to be set. The text and amount
    /// chains select on _numberOfCollect alone.
    /// </summary>
    [Header("Business Collect Requirement")]
    [SerializeField][WeakReference]
    AssetReferenceBusinessData _businessToCollectAssetReference;

    /// <summary>
    /// Compared with the Business instance's own numberOfCollect counter, which is not keyed by
    /// goal.
    /// </summary>
    [SerializeField]
    int _numberOfCollect;

    /// <summary>
    /// Met when any player business uses this data and is built. Progress is reported as 0 or 1 out
    /// of 1.
    /// </summary>
    [Header("Business to Own Requirement")]
    [SerializeField][WeakReference]
    AssetReferenceBusinessData _businessToOwnAssetReference;

    /// <summary>
    /// CanClaimGoal needs a matching business that is both purchased and has auto collect.
    /// GetRequiredAmount only checks hasAutoCollect on the instance found by data lookup.
    /// </summary>
    [Header("Business Purchase Auto Collect Requirement")]
    [SerializeField][WeakReference]
    AssetReferenceBusinessData _businessToPurchaseAutoCollectAssetReference;

    /// <summary>
    /// Compared with the player's total from GetTotalCustomers(), not with a per-goal counter.
    /// </summary>
    [Header("Customer Requirement")]
    [SerializeField]
    int _totalCustomersRequired;

    /// <summary>
    /// Progress comes from GetGoalCustomersPurchased(this). CanClaimGoal checks this before
    /// _totalCustomersRequired, while the text and amount chains check _totalCustomersRequired
    /// first.
    /// </summary>
    [SerializeField]
    int _customersToPurchase;

    /// <summary>
    /// CrateType.None means no crate requirement. The icon, text and claim checks each handle only
    /// some crate types.
    /// </summary>
    [Header("Crate Requirements")]
    [SerializeField]
    CrateType _crateTypeToOpen;

    /// <summary>
    /// Progress comes from GetCrateTypeAmount(this, _crateTypeToOpen). CanClaimGoal selects the
    /// crate branch on the type alone, so this count can be 0 there.
    /// </summary>
    [SerializeField]
    int _numberOfCratesToOpen;

    /// <summary>
    /// Progress comes from GetGoalTradesCompleted(this).
    /// </summary>
    [Header("Trades Requirement")]
    [SerializeField]
    int _numberOfTradesRequired;

    /// <summary>
    /// Which reward applies depends on the caller. hasReward and GetRewardIcon below test the
    /// reward fields in different orders, and GetRewardIcon checks the cards asset before the
    /// crate.
    /// </summary>
    [Header("Rewards (Only first reward found is applied)")]
    [SerializeField][WeakReference]
    [Tooltip("This character is bailed out when the goal is met")]
    AssetReferenceCharacterData _rewardCharacterAssetReference;

    [SerializeField][WeakReference]
    [Tooltip("This crate will be rewarded when the goal is met")]
    AssetReferenceCrateData _rewardCrateAssetReference;

    [SerializeField][WeakReference]
    [Tooltip("These cards will be rewarded when the goal is met")]
    AssetReferenceCardCrateItemData _rewardAssetReference;

    /// <summary>
    /// UserData.Currency.None means no currency reward. A currency also needs _rewardAmount to
    /// count in hasReward.
    /// </summary>
    [SerializeField]
    [Tooltip("This currency will be rewarded when the goal is met")]
    UserData.Currency _rewardCurrency;

    /// <summary>
    /// An equation rather than a number, so the final amount is resolved elsewhere. hasReward only
    /// checks that the reference is non-null.
    /// </summary>
    [SerializeField][EconomyDisplay("rewardAmount")]
    [Tooltip("The amount to be rewarded (Only valid for cards and currency)")]
    EconomyEquation _rewardAmount;

    /// <summary>
    /// Used as the whole requirement text whenever its localized value differs from
    /// LocalizableString.DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING, which comes before every
    /// requirement field.
    /// </summary>
    [Header("Data")]
    [SerializeField]
    [Tooltip("Appears on the Goal Bar")]
    LocalizableString _overrideRequirementText;

    /// <summary>
    /// Exposed through rewardDescription and not read by any method in this class.
    /// </summary>
    [SerializeField]
    [Tooltip("Appears on the \"Goal Reward Dialog\"")]
    LocalizableString _rewardDescription;

    double _previousCashValue;

    #region Properties

    public double cashRequired
    {
        get { return _cashRequired; }
    }

    public double cashCollectRequired
    {
        get { return _cashCollectRequired; }
    }

    public double liquorCollectRequired
    {
        get { return _liquorCollectRequired; }
    }

    public double spendLiquorRequired
    {
        get { return _spendLiquorRequired; }
    }

    public double spendHashCoinsRequired
    {
        get { return _spendHashCoinsRequired; }
    }

    public EconomyEquation dynamicCashCollectRequired
    {
        get { return _dynamicCashCollectRequired; }
    }

    public int dynamicCashDurationFallback
    {
        get { return _dynamicCashDurationFallback; }
    }

    public double cardsCollectRequired
    {
        get { return _cardsCollectRequired; }
    }

    /// <summary>
    /// Returns whatever the reference's asset member yields. Every method here treats null from
    /// these reference properties as "requirement not set".
    /// </summary>
    public BusinessData businessDataForLevelGoal
    {
        get { return _businessDataForLevelGoalAssetReference.asset; }
    }

    public int businessLevelToReach
    {
        get { return _businessLevelToReach; }
    }

    public int numberOfBusinessLevelToReach
    {
        get { return _numberOfBusinessLevelToReach; }
    }

    public CharacterData characterToUpgrade
    {
        get { return _characterToUpgradeAssetReference.asset; }
    }

    public int characterCardLevelToReach
    {
        get { return _characterCardLevelToReach; }
    }

    public int numberOFCharactersToUpgrade
    {
        get { return _numberOFCharactersToUpgrade; }
    }

    public int numberOfCharacterUpgradesRequired
    {
        get { return _numberOfCharacterUpgradesRequired; }
    }

    public BusinessData businessToUpgrade
    {
        get { return _businessToUpgradeAssetReference.asset; }
    }

    public int businessCardLevelToReach
    {
        get { return _businessCardLevelToReach; }
    }

    public int numberOFBusinessesToUpgrade
    {
        get { return _numberOFBusinessesToUpgrade; }
    }

    public int numberOfBusinessUpgradesRequired
    {
        get { return _numberOfBusinessUpgradesRequired; }
    }

    public BusinessData businessToCollect
    {
        get { return _businessToCollectAssetReference.asset; }
    }

    public int numberOfCollect
    {
        get { return _numberOfCollect; }
    }

    public BusinessData businessToOwn
    {
        get { return _businessToOwnAssetReference.asset; }
    }

    public BusinessData businessToPurchaseAutoCollect
    {
        get { return _businessToPurchaseAutoCollectAssetReference.asset; }
    }

    public int totalCustomersRequired
    {
        get { return _totalCustomersRequired; }
    }

    public int customersToPurchase
    {
        get { return _customersToPurchase; }
    }

    public CrateType crateTypeToOpen
    {
        get { return _crateTypeToOpen; }
    }

    public int numberOfCratesToOpen
    {
        get { return _numberOfCratesToOpen; }
    }

    public int numberOfTradesRequired
    {
        get { return _numberOfTradesRequired; }
    }

    public CharacterData rewardCharacter
    {
        get { return _rewardCharacterAssetReference.asset; }
    }

    public CrateData rewardCrate
    {
        get { return _rewardCrateAssetReference.asset; }
    }

    public CardCrateItemData rewardAsset
    {
        get { return _rewardAssetReference.asset; }
    }

    public UserData.Currency rewardCurrency
    {
        get { return _rewardCurrency;}
    }

    public EconomyEquation rewardAmount
    {
        get { return _rewardAmount; }
    }

    public LocalizableString rewardDescription
    {
        get { return _rewardDescription; }
    }

    /// <summary>
    /// Auto-property without a serialized backing field, so Unity does not save it with the asset.
    /// Nothing in this class sets or reads it.
    /// </summary>
    public bool characterRewardIsCards { get; set; }

    public bool hasReward
    {
        // True for a character or crate alone, but cards and currency also need a non-null
        // _rewardAmount. For example, currency Cash with no amount equation gives false.
        get { return (rewardCharacter != null || rewardCrate != null || ((rewardAsset != null && rewardAmount != null) || (rewardCurrency != UserData.Currency.None && rewardAmount != null))); }
    }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Picks the first matching requirement: cash kinds, then liquor, hash coins, crates, then the
    /// remaining kinds in the else branch. When large is true it uses the large variant where one
    /// exists; some icons, such as the currency and crate icons and the character head, have a
    /// single size.
    /// </summary>
    public Sprite GetGoalIcon(bool large = false)
    {
        // A non-null dynamic equation counts here even when the player's dynamic target is 0,
        // unlike in the text and amount chains.
        if (cashRequired > 0 || cashCollectRequired > 0 || dynamicCashCollectRequired != null)
        {
            return DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);
        }
        else if (liquorCollectRequired > 0 || spendLiquorRequired > 0)
        {
            return DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
        }
        else if (spendHashCoinsRequired > 0)
        {
            return DataManager.instance.coreConfigurationData.hashcoinCurrencySettings.icon;
        }
        else if (numberOfCratesToOpen > 0 && crateTypeToOpen != CrateType.None)
        {
            if (crateTypeToOpen == CrateType.Timer)
            {
                return DataManager.instance.coreConfigurationData.timedTrunkIcon.asset;
            }
            else if (crateTypeToOpen == CrateType.Breakpoint)
            {
                return large ? DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset : DataManager.instance.coreConfigurationData.allBusinessesIconSmall.asset;
            }
            else if (crateTypeToOpen == CrateType.Cash)
            {
                return DataManager.instance.coreConfigurationData.cashCurrencySettings.icon;
            }
            else if (crateTypeToOpen == CrateType.GoalBronze || crateTypeToOpen == CrateType.StoreBronze)
            {
                return DataManager.instance.coreConfigurationData.bronzeCrateClosedIcon.asset;
            }
            else if (crateTypeToOpen == CrateType.GoalSilver || crateTypeToOpen == CrateType.StoreSilver)
            {
                return DataManager.instance.coreConfigurationData.silverCrateClosedIcon.asset;
            }
            else if (crateTypeToOpen == CrateType.GoalGold || crateTypeToOpen == CrateType.StoreGold)
            {
                return DataManager.instance.coreConfigurationData.goldCrateClosedIcon.asset;
            }
            else if (crateTypeToOpen == CrateType.GoalLegendary || crateTypeToOpen == CrateType.StoreLegendary)
            {
                return DataManager.instance.coreConfigurationData.legendaryCrateClosedIcon.asset;
            }
        }
        else
        {
            // Order inside this branch differs from the text chain: the count-based upgrade and
            // customer goals come before the single business and character references.
            if (cardsCollectRequired > 0)
            {
                return DataManager.instance.coreConfigurationData.genericCardIcon.asset;
            }
            else if (numberOfBusinessUpgradesRequired > 0 || totalCustomersRequired > 0 || _customersToPurchase > 0)
            {
                return large ? DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset : DataManager.instance.coreConfigurationData.allBusinessesIconSmall.asset;
            }
            else if (numberOfCharacterUpgradesRequired > 0)
            {
                return large ? DataManager.instance.coreConfigurationData.allCharactersIconLarge.asset : DataManager.instance.coreConfigurationData.allCharactersIconSmall.asset;
            }
            else if (businessDataForLevelGoal != null)
            {
                return large ? businessDataForLevelGoal.iconSprite : businessDataForLevelGoal.smallIconSprite;
            }
            else if (businessToCollect != null)
            {
                return large ? businessToCollect.iconSprite : businessToCollect.smallIconSprite;
            }
            else if (businessToOwn != null)
            {
                return large ? businessToOwn.iconSprite : businessToOwn.smallIconSprite;
            }
            else if (businessToPurchaseAutoCollect != null)
            {
                return large ? businessToPurchaseAutoCollect.iconSprite : businessToPurchaseAutoCollect.smallIconSprite;
            }
            else if (businessToUpgrade != null)
            {
                return large ? businessToUpgrade.iconSprite : businessToUpgrade.smallIconSprite;
            }
            else if (characterToUpgrade != null)
            {
                // Characters have one head sprite, so large is ignored here.
                return characterToUpgrade.defaultHeadSprite;
            }
            else if (numberOFBusinessesToUpgrade > 0 || numberOfBusinessLevelToReach > 0)
            {
                return large ? DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset : DataManager.instance.coreConfigurationData.allBusinessesIconSmall.asset;
            }
            else if (numberOFCharactersToUpgrade > 0)
            {
                return large ? DataManager.instance.coreConfigurationData.allCharactersIconLarge.asset : DataManager.instance.coreConfigurationData.allCharactersIconSmall.asset;
            }
            else if (numberOfTradesRequired > 0)
            {
                return large ? DataManager.instance.coreConfigurationData.tradeIconLarge.asset : DataManager.instance.coreConfigurationData.tradeIconSmall.asset;
            }
        }

        // No requirement matched, or a crate type without an icon.
        return null;
    }

    /// <summary>
    /// Checks character, then cards asset, then crate, then currency, and returns the first one's
    /// icon. Unlike hasReward, it does not require _rewardAmount for cards or currency.
    /// </summary>
    public Sprite GetRewardIcon()
    {
        if (rewardCharacter != null)
        {
            // Any exception while reading the head sprite is swallowed and turns into a null icon,
            // so callers must handle null.
            try
            {
                return rewardCharacter.defaultHeadSprite;
            }
            catch
            {
                return null;
            }
        }
        else if (rewardAsset != null)
        {
            return rewardAsset.GetDisplayIcon();
        }
        else if(rewardCrate != null)
        {
            // The true argument is passed straight to GetChestIconForType along with the crate's
            // chestArt.
            return DataManager.instance.coreConfigurationData.GetChestIconForType(rewardCrate.chestArt, true);
        }
        else if (rewardCurrency != UserData.Currency.None)
        {
            return DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(rewardCurrency);
        }
        return null;
    }

    /// <summary>
    /// Returns the localized requirement line for the first requirement set, or the override text.
    /// Some branches format in their numbers, while others return fixed text with no amount, such
    /// as cash collected and cards collected.
    /// </summary>
    public string GetRequirementText()
    {
        // GetLocalized is called a second time on return, so the override is localized twice when
        // it is used.
        if (_overrideRequirementText.GetLocalized() != LocalizableString.DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING)
        {
            return _overrideRequirementText.GetLocalized();
        }
        else if (cashRequired != 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalCashRequired.FormatLocalized(cashRequired);
        }
        else if (cashCollectRequired != 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalCashCollectRequired.GetLocalized();
        }
        else if (dynamicCashCollectRequired != null && UserData.current.GetGoalDynamicCashRequired(this) > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalCashCollectRequired.GetLocalized();
        }
        else if (liquorCollectRequired != 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalLiquorCollectRequired.FormatLocalized(DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Liquor));
        }
        else if (spendLiquorRequired > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalSpendLiquorRequired.FormatLocalized(spendLiquorRequired, DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Liquor));
        }
        else if (spendHashCoinsRequired > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalSpendHashCoinsRequired.FormatLocalized(spendHashCoinsRequired);
        }
        else if (cardsCollectRequired > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalCardsCollectRequired.GetLocalized();
        }
        else if (businessDataForLevelGoal != null)
        {
            // Looks up the player's Business instance for the data to use its display name rather
            // than the data's own name.
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessDataForLevelGoal);
            return DataManager.instance.uiLocalizationSettings.goalBusinessLevelRequired.FormatLocalized(b.GetDisplayName(), businessLevelToReach);
        }
        else if (numberOfBusinessLevelToReach != 0)
        {
            // Passes the level first and the count second, for example 10 and 3 for "3 businesses
            // at level 10", depending on the localized format.
            return DataManager.instance.uiLocalizationSettings.goalNumberOfBusinessLevelRequired.FormatLocalized(businessLevelToReach, numberOfBusinessLevelToReach);
        }
        else if (numberOfBusinessUpgradesRequired > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalNumberOfBusinessUpgradesRequired.GetLocalized();
        }
        else if (characterToUpgrade != null)
        {
            return DataManager.instance.uiLocalizationSettings.goalCharacterToUpgrade.FormatLocalized(characterToUpgrade.displayName, characterCardLevelToReach);
        }
        else if (numberOFCharactersToUpgrade != 0 && characterCardLevelToReach != 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalNumberOfCharactersToUpgrade.FormatLocalized(numberOFCharactersToUpgrade, characterCardLevelToReach);
        }
        else if (businessToUpgrade != null && businessCardLevelToReach != 0)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToUpgrade);
            return DataManager.instance.uiLocalizationSettings.goalBusinessToUpgrade.FormatLocalized(b.GetDisplayName(), businessCardLevelToReach);
        }
        else if (numberOFBusinessesToUpgrade != 0 && businessCardLevelToReach != 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalNumberOfBusinessesToUpgrade.FormatLocalized(numberOFBusinessesToUpgrade, businessCardLevelToReach);
        }
        else if (numberOfCharacterUpgradesRequired > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalNumberOfCharacterUpgradesRequired.GetLocalized();
        }
        else if (businessToPurchaseAutoCollect != null)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToPurchaseAutoCollect);
            return DataManager.instance.uiLocalizationSettings.goalBusinessToPurchaseAutoCollect.FormatLocalized(b.GetDisplayName());
        }
        else if (totalCustomersRequired > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalTotalCustomersRequired.FormatLocalized(totalCustomersRequired);
        }
        else if (_customersToPurchase > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalCustomersToPurchase.FormatLocalized(_customersToPurchase);
        }
        else if (numberOfCollect != 0)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToCollect);
            return DataManager.instance.uiLocalizationSettings.goalBusinessToCollectFrom.FormatLocalized(b.GetDisplayName());
        }
        else if (businessToOwn != null)
        {
            // Uses the data's displayName directly, unlike the other business branches, which go
            // through the player's Business instance.
            return DataManager.instance.uiLocalizationSettings.goalBusinessToOwn.FormatLocalized(businessToOwn.displayName);
        }
        else if (numberOfCratesToOpen > 0)
        {
            // Only the bronze, silver, gold, timer and breakpoint types have text. Other types,
            // such as Cash or the legendary ones, end at the string.Empty return.
            if (crateTypeToOpen == CrateType.GoalBronze || crateTypeToOpen == CrateType.StoreBronze)
            {
                return DataManager.instance.uiLocalizationSettings.goalLowCratesToOpen.GetLocalized();
            }
            else if (crateTypeToOpen == CrateType.GoalSilver || crateTypeToOpen == CrateType.StoreSilver)
            {
                return DataManager.instance.uiLocalizationSettings.goalMidCratesToOpen.GetLocalized();
            }
            else if (crateTypeToOpen == CrateType.GoalGold || crateTypeToOpen == CrateType.StoreGold)
            {
                return DataManager.instance.uiLocalizationSettings.goalHighCratesToOpen.GetLocalized();
            }
            else if (crateTypeToOpen == CrateType.Timer)
            {
                return DataManager.instance.uiLocalizationSettings.goalTimerCratesToOpen.GetLocalized();
            }
            else if (crateTypeToOpen == CrateType.Breakpoint)
            {
                return DataManager.instance.uiLocalizationSettings.goalBreakpointCratesToOpen.GetLocalized();
            }
        }
        else if (numberOfTradesRequired > 0)
        {
            return DataManager.instance.uiLocalizationSettings.goalNumberOfTradesRequired.FormatLocalized(numberOfTradesRequired);
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the target and writes the player's progress into currentAmount, so callers can show
    /// "current / required". Both start at 0, so a goal with nothing set, or a branch whose
    /// business lookup returns null, reports 0 / 0.
    /// </summary>
    public double GetRequiredAmount(ref double currentAmount)
    {
        // The incoming value is discarded, so callers need not initialize the ref argument
        // meaningfully.
        currentAmount = 0;
        double requiredAmount = 0;
        if (cashRequired != 0)
        {
            currentAmount = UserData.current.cash;
            requiredAmount = cashRequired;
        }
        else if (cashCollectRequired != 0)
        {
            currentAmount = UserData.current.GetGoalCashCollected(this);
            requiredAmount = cashCollectRequired;
        }
        else if (dynamicCashCollectRequired != null && UserData.current.GetGoalDynamicCashRequired(this) > 0)
        {
            currentAmount = UserData.current.GetGoalCashCollected(this);
            requiredAmount = UserData.current.GetGoalDynamicCashRequired(this);
        }
        else if (liquorCollectRequired != 0)
        {
            currentAmount = UserData.current.GetGoalLiquorCollected(this);
            requiredAmount = liquorCollectRequired;
        }
        else if (spendLiquorRequired > 0)
        {
            currentAmount = UserData.current.GetGoalLiquorSpent(this);
            requiredAmount = spendLiquorRequired;
        }
        else if (spendHashCoinsRequired > 0)
        {
            currentAmount = UserData.current.GetGoalHashCoinsSpent(this);
            requiredAmount = spendHashCoinsRequired;
        }
        else if (cardsCollectRequired > 0)
        {
            currentAmount = UserData.current.GetGoalCardsCollected(this);
            requiredAmount = cardsCollectRequired;
        }
        else if (businessDataForLevelGoal != null)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessDataForLevelGoal);
            // A missing or unbuilt business reports level 0 against businessLevelToReach, so the
            // bar shows no progress until the business is built.
            if (b != null)
            {
                if (b.isBuilt)
                {
                    currentAmount = b.level;
                }
                else
                {
                    currentAmount = 0;
                }
            }
            else
            {
                currentAmount = 0;
            }
            requiredAmount = businessLevelToReach;
        }
        else if (numberOfBusinessLevelToReach != 0)
        {
            var totalBusinessesCompleted = 0;
            // Counts every business at or above the shared level. For example, with levels 12, 9
            // and 10 and a threshold of 10, the current amount is 2 out of a required 3.
            foreach (Business business in UserData.current.businesses)
            {
                if (business.level >= businessLevelToReach)
                {
                    totalBusinessesCompleted++;
                }
            }

            currentAmount = totalBusinessesCompleted;
            requiredAmount = numberOfBusinessLevelToReach;
        }
        else if (numberOfBusinessUpgradesRequired > 0)
        {
            currentAmount = UserData.current.GetGoalBusinessUpgradesCompleted(this);
            requiredAmount = numberOfBusinessUpgradesRequired;
        }
        else if (characterToUpgrade != null)
        {
            // Reads the level straight from the CharacterData, so progress follows that asset's
            // level property rather than a UserData lookup.
            currentAmount = characterToUpgrade.level;
            requiredAmount = characterCardLevelToReach;
        }
        else if (numberOFCharactersToUpgrade != 0)
        {
            var totalCharactersCompleted = 0;
            foreach (Character character in UserData.current.characters)
            {
                if (character.level >= characterCardLevelToReach)
                {
                    totalCharactersCompleted++;
                }
            }

            currentAmount = totalCharactersCompleted;
            requiredAmount = _numberOFCharactersToUpgrade;
        }
        else if (businessToUpgrade != null)
        {
            // If the player has no instance for this business, both values stay 0.
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToUpgrade);
            if (b != null)
            {
                currentAmount = b.GetUpgradeLevel();
                requiredAmount = businessCardLevelToReach;
            }
        }
        else if (numberOFBusinessesToUpgrade != 0)
        {
            var totalBusinessesCompleted = 0;
            foreach (Business business in UserData.current.businesses)
            {
                if (business.GetUpgradeLevel() >= businessCardLevelToReach)
                {
                    totalBusinessesCompleted++;
                }
            }

            currentAmount = totalBusinessesCompleted;
            requiredAmount = numberOFBusinessesToUpgrade;
        }
        else if (numberOfCharacterUpgradesRequired > 0)
        {
            currentAmount = UserData.current.GetGoalCharacterUpgradesCompleted(this);
            requiredAmount = numberOfCharacterUpgradesRequired;
        }
        else if (businessToPurchaseAutoCollect != null)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToPurchaseAutoCollect);
            if (b != null)
            {
                // Reports 1 once the business has auto collect, without the purchased check that
                // CanClaimGoal adds.
                currentAmount = b.hasAutoCollect ? 1 : 0;
                requiredAmount = 1;
            }
        }
        else if (totalCustomersRequired > 0)
        {
            currentAmount = UserData.current.GetTotalCustomers();
            requiredAmount = totalCustomersRequired;
        }
        else if (_customersToPurchase > 0)
        {
            currentAmount = UserData.current.GetGoalCustomersPurchased(this);
            requiredAmount = _customersToPurchase;
        }
        else if (numberOfCollect != 0)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToCollect);
            if (b != null)
            {
                // Uses the instance's running collect count, which is not reset per goal here.
                currentAmount = b.numberOfCollect;
                requiredAmount = numberOfCollect;
            }
        }
        else if (businessToOwn != null)
        {
            bool foundMatch = false;
            // Stops at the first built business whose data matches. Several matching instances
            // still give at most 1.
            foreach (var b in UserData.current.businesses)
            {
                if (b.businessData == businessToOwn && b.isBuilt)
                {
                    foundMatch = true;
                    break;
                }
            }
            currentAmount = foundMatch ? 1 : 0;
            requiredAmount = 1;
        }
        else if (numberOfCratesToOpen > 0)
        {
            // The crate type is passed through, so counts are tracked per goal and per type by
            // UserData.
            currentAmount = UserData.current.GetCrateTypeAmount(this, crateTypeToOpen);
            requiredAmount = numberOfCratesToOpen;
        }
        else if (numberOfTradesRequired > 0)
        {
            currentAmount = UserData.current.GetGoalTradesCompleted(this);
            requiredAmount = numberOfTradesRequired;
        }

        // Zero when no branch set it, which callers can use to detect a goal with no measurable
        // requirement.
        return requiredAmount;
    }

    /// <summary>
    /// A goal UserData already marks as complete can never be claimed again, and credit completion
    /// overrides every requirement. Otherwise the first requirement set in this chain decides,
    /// using the same per-goal counters as GetRequiredAmount, though the chain order and conditions
    /// differ in places.
    /// </summary>
    public bool CanClaimGoal()
    {
        UserData userData = UserData.current;

        if (userData.IsGoalComplete(this))
        {
            return false;
        }
        else if (IsCompletedViaCredit())
        {
            return true;
        }
        else if (cashRequired != 0)
        {
            return (userData.cash >= cashRequired);
        }
        else if (cashCollectRequired != 0)
        {
            return (userData.GetGoalCashCollected(this) >= cashCollectRequired);
        }
        else if (dynamicCashCollectRequired != null)
        {
            // The target is read once and reused. A negative value blocks the claim, while a
            // target of 0 is not rejected here.
            double dynamicCashRequired = userData.GetGoalDynamicCashRequired(this);

            if (dynamicCashRequired < 0)
            {
                return false;
            }
            else
            {
                return (userData.GetGoalCashCollected(this) >= dynamicCashRequired);
            }
        }
        else if (liquorCollectRequired != 0)
        {
            return (userData.GetGoalLiquorCollected(this) >= liquorCollectRequired);
        }
        else if (spendLiquorRequired > 0)
        {
            return (userData.GetGoalLiquorSpent(this) >= spendLiquorRequired);
        }
        else if (spendHashCoinsRequired > 0)
        {
            return (userData.GetGoalHashCoinsSpent(this) >= spendHashCoinsRequired);
        }
        else if (cardsCollectRequired > 0)
        {
            return (userData.GetGoalCardsCollected(this) >= cardsCollectRequired);
        }
        else if (businessDataForLevelGoal != null && businessLevelToReach != 0)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessDataForLevelGoal);
            // A null lookup means the player has no such business, so the claim fails instead of
            // throwing.
            return (b != null && b.level >= businessLevelToReach);
        }
        else if (numberOfBusinessLevelToReach != 0)
        {
            var totalBusinessesCompleted = 0;
            foreach (Business business in userData.businesses)
            {
                if (business.level >= businessLevelToReach)
                {
                    totalBusinessesCompleted++;
                }
            }

            return totalBusinessesCompleted >= numberOfBusinessLevelToReach;
        }
        else if (numberOfBusinessUpgradesRequired > 0)
        {
            return (userData.GetGoalBusinessUpgradesCompleted(this) >= numberOfBusinessUpgradesRequired);
        }
        else if (characterToUpgrade != null && characterCardLevelToReach != 0)
        {
            return (characterToUpgrade.level >= characterCardLevelToReach);
        }
        else if (numberOFCharactersToUpgrade != 0)
        {
            var totalCharactersCompleted = 0;
            foreach (Character character in UserData.current.characters)
            {
                if (character.level >= characterCardLevelToReach)
                {
                    totalCharactersCompleted++;
                }
            }

            return totalCharactersCompleted >= numberOFCharactersToUpgrade;
        }
        else if (businessToUpgrade != null && businessCardLevelToReach != 0)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToUpgrade);
            return (b != null && b.GetUpgradeLevel() >= businessCardLevelToReach);
        }
        else if (numberOFBusinessesToUpgrade != 0)
        {
            var totalBusinessesCompleted = 0;
            foreach (Business business in UserData.current.businesses)
            {
                if (business.GetUpgradeLevel() >= businessCardLevelToReach)
                {
                    totalBusinessesCompleted++;
                }
            }

            return totalBusinessesCompleted >= numberOFBusinessesToUpgrade;
        }
        else if (numberOfCharacterUpgradesRequired > 0)
        {
            return (userData.GetGoalCharacterUpgradesCompleted(this) >= numberOfCharacterUpgradesRequired);
        }
        else if (businessToCollect != null && numberOfCollect != 0)
        {
            var b = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessToCollect);
            return (b != null && b.numberOfCollect >= numberOfCollect);
        }
        else if(businessToOwn != null)
        {
            foreach (var b in UserData.current.businesses)
            {
                if (b.businessData == businessToOwn && b.isBuilt)
                {
                    return true;
                }
            }
            return false;
        }
        else if (businessToPurchaseAutoCollect != null)
        {
            // Requires purchased as well as auto collect, so a business that reports
            // hasAutoCollect without being purchased does not satisfy the goal.
            foreach (Business business in UserData.current.businesses)
            {
                if (business.businessData == businessToPurchaseAutoCollect && business.purchased && business.hasAutoCollect)
                {
                    return true;
                }
            }

            return false;
        }
        else if (_customersToPurchase > 0)
        {
            return userData.GetGoalCustomersPurchased(this) >= _customersToPurchase;
        }
        else if (totalCustomersRequired > 0)
        {
            return (userData.GetTotalCustomers() >= totalCustomersRequired);
        }
        else if (crateTypeToOpen != CrateType.None)
        {
            return (userData.GetCrateTypeAmount(this, crateTypeToOpen) >= numberOfCratesToOpen);
        }
        else if (numberOfTradesRequired > 0)
        {
            return (userData.GetGoalTradesCompleted(this) >= numberOfTradesRequired);
        }

        // Nothing set, or no requirement branch matched.
        return false;
    }

    /// <summary>
    /// False when there is no reward crate. Otherwise the answer comes from the crate data itself.
    /// </summary>
    public bool CrateContainsUnlockedCharacter()
    {
        return rewardCrate != null && rewardCrate.ContainsUnlockedCharacter();
    }

    /// <summary>
    /// Null when there is no reward crate. Otherwise the crate decides which character, if any, it
    /// unlocks.
    /// </summary>
    public CharacterData GetUnlockedCharacterDataFromCrate()
    {
        return rewardCrate != null ? rewardCrate.GetUnlockedCharacterData() : null;
    }

    /// <summary>
    /// Compares this asset by reference with the goal tracked in the easy, medium and hard states
    /// in that order, and returns the completedViaCredit flag of the first match. A goal not
    /// tracked in any state gives false.
    /// </summary>
    public bool IsCompletedViaCredit()
    {
        if (UserData.current.easyGoalState.GetTrackedGoal() == this)
        {
            return UserData.current.easyGoalState.completedViaCredit;
        }
        else if (UserData.current.mediumGoalState.GetTrackedGoal() == this)
        {
            return UserData.current.mediumGoalState.completedViaCredit;
        }
        else if (UserData.current.hardGoalState.GetTrackedGoal() == this)
        {
            return UserData.current.hardGoalState.completedViaCredit;
        }

        return false;
    }

    /// <summary>
    /// Preloads the reward crate, if one is set
    /// </summary>
    public Coroutine PreloadRewardCrate()
    {
        // Runs the load as a TaskManager task and returns the started Coroutine, so callers can
        // yield on it until the crate is loaded.
        return TaskManager.CreateTask(PreloadRewardCrateCoroutine()).Start();
    }

    IEnumerator PreloadRewardCrateCoroutine()
    {
        // An empty path means no reward crate is configured, so the coroutine ends at once without
        // loading.
        if (!string.IsNullOrEmpty(_rewardCrateAssetReference.path))
        {
            yield return _rewardCrateAssetReference.LoadAsyncCoroutine();
        }
    }

    /// <summary>
    /// Releases the crate reference loaded by PreloadRewardCrate. It is called on the reference
    /// even when no path is set.
    /// </summary>
    public void UnloadRewardCrate()
    {
        _rewardCrateAssetReference.Unload();
    }
    #endregion // Public Methods
}
