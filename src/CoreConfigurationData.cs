/*
 * Holds the game's core settings as a Unity ScriptableObject: store and social links, time limits,
 * ToS dialog data, economy equations, hashcoin price equations, per-rarity upgrade cost tables,
 * and references to art and prefab-factory assets. Most art getters forward to an
 * ArtConfigurationData asset behind a weak asset reference, so PreloadAssets must have finished
 * before they are read. Many lookups branch on a content mode. Permanent mode reads this asset's
 * own settings, TimeLimitedEvent mode defers to DataManager.instance.eventData or its
 * themeSettings, and other modes usually yield null. Overloads without a mode pass
 * UserData.current.contentMode to the explicit overload.
 */
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Adds a Settings/Core entry to the editor's asset creation menu, which is how instances of this
/// settings asset are made; every value below is edited on that asset, not set at runtime.
/// </summary>
[CreateAssetMenu(menuName = "Settings/Core")]
public class CoreConfigurationData : ScriptableObject
{
    [WeakReference] public AssetReferencePrefab floatingFingerAssetReference;
    [WeakReference] public AssetReferencePrefab dimScreenAssetReference;
    
    [SerializeField] private float _sceneSetupInputDelay = 2f;
    
    [Header("ToS/Privacy Dialog")]
    [SerializeField] private bool _showExplicitTOSDialog = true;

    /// <summary>
    /// Plain public strings set in the inspector and never read inside this class. The email signup
    /// has separate stage and prod URLs, and the more-games and rate-feedback links are split per
    /// platform, so callers must pick the one that matches their build.
    /// </summary>
    public string facebookUrl;
    public string twitterUrl;
    public string instagramUrl;
    public string stageEmailSignupUrl;
    public string prodEmailSignupUrl;
    public string androidMoreGamesUrl;
    public string iOSMoreGamesUrl;
    public string pcMoreGamesUrl;
    public string androidRateFeedbackUrl;
    public string iOSRateFeedbackUrl;
    public string privacyPolicyUrl;
    public string tosUrl;
    public string zenDeskRootUrl;
    
    /// <summary>
    /// Read back through maxServerTimeDifferenceSeconds; the field's tooltip names the features
    /// that compare server and local time against it.
    /// </summary>
    [Header("Server Sync")]
    [SerializeField, Tooltip("Used for features like opening lahey's trunk and collecting from repeaters")] private float _maxServerTimeDifferenceSeconds;
    
    [Header("Time Settings")]
    [SerializeField] private float _maxGamePauseTime = 86400; // one day
    /// <summary>
    /// Kept as an int with a default of 300, while the pause limit above is a float; its unit is
    /// not stated in this class.
    /// </summary>
    [SerializeField] private int _minWelcomeBackTime = 300;

    /// <summary>
    /// Expression-bodied read-only views of the two time settings, so other code cannot change the
    /// serialized values.
    /// </summary>
    public float maxGamePauseTime => _maxGamePauseTime;
    public int minWelcomeBackTime => _minWelcomeBackTime;

    /// <summary>
    /// Configurable delay for initially setting up the scene.  this ensures that the prefab has initialized properly
    /// before the scene is loaded. This also impacts the "Fuck Off" when the prefab is shown to the user. 
    /// </summary>
    public float sceneSetupInputDelay
    {
        get { return _sceneSetupInputDelay; }
    }

    /// <summary>
    /// Returns the inspector value unchanged; no clamping or unit conversion happens here.
    /// </summary>
    public float maxServerTimeDifferenceSeconds
    {
        get { return _maxServerTimeDifferenceSeconds; }
    }

    /// <summary>
    /// Defaults to true through the field initializer, so a fresh asset shows the explicit ToS
    /// dialog until it is switched off in the inspector.
    /// </summary>
    public bool showExplicitTOSDialog
    {
        get { return _showExplicitTOSDialog; }
    }
    
    /// <summary>
    /// Each character getter reads the reference's asset property on every call. This class loads
    /// only the art configuration, so these references are resolved elsewhere.
    /// </summary>
    [SerializeField, WeakReference] private AssetReferenceCharacterData _tosDialogCharacter1;
    public CharacterData tosDialogCharacter1 => _tosDialogCharacter1.asset;
    [SerializeField, WeakReference] private AssetReferenceCharacterData _tosDialogCharacter2;
    public CharacterData tosDialogCharacter2 => _tosDialogCharacter2.asset;
    /// <summary>
    /// The ToS version is a bare int with no default, so it starts at 0 on a new asset.
    /// </summary>
    [SerializeField] private int _tosVersion;
    public int tosVersion => _tosVersion;
    
    /// <summary>
    /// The field's tooltip marks this as a season number, not an index; CanHudButtonBeEnabled, by
    /// contrast, compares unlock seasons with UserData.current.seasonIndex.
    /// </summary>
    [Header("News")]
    [SerializeField, Tooltip("Season Number, not index!")] private int _newsForceViewMinimumSeason;
    public int newsForceViewMinimumSeason => _newsForceViewMinimumSeason;

    /// <summary>
    /// The debug, dialog and shared-event settings are direct serialized references rather than
    /// weak asset references, so they are reachable without the preload step that the art settings
    /// need.
    /// </summary>
    [Header("Debug Configuration")]
    [SerializeField] private DebugConfigurationData _debugConfigurationData;
    public DebugConfigurationData debugConfigurationData
    {
        get { return _debugConfigurationData; }
    }
    
    [Header("Dialog Configuration")]
    [SerializeField] private DialogConfigurationData _dialogConfigurationData;
    public DialogConfigurationData dialogConfigurationData
    {
        get { return _dialogConfigurationData; }
    }

    [Header("Shared Event Configuration")]
    [SerializeField] private SharedEventConfigurationData _sharedEventSettings;
    public SharedEventConfigurationData sharedEventConfigurationData
    {
        get
        {
            return _sharedEventSettings;
        }
    }
    
    /// <summary>
    /// Three public equations. Each carries an EconomyDisplay attribute whose first string repeats
    /// the field's name and whose remaining strings are term names, three for payout, two for the
    /// timer and three for upgrade cost.
    /// </summary>
    [Header("Business Configuration")]
    [EconomyDisplay("businessPayout", "basePayout", "level", "bonus")]
    public EconomyEquation businessPayout;
    [EconomyDisplay("businessTimer", "baseTimerDuration", "timerReduction")]
    public EconomyEquation businessTimer;
    [EconomyDisplay("businessUpgradeCost", "baseUpgradeCost", "level", "rampingCoefficient")]
    public EconomyEquation businessUpgradeCost;
    
    //Art
    [Header("Art Configuration")]
    [SerializeField, WeakReference] 
    private AssetReferenceArtConfigurationData _artConfigurationData;
    /// <summary>
    /// This and every art getter below read _artConfigurationData.asset directly, with no null
    /// check. PreloadArtConfigAsset is the only place in this class that loads that reference.
    /// </summary>
    public ArtConfigurationData artConfigurationData => _artConfigurationData.asset;
    /// <summary>
    /// Buy button sprites are returned as sprite references, not Sprites, so callers resolve them
    /// through their own asset property.
    /// </summary>
    public AssetReferenceSprite buyButtonEnabledIcon => _artConfigurationData.asset.buyButtonEnabledIcon;
    public AssetReferenceSprite buyButtonDisabledIcon => _artConfigurationData.asset.buyButtonDisabledIcon;
    
    public AssetReferenceSprite rarityBackingSprite => 
        _artConfigurationData.asset.rarityBackingSprite;
    
    /// <summary>
    /// The timer crate sprites are named timerCrateClosedIcon and timerCrateOpenenIcon, and
    /// GetChestIconForType uses them for ChestArt.Timed.
    /// </summary>
    public AssetReferenceSprite timedTrunkIcon => _artConfigurationData.asset.timedTrunkIcon;

    public AssetReferenceSprite genericCardIcon => _artConfigurationData.asset.genericCardIcon;
    public AssetReferenceSprite breakpointTrunkIcon => _artConfigurationData.asset.breakpointTrunkIcon;
    public AssetReferenceSprite seasonCompleteIcon => _artConfigurationData.asset.seasonCompleteIcon;
    public AssetReferenceSprite timerCrateClosedIcon => _artConfigurationData.asset.timerCrateClosedIcon;
    public AssetReferenceSprite timerCrateOpenenIcon => _artConfigurationData.asset.timerCrateOpenenIcon;
    public AssetReferenceSprite bronzeCrateClosedIcon => _artConfigurationData.asset.bronzeCrateClosedIcon;
    public AssetReferenceSprite bronzeCrateOpenedIcon => _artConfigurationData.asset.bronzeCrateOpenedIcon;
    
    public AssetReferenceSprite silverCrateClosedIcon => _artConfigurationData.asset.silverCrateClosedIcon;
    public AssetReferenceSprite silverCrateOpenedIcon => _artConfigurationData.asset.silverCrateOpenedIcon;
    
    public AssetReferenceSprite goldCrateClosedIcon => _artConfigurationData.asset.goldCrateClosedIcon;
    public AssetReferenceSprite goldCrateOpenedIcon => _artConfigurationData.asset.goldCrateOpenedIcon;
    
    public AssetReferenceSprite legendaryCrateClosedIcon => _artConfigurationData.asset.legendaryCrateClosedIcon;
    public AssetReferenceSprite legendaryCrateOpenedIcon => _artConfigurationData.asset.legendaryCrateOpenedIcon;

    /// <summary>
    /// Each of the four police crate variants has its own closed and opened sprite, but
    /// GetChestObjectForType maps all four to the single policeCratePrefab.
    /// </summary>
    public AssetReferenceSprite policeCrate01ClosedIcon =>
        _artConfigurationData.asset.policeCrate01ClosedIcon;
    public AssetReferenceSprite policeCrate01OpenedIcon =>
        _artConfigurationData.asset.policeCrate01OpenedIcon;
    public AssetReferenceSprite policeCrate02ClosedIcon =>
        _artConfigurationData.asset.policeCrate02ClosedIcon;
    public AssetReferenceSprite policeCrate02OpenedIcon =>
        _artConfigurationData.asset.policeCrate02OpenedIcon;
    public AssetReferenceSprite policeCrate03ClosedIcon =>
        _artConfigurationData.asset.policeCrate03ClosedIcon;
    public AssetReferenceSprite policeCrate03OpenedIcon =>
        _artConfigurationData.asset.policeCrate03OpenedIcon;
    public AssetReferenceSprite policeCrate04ClosedIcon =>
        _artConfigurationData.asset.policeCrate04ClosedIcon;
    public AssetReferenceSprite policeCrate04OpenedIcon =>
        _artConfigurationData.asset.policeCrate04OpenedIcon;

    /// <summary>
    /// Crate prefab references picked by ChestArt in GetChestObjectForType. No prefab for the
    /// starter pack or card reveal is reached through that method, only through these getters.
    /// </summary>
    public AssetReferencePrefab timeCratePrefab => _artConfigurationData.asset.timeCratePrefab;
    public AssetReferencePrefab bronzeCratePrefab => _artConfigurationData.asset.bronzeCratePrefab;
    public AssetReferencePrefab silverCratePrefab => _artConfigurationData.asset.silverCratePrefab;
    public AssetReferencePrefab goldCratePrefab => _artConfigurationData.asset.goldCratePrefab;
    public AssetReferencePrefab legendaryCratePrefab => _artConfigurationData.asset.legendaryCratePrefab;
    public AssetReferencePrefab policeCratePrefab => _artConfigurationData.asset.policeCratePrefab;
    public AssetReferencePrefab starterPackCratePrefab => _artConfigurationData.asset.starterPackCratePrefab;
    public AssetReferencePrefab crateCardRevealPrefab => _artConfigurationData.asset.crateCardRevealPrefab;

    /// <summary>
    /// GetInfluenceIcon returns the large all-businesses icon for BusinessInfluence.All; the small
    /// variant is only available through this getter.
    /// </summary>
    public AssetReferenceSprite allBusinessesIconSmall => _artConfigurationData.asset.allBusinessesIconSmall;
    public AssetReferenceSprite allBusinessesIconLarge => _artConfigurationData.asset.allBusinessesIconLarge;

    public AssetReferenceSprite allCharactersIconSmall => _artConfigurationData.asset.allCharactersIconSmall;
    public AssetReferenceSprite allCharactersIconLarge => _artConfigurationData.asset.allCharactersIconLarge;

    public AssetReferenceSprite costumeIconLarge => _artConfigurationData.asset.costumeIconLarge;

    public AssetReferenceSprite fuckOffIcon => _artConfigurationData.asset.fuckOffIcon;

    /// <summary>
    /// The tap-power perk icon doubles as the icon for BusinessInfluence.TapPower in
    /// GetInfluenceIcon.
    /// </summary>
    public AssetReferenceSprite timerReductionPerkIcon => _artConfigurationData.asset.timerReductionPerkIcon;
    public AssetReferenceSprite discountPerkIcon => _artConfigurationData.asset.discountPerkIcon;
    public AssetReferenceSprite tapPowerPerkIcon => _artConfigurationData.asset.tapPowerPerkIcon;

    public AssetReferenceSprite tradeIconSmall => _artConfigurationData.asset.tradeIconSmall;
    public AssetReferenceSprite tradeIconLarge => _artConfigurationData.asset.tradeIconLarge;

    /// <summary>
    /// Active and inactive star sprites are paired so callers can switch between them without extra
    /// loading logic here.
    /// </summary>
    public AssetReferenceSprite starImageActive => _artConfigurationData.asset.starImageActive;
    public AssetReferenceSprite starImageInactive => _artConfigurationData.asset.starImageInactive;

    /// <summary>
    /// Promo foregrounds and title sprites are also forwarded straight from the art configuration
    /// as sprite references.
    /// </summary>
    public AssetReferenceSprite globalPromoForeground => _artConfigurationData.asset.globalPromoForeground;
    public AssetReferenceSprite globalPromoEventForeground =>
        _artConfigurationData.asset.globalPromoEventForeground;

    //PromotionUI Titles
    public AssetReferenceSprite seasonalPromoTitleSprite => _artConfigurationData.asset.seasonalPromoTitleSprite;
    public AssetReferenceSprite seasonalGlobalPromoTitleSprite =>
        _artConfigurationData.asset.seasonalGlobalPromoTitleSprite;
    public AssetReferenceSprite eventGlobalPromoTitleSprite =>
        _artConfigurationData.asset.eventGlobalPromoTitleSprite;

    //Rarities
    private List<RaritySettings> characterRaritySettings => _artConfigurationData.asset.characterRaritySettings;
    /// <summary>
    /// Character and costume rarity settings are lists searched with Find by rarity. Business and
    /// shard settings are single entries used whatever the rarity.
    /// </summary>
    private List<RaritySettings> costumeRaritySettings => _artConfigurationData.asset.costumeRaritySettings;
    private RaritySettings businessRaritySettings => _artConfigurationData.asset.businessRaritySettings;
    private RaritySettings shardRaritySettings => _artConfigurationData.asset.shardRaritySettings;
    
    /// <summary>
    /// Unlike most art getters, this one returns a Sprite rather than a sprite reference, so no
    /// second asset lookup is needed.
    /// </summary>
    public Sprite characterUnlockCardBacking =>
        _artConfigurationData.asset.characterUnlockCardBacking;

    /// <summary>
    /// These three currency settings feed the Permanent-mode branches of the icon, alt icon and
    /// card backing lookups below.
    /// </summary>
    public CurrencySettings hashcoinCurrencySettings => _artConfigurationData.asset.hashcoinCurrencySettings;
    public CurrencySettings liquorCurrencySettings => _artConfigurationData.asset.liquorCurrencySettings;
    public CurrencySettings cashCurrencySettings => _artConfigurationData.asset.cashCurrencySettings;
    
    //Prefab Factories
    [Header("Prefab Factories")]
    [SerializeField, WeakReference] 
    private AssetReferenceCorePrefabFactories _corePrefabFactories;
    /// <summary>
    /// The prefab factories follow the same weak-reference pattern as the art configuration, but
    /// PreloadAssets does not load them.
    /// </summary>
    public CorePrefabFactories corePrefabFactories => _corePrefabFactories.asset;
    
    /// <summary>
    /// Both factory getters chain through corePrefabFactories, so each call resolves
    /// _corePrefabFactories.asset again.
    /// </summary>
    public CrateStackPrefabFactory crateCardStackFactory => corePrefabFactories.crateCardStackFactory;
    public CratePrefabFactory crateCardFactory => corePrefabFactories.crateCardFactory;
    
    // backup crate reward incase the asset is missing
    [Header("Global Backup")]
    [SerializeField, WeakReference] 
    private AssetReferenceScriptableObject _backupCrateReward;
    /// <summary>
    /// Returns the reference itself rather than its asset, so the caller decides when and how to
    /// load the backup reward.
    /// </summary>
    public AssetReferenceScriptableObject backupCrateReward => _backupCrateReward;

    /// <summary>
    /// A public Material set in the inspector and not used by any method here.
    /// </summary>
    public Material grayScale;
    
    // Costumes FTUE
    [Header("Costumes FTUE")]
    [SerializeField] private int _minSeasonForCostumes = 6;
    /// <summary>
    /// The costume and shard tutorial data are weak references read through their asset property by
    /// the getters further down.
    /// </summary>
    [SerializeField, WeakReference] 
    private AssetReferenceCostumeData _ftueCostumeData;
    [SerializeField, WeakReference] 
    private AssetReferencePlotPointSequenceData _costumesFTUEData;

    // Shards FTUE
    [Header("Shards FTUE")]
    [SerializeField] private int _minSeasonForShardsTutorial = 7;
    /// <summary>
    /// The shard tutorial crate item is stored as the base crate item type and narrowed with an
    /// as-cast in ftueShardCrateItemData.
    /// </summary>
    [SerializeField, WeakReference] 
    private AssetReferenceCrateItemDataBase _ftueShardCrateItemData;
    [SerializeField, WeakReference] 
    private AssetReferencePlotPointSequenceData _shardsFTUEData;

    /// <summary>
    /// Only the Permanent branch of upsellDialogSeasonActivate reads this value; event mode takes
    /// the season from the event data.
    /// </summary>
    [SerializeField] private int _upsellDialogSeasonActivate = 3;

    // Google Play Games and Apple game center
    [SerializeField] private int _minSeasonForGameServicePrompt = 2;
    
    /// <summary>
    /// Each equation is evaluated with the count of missing cards or missing liquor by the matching
    /// GetMissing method near the end of the class.
    /// </summary>
    [Header("Currency Hashcoin Prices")]
    
    [SerializeField] private MissingResourceEquation _businessCardHashcoinCost;
    /// <summary>
    /// Character and costume costs are split into four rarities each, while business cards have one
    /// equation for all rarities.
    /// </summary>
    [SerializeField] private MissingResourceEquation _commonCharacterCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _rareCharacterCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _epicCharacterCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _legendaryCharacterCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _commonCostumeCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _rareCostumeCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _epicCostumeCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _legendaryCostumeCardHashcoinCost;
    [SerializeField] private MissingResourceEquation _liquorHashcoinCost;
    
    /// <summary>
    /// Scanned by screenId in CanHudButtonBeEnabled and GetHudButtonUnlockSeason. The first
    /// matching entry decides, and a screen with no entry counts as always enabled.
    /// </summary>
    [Header("")]
    [SerializeField] private HudButtonSettings[] _hudButtonSettings;
    
    /// <summary>
    /// GetCardRewardForUnlockedCharacter returns the cardCount of the first entry whose rarity
    /// matches, so duplicate rarities after it are never reached.
    /// </summary>
    [SerializeField] private CharacterUnlockCardReward[] _unlockedCharacterCardRewards;

    /// <summary>
    /// One weighting per rarity, returned by GetRandomCardWeighting.
    /// </summary>
    [Header("Random Card Crate Weighting")]
    [SerializeField] private RandomCardWeighting _commonRandomCardWeighting;
    [SerializeField] private RandomCardWeighting _rareRandomCardWeighting;
    [SerializeField] private RandomCardWeighting _epicRandomCardWeighting;
    [SerializeField] private RandomCardWeighting _legendaryRandomCardWeighting;

    /// <summary>
    /// These lists are hidden from the default inspector and indexed by upgrade level in
    /// GetUpgradeCosts, so entry 0 holds the costs for level 0.
    /// </summary>
    [SerializeField, HideInInspector] private List<UpgradeCosts> _commonBusinessUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _rareBusinessUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _epicBusinessUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _commonCharacterUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _rareCharacterUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _epicCharacterUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _legendaryCharacterUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _commonCostumeUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _rareCostumeUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _epicCostumeUpgradeCosts;
    [SerializeField, HideInInspector] private List<UpgradeCosts> _legendaryCostumeUpgradeCosts;
    /// <summary>
    /// GetCustomerLevel stops at the first threshold not reached, so these entries must be in
    /// ascending order for later ones to count.
    /// </summary>
    [SerializeField, HideInInspector] private List<CustomerThresholds> _customerAppearanceThresholds;
    /// <summary>
    /// Indexed directly by GetDenomination; an index at or past the end gives the "??" placeholder.
    /// </summary>
    [SerializeField, HideInInspector] private List<Denomination> _denominations;
    
    /// <summary>
    /// NonSerialized keeps the flag out of the saved asset, so it always starts false in a session,
    /// and PreloadAssetsCoroutine resets it on each run.
    /// </summary>
    [NonSerialized] private bool _artConfigurationLoaded;

    /// <summary>
    /// The FTUE getters return the referenced assets without loading them.
    /// </summary>
    public CostumeData ftueCostumeData => _ftueCostumeData.asset;
    public PlotPointSequenceData costumesFTUEData => _costumesFTUEData.asset;
    public int minSeasonForCostumes => _minSeasonForCostumes;
    public int minSeasonForShardsTutorial => _minSeasonForShardsTutorial;
    /// <summary>
    /// The as-cast yields null when the referenced crate item is not a ShardCrateItemData, instead
    /// of throwing.
    /// </summary>
    public ShardCrateItemData ftueShardCrateItemData => 
        _ftueShardCrateItemData.asset as ShardCrateItemData;
    public PlotPointSequenceData shardsFTUEData => _shardsFTUEData.asset;
    /// <summary>
    /// Callers receive the same List instances this asset serializes, not copies, so changes made
    /// through them change the asset's data.
    /// </summary>
    public List<UpgradeCosts> commonBusinessUpgradeCosts => _commonBusinessUpgradeCosts;
    public List<UpgradeCosts> rareBusinessUpgradeCosts => _rareBusinessUpgradeCosts;
    public List<UpgradeCosts> epicBusinessUpgradeCosts => _epicBusinessUpgradeCosts;
    public List<UpgradeCosts> commonCharacterUpgradeCosts => _commonCharacterUpgradeCosts;
    public List<UpgradeCosts> rareCharacterUpgradeCosts => _rareCharacterUpgradeCosts;
    public List<UpgradeCosts> epicCharacterUpgradeCosts => _epicCharacterUpgradeCosts;
    public List<UpgradeCosts> legendaryCharacterUpgradeCosts => _legendaryCharacterUpgradeCosts;
    public List<UpgradeCosts> commonCostumeUpgradeCosts => _commonCostumeUpgradeCosts;
    public List<UpgradeCosts> rareCostumeUpgradeCosts => _rareCostumeUpgradeCosts;
    public List<UpgradeCosts> epicCostumeUpgradeCosts => _epicCostumeUpgradeCosts;
    public List<UpgradeCosts> legendaryCostumeUpgradeCosts => _legendaryCostumeUpgradeCosts;

    /// <summary>
    /// Resolves the upsell dialog season by the current content mode: this asset's own value in
    /// Permanent mode, the event's value in TimeLimitedEvent mode.
    /// </summary>
    public int upsellDialogSeasonActivate
    {
        get
        {
            switch (UserData.current.contentMode)
            {
                case UserData.Content.Permanent:
                    return _upsellDialogSeasonActivate;
                case UserData.Content.TimeLimitedEvent:
                    return DataManager.instance.eventData.upsellDialogSeasonActivate;
            }

            // Any other content mode falls through the switch and gets 0.
            return 0;
        }
    }

    /// <summary>
    /// Default of 2 comes from the field initializer; no mode check is applied, unlike the upsell
    /// season.
    /// </summary>
    public int minSeasonForGameServicePrompt => _minSeasonForGameServicePrompt;

    [SerializeField] private double _hackAddedCashWhenAt0Cash = 550000;
    public double hackAddedCashWhenAt0Cash => _hackAddedCashWhenAt0Cash;


    /// <summary>
    /// Picks a cost list by upgradeable type and rarity, then indexes it by upgradeLevel through
    /// GetUpgradeCosts. For example, Character at Rare with level 3 returns
    /// _rareCharacterUpgradeCosts[3] if that list has at least 4 entries, otherwise null. Rarities
    /// not matched in a branch, and unknown types, also return null.
    /// </summary>
    public UpgradeCosts GetUpgradeCostsByRarity(ItemRarity rarity, int upgradeLevel, UpgradeableType upgradeableType)
    {
        switch (upgradeableType)
        {
            case UpgradeableType.Business:
                if (rarity == ItemRarity.Common)
                {
                    return GetUpgradeCosts(_commonBusinessUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Rare)
                {
                    return GetUpgradeCosts(_rareBusinessUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Epic)
                {
                    return GetUpgradeCosts(_epicBusinessUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Legendary)
                {
                    return GetUpgradeCosts(_legendaryCharacterUpgradeCosts, upgradeLevel);
                }
                return null;
            case UpgradeableType.Character:
                if (rarity == ItemRarity.Common)
                {
                    return GetUpgradeCosts(_commonCharacterUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Rare)
                {
                    return GetUpgradeCosts(_rareCharacterUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Epic)
                {
                    return GetUpgradeCosts(_epicCharacterUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Legendary)
                {
                    return GetUpgradeCosts(_legendaryCharacterUpgradeCosts, upgradeLevel);
                }
                return null;
            case UpgradeableType.Costume:
                if (rarity == ItemRarity.Common)
                {
                    return GetUpgradeCosts(_commonCostumeUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Rare)
                {
                    return GetUpgradeCosts(_rareCostumeUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Epic)
                {
                    return GetUpgradeCosts(_epicCostumeUpgradeCosts, upgradeLevel);
                }
                else if (rarity == ItemRarity.Legendary)
                {
                    return GetUpgradeCosts(_legendaryCostumeUpgradeCosts, upgradeLevel);
                }
                return null;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns list[index] when index is below Count, otherwise null. A negative index passes the
    /// check and makes the List indexer throw ArgumentOutOfRangeException, so callers must pass 0
    /// or more.
    /// </summary>
    private UpgradeCosts GetUpgradeCosts(List<UpgradeCosts> list, int index)
    {
        if (list.Count > index)
        {
            return list[index];
        }

        return null;
    }

    /// <summary>
    /// Given a CrateDialog.ChestArt and a boolean for closed, will return the corresponding sprite from the ArtConfigurationData
    /// </summary>
    /// <param name="chestType"></param>
    /// <param name="isClosed"></param>
    /// <returns></returns>
    public Sprite GetChestIconForType(CrateDialog.ChestArt chestType, bool isClosed = true)
    {
        // Each branch reads the forwarding property, then that reference's asset. ChestArt values
        // not listed below return null.
        if(chestType == CrateDialog.ChestArt.Bronze)
        {
            return isClosed ? bronzeCrateClosedIcon.asset : bronzeCrateOpenedIcon.asset;
        }
        else if(chestType == CrateDialog.ChestArt.Silver)
        {
            return isClosed ? silverCrateClosedIcon.asset : silverCrateOpenedIcon.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Gold)
        {
            return isClosed ? goldCrateClosedIcon.asset : goldCrateOpenedIcon.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Legendary)
        {
            return isClosed ? legendaryCrateClosedIcon.asset : legendaryCrateOpenedIcon.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police01)
        {
            return isClosed ? policeCrate01ClosedIcon.asset : policeCrate01OpenedIcon.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police02)
        {
            return isClosed ? policeCrate02ClosedIcon.asset : policeCrate02OpenedIcon.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police03)
        {
            return isClosed ? policeCrate03ClosedIcon.asset : policeCrate03OpenedIcon.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police04)
        {
            return isClosed ? policeCrate04ClosedIcon.asset : policeCrate04OpenedIcon.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Timed)
        {
            return isClosed ? timerCrateClosedIcon.asset : timerCrateOpenenIcon.asset;
        }
        return null;
    }

    /// <summary>
    /// Given a CrateDialog.ChestArt and a boolean for closed, will return the corresponding prefab from the
    /// ArtConfigurationData.
    /// </summary>
    /// <param name="chestType"></param>
    /// <param name="isClosed"></param>
    /// <returns></returns>
    public GameObject GetChestObjectForType(CrateDialog.ChestArt chestType, bool isClosed)
    {
        // Police01 to Police04 all return the one police prefab, and Timed returns the time crate
        // prefab. Any value not listed returns null.
        if (chestType == CrateDialog.ChestArt.Bronze)
        {
            return bronzeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Silver)
        {
            return silverCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Gold)
        {
            return goldCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Legendary)
        {
            return legendaryCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police01)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police02)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police03)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police04)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Timed)
        {
            return timeCratePrefab.asset;
        }
        return null;
    }

    /// <summary>
    /// Builds an upper-cased display name. In event mode an alternative currency's name wins if the
    /// event data has one; otherwise Cash, HashCoins and Liquor use localized strings, and any
    /// other currency uses its enum name.
    /// </summary>
    public string GetCurrencyNameFromCurrency(UserData.Currency currencyType)
    {
        // Starting from string.Empty lets the check below tell whether the event branch supplied a
        // name.
        string currencyName = string.Empty;
        switch (UserData.current.contentMode)
        {
            case UserData.Content.TimeLimitedEvent:
                var eventCurrency = DataManager.instance.eventData.GetAlternativeCurrency(currencyType);

                if (eventCurrency != null)
                {
                    currencyName = eventCurrency.name;
                }

                break;
        }

        // This is reached in Permanent mode, in event mode when GetAlternativeCurrency returned
        // null, and when an alternative's name is itself empty.
        if (currencyName == string.Empty)
        {
            if (currencyType == UserData.Currency.Cash)
                currencyName = DataManager.instance.uiLocalizationSettings.currencyCash.GetLocalized();
            else if (currencyType == UserData.Currency.HashCoins)
                currencyName = DataManager.instance.uiLocalizationSettings.currencyHashCoins.GetLocalized();
            else if (currencyType == UserData.Currency.Liquor)
                currencyName = DataManager.instance.uiLocalizationSettings.currencyLiquors.GetLocalized();
            else
                currencyName = currencyType.ToString();
        }

        // string.ToUpper uses the current culture, so the casing of localized names follows the
        // device's locale.
        return currencyName.ToUpper();
    }

    /// <summary>
    /// Uses the current user's content mode; call the two-argument overload to render for a
    /// specific mode.
    /// </summary>
    public Sprite GetCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        return GetCurrencySpriteFromCurrency(currencyType, UserData.current.contentMode);
    }

    /// <summary>
    /// Permanent mode reads this asset's currency settings, event mode asks the event theme, and
    /// other modes return null.
    /// </summary>
    public Sprite GetCurrencySpriteFromCurrency(UserData.Currency currencyType, UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return GetCurrencySpritePermanent(currencyType);
            case UserData.Content.TimeLimitedEvent:
                return DataManager.instance.eventData.themeSettings.GetCurrencySpriteFromCurrency(currencyType);
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the main icon of the matching CurrencySettings. USD returns null silently, while any
    /// other unsupported currency logs an error before returning null.
    /// </summary>
    private Sprite GetCurrencySpritePermanent(UserData.Currency currencyType)
    {
        switch (currencyType)
        {
            case UserData.Currency.Cash:
                return cashCurrencySettings.icon;
            case UserData.Currency.HashCoins:
                return hashcoinCurrencySettings.icon;
            case UserData.Currency.Liquor:
                return liquorCurrencySettings.icon;
            case UserData.Currency.USD:
                return null;
            default:
                SoltaVex.Core.Debug.LogError("Does Not Support This Type Of Currency");
                return null;
        }
    }

    /// <summary>
    /// Same pattern as the icon lookup, but reads the alternate icons through
    /// GetAltCurrencySpriteFromCurrency.
    /// </summary>
    public Sprite GetAltCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        return GetAltCurrencySpriteFromCurrency(currencyType, UserData.current.contentMode);
    }

    /// <summary>
    /// Event mode defers to the event theme's alt icon lookup; other unknown modes return null.
    /// </summary>
    public Sprite GetAltCurrencySpriteFromCurrency(UserData.Currency currencyType, UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return GetAltCurrencySpritePermanent(currencyType);
            case UserData.Content.TimeLimitedEvent:
                return DataManager.instance.eventData.themeSettings.GetAltCurrencySpriteFromCurrency(currencyType);
            default:
                return null;
        }
    }

    /// <summary>
    /// Mirrors GetCurrencySpritePermanent but reads altIcon from each CurrencySettings.
    /// </summary>
    private Sprite GetAltCurrencySpritePermanent(UserData.Currency currencyType)
    {
        switch (currencyType)
        {
            case UserData.Currency.Cash:
                return cashCurrencySettings.altIcon;
            case UserData.Currency.HashCoins:
                return hashcoinCurrencySettings.altIcon;
            case UserData.Currency.Liquor:
                return liquorCurrencySettings.altIcon;
            case UserData.Currency.USD:
                return null;
            default:
                SoltaVex.Core.Debug.LogError("Does Not Support This Type Of Currency");
                return null;
        }
    }

    /// <summary>
    /// Maps a business influence to an icon: tap power and all-businesses icons come from the art
    /// configuration, and One uses the given business's own iconSprite.
    /// </summary>
    public Sprite GetInfluenceIcon(BusinessInfluence influence, BusinessData businessData = null)
    {
        switch (influence)
        {
            case BusinessInfluence.TapPower:
                return tapPowerPerkIcon.asset;
            case BusinessInfluence.All:
                return allBusinessesIconLarge.asset;
            case BusinessInfluence.One:
                // Only the One case needs businessData, which is why the parameter defaults to
                // null for the other cases.
                if (businessData == null)
                {
                    SoltaVex.Core.Debug.LogError("Cannot retrieve a business influence icon for a null BusinessData reference.");
                    return null;
                }
                return businessData.iconSprite;
            default:
                // An influence value with no case throws instead of returning null, unlike most
                // lookups in this class.
                throw new ArgumentOutOfRangeException(nameof(influence));
        }
    }
    
    //used for things that are not directly part of an item, such as a panel or tab. 
    //example: workForCashBackingImage, characterTabBacking, baseCardBackingT 
    public Sprite GetPanelBackingForRarity(UpgradeableType upgradeableType, ItemRarity rarity)
    {
        // Panel backings come only from this asset's rarity settings, with no event-mode branch,
        // unlike the card backings below. Missing settings give null.
        RaritySettings settings = GetRaritySettingsForUpgradeableType(upgradeableType, rarity);
        return settings != null ? settings.panelBackingSprite : null;
    }
    
    //used for the card portion
    //example: rarityBacking
    public Sprite GetCardBackingForRarity(UpgradeableType upgradeableType, ItemRarity rarity)
    {
        // Resolves with the current user's content mode.
        return GetCardBackingForRarity(upgradeableType, rarity, UserData.current.contentMode);
    }

    /// <summary>
    /// Permanent mode reads this asset's rarity settings; event mode asks the theme with both type
    /// and rarity.
    /// </summary>
    public Sprite GetCardBackingForRarity(UpgradeableType upgradeableType, ItemRarity rarity, UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return GetPermanentModeCardBackingForRarity(upgradeableType, rarity);
            case UserData.Content.TimeLimitedEvent:
                return DataManager.instance.eventData.themeSettings.GetCardBackingForUpgradeableType(upgradeableType, rarity);
            default:
                return null;
        }
    }

    /// <summary>
    /// For Business the rarity is ignored, because one business setting covers all rarities.
    /// </summary>
    public Sprite GetPermanentModeCardBackingForRarity(UpgradeableType upgradeableType, ItemRarity rarity)
    {
        RaritySettings settings = GetRaritySettingsForUpgradeableType(upgradeableType, rarity);
        return settings != null ? settings.cardBackingSprite : null;
    }

    /// <summary>
    /// Resolves the mini backing with the current user's content mode.
    /// </summary>
    public Sprite GetCardBackingMiniForRarity(UpgradeableType upgradeableType, ItemRarity rarity)
    {
        return GetCardBackingMiniForRarity(upgradeableType, rarity, UserData.current.contentMode);
    }
    
    /// <summary>
    /// Same dispatch as the full-size backing, except for the event branch below.
    /// </summary>
    public Sprite GetCardBackingMiniForRarity(UpgradeableType upgradeableType, ItemRarity rarity, UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return GetPermanentModeCardBackingMiniForRarity(upgradeableType, rarity);
            case UserData.Content.TimeLimitedEvent:
                // The event theme's mini lookup takes only the upgradeable type, so in event mode
                // the mini backing does not vary with rarity.
                return DataManager.instance.eventData.themeSettings.GetCardBackingMiniForUpgradeableType(upgradeableType);
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns the mini sprite from the same settings entry the full-size lookup uses, or null when
    /// none matches.
    /// </summary>
    public Sprite GetPermanentModeCardBackingMiniForRarity(UpgradeableType upgradeableType, ItemRarity rarity)
    {
        RaritySettings settings = GetRaritySettingsForUpgradeableType(upgradeableType, rarity);
        return settings != null ? settings.cardBackingSpriteMini : null;
    }

    /// <summary>
    /// Business always returns the single business entry. Character and costume search their lists
    /// with Find, which returns null when no entry has the rarity. Any other type throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    RaritySettings GetRaritySettingsForUpgradeableType(UpgradeableType upgradeableType, ItemRarity rarity)
    {
        RaritySettings settings = null;
        switch (upgradeableType)
        {
            case UpgradeableType.Business:
                settings = businessRaritySettings;
                break;
            case UpgradeableType.Character:
                // Find returns the first match, so a duplicate rarity later in the list is never
                // used.
                settings = characterRaritySettings.Find(setting => setting.rarity == rarity);
                break;
            case UpgradeableType.Costume:
                settings = costumeRaritySettings.Find(setting => setting.rarity == rarity);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(upgradeableType));
        }
        return settings;
    }
    
    /// <summary>
    /// Maps crate types to a character rarity and returns that rarity's card backing. Store and
    /// goal crates of the same tier share a rarity, e.g. GoalGold and StoreGold both give the Epic
    /// backing.
    /// </summary>
    public Sprite GetCharacterCardBackingForCrateType(CrateType crateType)
    {
        RaritySettings settings = null;
        switch (crateType)
        {
            // None, StoreBronze and any crate type not listed all fall to the Common backing
            // through this grouped default.
            case CrateType.None:
            case CrateType.StoreBronze:
            default:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Common);
                break;
            case CrateType.StoreSilver:
            case CrateType.GoalSilver:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Rare);
                break;
            case CrateType.StoreGold:
            case CrateType.GoalGold:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Epic);
                break;
            case CrateType.StoreLegendary:
            case CrateType.GoalLegendary:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Legendary);
                break;
        }
        
        // Null when the character rarity list has no entry for the chosen rarity.
        return settings != null ? settings.cardBackingSprite : null;
    }

    /// <summary>
    /// Same crate-to-rarity mapping as the full-size version, returning the mini sprite.
    /// </summary>
    public Sprite GetCharacterCardBackingMiniForCrateType(CrateType crateType)
    {
        RaritySettings settings = null;
        switch (crateType)
        {
            case CrateType.None:
            case CrateType.StoreBronze:
            default:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Common);
                break;
            case CrateType.StoreSilver:
            case CrateType.GoalSilver:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Rare);
                break;
            case CrateType.StoreGold:
            case CrateType.GoalGold:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Epic);
                break;
            case CrateType.StoreLegendary:
            case CrateType.GoalLegendary:
                settings = characterRaritySettings.Find(s => s.rarity == ItemRarity.Legendary);
                break;
        }
        
        return settings != null ? settings.cardBackingSpriteMini : null;
    }

    /// <summary>
    /// Reads the single business setting with no mode check.
    /// </summary>
    public Sprite GetPanelBackingForBusinesses()
    {
        return businessRaritySettings.panelBackingSprite;
    }

    /// <summary>
    /// Permanent mode reads the business setting's card backing; event mode uses the theme's one
    /// businessCardBacking; other modes return null.
    /// </summary>
    public Sprite GetCardBackingForBusinesses(UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return businessRaritySettings.cardBackingSprite;
            case UserData.Content.TimeLimitedEvent:
                // The event theme supplies one business backing with no rarity input.
                return DataManager.instance.eventData.themeSettings.businessCardBacking;
            default:
                return null;
        }
    }

    public Sprite GetCardBackingForBusinesses()
    {
        return GetCardBackingForBusinesses(UserData.current.contentMode);
    }

    public Sprite GetCardBackingMiniForBusinesses()
    {
        return GetCardBackingMiniForBusinesses(UserData.current.contentMode);
    }

    /// <summary>
    /// Permanent mode returns the business mini sprite.
    /// </summary>
    public Sprite GetCardBackingMiniForBusinesses(UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return businessRaritySettings.cardBackingSpriteMini;
            case UserData.Content.TimeLimitedEvent:
                // In event mode the mini lookup returns the same businessCardBacking sprite as the
                // full-size lookup.
                return DataManager.instance.eventData.themeSettings.businessCardBacking;
            default:
                return null;
        }
    }

    /// <summary>
    /// Resolves with the current user's content mode.
    /// </summary>
    public Sprite GetCardBackingForCurrency(UserData.Currency currency)
    {
        return GetCardBackingForCurrency(currency, UserData.current.contentMode);
    }

    /// <summary>
    /// Permanent mode reads this asset's currency settings; event mode asks the theme's
    /// GetCurrencyBacking.
    /// </summary>
    public Sprite GetCardBackingForCurrency(UserData.Currency currency, UserData.Content contentMode)
    {
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return GetCardBackingForCurrencyPermanent(currency);
            case UserData.Content.TimeLimitedEvent:
                return DataManager.instance.eventData.themeSettings.GetCurrencyBacking(currency);
            default:
                return null;
        }
    }
    
    /// <summary>
    /// Forwards with the current user's content mode to the two-argument version.
    /// </summary>
    private Sprite GetCardBackingForCurrencyPermanent(UserData.Currency currency)
    {
        return GetCardBackingForCurrencyPermanent(currency, UserData.current.contentMode);
    }

    /// <summary>
    /// Picks the card backing from the three CurrencySettings by currency alone.
    /// </summary>
    private Sprite GetCardBackingForCurrencyPermanent(UserData.Currency currency, UserData.Content contentMode)
    {
        switch (currency)
        {
            case UserData.Currency.Cash:
                return cashCurrencySettings.cardBackingSprite;
            case UserData.Currency.HashCoins:
                return hashcoinCurrencySettings.cardBackingSprite;
            case UserData.Currency.Liquor:
                return liquorCurrencySettings.cardBackingSprite;
            // None, USD and any unlisted currency have no backing and return null.
            case UserData.Currency.None:
            case UserData.Currency.USD:
            default:
                return null;
        }
    }

    /// <summary>
    /// Chooses a card backing from the crate item's content type. Currency and shard items use this
    /// asset's settings in every mode, while character, costume and card items go through
    /// GetCardBackingForRarity, so contentMode only matters for them. Unlisted content types return
    /// null.
    /// </summary>
    public Sprite GetCardBackingForCrateItemData(CrateItemDataBase crateItemDataBase, UserData.Content contentMode)
    {
        Sprite backingImage = null;
        // GetCrateContentType decides the branch; the casts below assume the item's class matches
        // that content type.
        CrateContentType crateContentType = crateItemDataBase.GetCrateContentType();
        
        if (crateContentType == CrateContentType.HashCoins)
        {
            backingImage = hashcoinCurrencySettings.cardBackingSprite;
        }
        else if (crateContentType == CrateContentType.Liquors)
        {
            backingImage = liquorCurrencySettings.cardBackingSprite;
        }
        else if (crateContentType == CrateContentType.Cash)
        {
            backingImage = cashCurrencySettings.cardBackingSprite;
        }
        else if (crateContentType == CrateContentType.Character)
        {
            // Character items carry their CharacterData directly, and its characterRarity picks
            // the backing.
            CharacterData cData = (crateItemDataBase as CharacterCrateItemData).characterData;
            backingImage = GetCardBackingForRarity(UpgradeableType.Character, cData.characterRarity, contentMode);
        }
        else if (crateContentType == CrateContentType.Costume)
        {
            CostumeData cData = (crateItemDataBase as CostumeCrateItemData).costumeData;
            backingImage = GetCardBackingForRarity(UpgradeableType.Costume, cData.rarity, contentMode);
        }
        else if (crateContentType == CrateContentType.Shard)
        {
            // Shard items always use the single shard setting, whatever the rarity.
            backingImage = shardRaritySettings.cardBackingSprite;
        }
        else if (crateContentType == CrateContentType.Card)
        {
            // Card items wrap an IProgressData; its associated upgradeable type decides which
            // rarity field to read. A type outside the three handled leaves the backing null.
            IProgressData progressData = (crateItemDataBase as CardCrateItemData).asset;
            UpgradeableType upgradeableType = progressData.GetAssociatedUpgradeableType();
            if (upgradeableType == UpgradeableType.Character)
            {
                CharacterData c = progressData as CharacterData;
                backingImage = GetCardBackingForRarity(UpgradeableType.Character, c.characterRarity, contentMode);
            }
            else if (upgradeableType == UpgradeableType.Costume)
            {
                CostumeData cReward = progressData as CostumeData;
                backingImage = GetCardBackingForRarity(UpgradeableType.Costume, cReward.rarity, contentMode);
            }
            else if (upgradeableType == UpgradeableType.Business)
            {
                BusinessData b = progressData as BusinessData;
                backingImage = GetCardBackingForRarity(UpgradeableType.Business, b.businessRarity, contentMode);
            }
        }

        return backingImage;
    }

    /// <summary>
    /// Mirrors GetCardBackingForCrateItemData but returns mini sprites through the mini lookups,
    /// with the same content-type branches and null fallback.
    /// </summary>
    public Sprite GetCardBackingMiniForCrateItemData(CrateItemDataBase crateItemDataBase, UserData.Content contentMode)
    {
        Sprite backingImage = null;
        CrateContentType crateContentType = crateItemDataBase.GetCrateContentType();
        
        if (crateContentType == CrateContentType.HashCoins)
        {
            backingImage = hashcoinCurrencySettings.cardBackingSpriteMini;
        }
        else if (crateContentType == CrateContentType.Liquors)
        {
            backingImage = liquorCurrencySettings.cardBackingSpriteMini;
        }
        else if (crateContentType == CrateContentType.Cash)
        {
            backingImage = cashCurrencySettings.cardBackingSpriteMini;
        }
        else if (crateContentType == CrateContentType.Character)
        {
            CharacterData cData = (crateItemDataBase as CharacterCrateItemData).characterData;
            backingImage = GetCardBackingMiniForRarity(UpgradeableType.Character, cData.characterRarity, contentMode);
        }
        else if (crateContentType == CrateContentType.Costume)
        {
            CostumeData cData = (crateItemDataBase as CostumeCrateItemData).costumeData;
            backingImage = GetCardBackingMiniForRarity(UpgradeableType.Costume, cData.rarity, contentMode);
        }
        else if (crateContentType == CrateContentType.Shard)
        {
            backingImage = shardRaritySettings.cardBackingSpriteMini;
        }
        else if (crateContentType == CrateContentType.Card)
        {
            IProgressData progressData = (crateItemDataBase as CardCrateItemData).asset;
            UpgradeableType upgradeableType = progressData.GetAssociatedUpgradeableType();
            if (upgradeableType == UpgradeableType.Character)
            {
                CharacterData c = progressData as CharacterData;
                backingImage = GetCardBackingMiniForRarity(UpgradeableType.Character, c.characterRarity, contentMode);
            }
            else if (upgradeableType == UpgradeableType.Costume)
            {
                CostumeData cReward = progressData as CostumeData;
                backingImage = GetCardBackingMiniForRarity(UpgradeableType.Costume, cReward.rarity, contentMode);
            }
            else if (upgradeableType == UpgradeableType.Business)
            {
                BusinessData b = progressData as BusinessData;
                backingImage = GetCardBackingMiniForRarity(UpgradeableType.Business, b.businessRarity, contentMode);
            }
        }

        return backingImage;
    }

    /// <summary>
    /// Counts how many leading thresholds the business level meets. With thresholds 5, 10 and 20,
    /// level 12 passes 5 and 10, stops at 20 and returns 2; level 3 returns 0; level 25 returns 3.
    /// </summary>
    public int GetCustomerLevel(int businessLevel)
    {
        var result = 0;
        // An empty threshold list skips the loop and yields level 0.
        for (var i = 0; i < _customerAppearanceThresholds.Count; i++)
        {
            var threshold = _customerAppearanceThresholds[i];
            if (businessLevel >= threshold.threshold)
            {
                result = (i + 1);
            }
            else
            {
                // Breaking at the first threshold not reached is what makes ascending order a
                // requirement.
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the localized short or long form of the denomination at index. The upper check falls
    /// back to "??"; a negative index reaches the List indexer and throws.
    /// </summary>
    public string GetDenomination(int index, bool shortForm)
    {
        if (_denominations.Count > index)
        {
            if (shortForm)
            {
                return _denominations[index].shortForm.GetLocalized();
            }

            return _denominations[index].longForm.GetLocalized();
        }
        // Placeholder for indexes past the end of the list.
        return "??";
    }

    /// <summary>
    /// Returns the weighting field for the four known rarities and null for any other value.
    /// </summary>
    public RandomCardWeighting GetRandomCardWeighting(ItemRarity rarity)
    {
        if (rarity == ItemRarity.Common)
        {
            return _commonRandomCardWeighting;
        }
        else if (rarity == ItemRarity.Rare)
        {
            return _rareRandomCardWeighting;
        }
        else if (rarity == ItemRarity.Epic)
        {
            return _epicRandomCardWeighting;
        }
        else if (rarity == ItemRarity.Legendary)
        {
            return _legendaryRandomCardWeighting;
        }
        return null;
    }
    
    /// <summary>
    /// Decides by the first settings entry whose screenId matches. A later season, or event mode,
    /// enables the button at once. In the unlock season itself the goal count must reach
    /// completedGoalsRequired. Earlier seasons stay disabled.
    /// </summary>
    public bool CanHudButtonBeEnabled(ScreenID screenId)
    {
        if (_hudButtonSettings != null)
        {
            foreach (var hudButtonSetting in _hudButtonSettings)
            {
                if (hudButtonSetting.screenId == screenId)
                {
                    // For example, with unlockSeason 3: seasonIndex 4 returns true here, while
                    // seasonIndex 3 goes on to the goal check below.
                    if (UserData.current.seasonIndex > hudButtonSetting.unlockSeason
                        || UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
                    {
                        return true;
                    }
                    
                    // With completedGoalsRequired 4, seasonIndex 3 needs goal 4 or more;
                    // seasonIndex 2 fails the season part and returns false.
                    return (UserData.current.seasonIndex >= hudButtonSetting.unlockSeason
                    && UserData.current.goal >= hudButtonSetting.completedGoalsRequired);
                }
            }
        }

        // Reached when the settings array is null or no entry matches, so unknown screens default
        // to enabled.
        return true;
    }

    /// <summary>
    /// Returns the unlock season of the first entry matching screenId.
    /// </summary>
    public int GetHudButtonUnlockSeason(ScreenID screenId)
    {
        if (_hudButtonSettings != null)
        {
            foreach (var hudButtonSetting in _hudButtonSettings)
            {
                if (hudButtonSetting.screenId == screenId)
                {
                    return hudButtonSetting.unlockSeason;
                }
            }
        }

        // -1 signals that no setting exists for the screen or that the array is null.
        return -1;
    }

    /// <summary>
    /// Returns the card count configured for the character's rarity.
    /// </summary>
    public int GetCardRewardForUnlockedCharacter(CharacterData characterData)
    {
        // A null character gets no reward instead of an error.
        if (characterData == null)
        {
            return 0;
        }
        ItemRarity characterRarity = characterData.characterRarity;

        // Unlike the HUD settings, this array is not null-checked before the loop.
        foreach (var rewards in _unlockedCharacterCardRewards)
        {
            if (characterRarity == rewards.rarity)
            {
                return rewards.cardCount;
            }
        }

        return 0;
    }

    /// <summary>
    /// Each GetMissing method passes the shortfall straight to its equation's Evaluate, which
    /// computes the hashcoin price.
    /// </summary>
    public double GetMissingBusinessCardHashcoinCost(int missingCards)
    {
        return _businessCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingCommonCharacterCardHashcoinCost(int missingCards)
    {
        return _commonCharacterCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingRareCharacterCardHashcoinCost(int missingCards)
    {
        return _rareCharacterCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingEpicCharacterCardHashcoinCost(int missingCards)
    {
        return _epicCharacterCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingLegendaryCharacterCardHashcoinCost(int missingCards)
    {
        return _legendaryCharacterCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingCommonCostumeCardHashcoinCost(int missingCards)
    {
        return _commonCostumeCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingRareCostumeCardHashcoinCost(int missingCards)
    {
        return _rareCostumeCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingEpicCostumeCardHashcoinCost(int missingCards)
    {
        return _epicCostumeCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingLegendaryCostumeCardHashcoinCost(int missingCards)
    {
        return _legendaryCostumeCardHashcoinCost.Evaluate(missingCards);
    }

    /// <summary>
    /// Liquor shortfalls are a double, unlike the integer card counts above.
    /// </summary>
    public double GetMissingLiquorHashcoinCost(double missingLiquor)
    {
        return _liquorHashcoinCost.Evaluate(missingLiquor);
    }

    #region PreLoading

    /// <summary>
    /// Wraps the preload coroutine in a TaskManager task, starts it and returns the Coroutine, so
    /// callers can yield on it to wait for art assets.
    /// </summary>
    public Coroutine PreloadAssets()
    {
        // The task is created here but only runs once Start is called on the next line.
        var preloadTask = TaskManager.CreateTask(PreloadAssetsCoroutine());
        return preloadTask.Start();
    }
    
    /// <summary>
    /// Loads the art configuration asset, then lets it preload its own assets. The order matters,
    /// because the second step dereferences _artConfigurationData.asset.
    /// </summary>
    private IEnumerator PreloadAssetsCoroutine()
    {
        // Resets the flag so a repeated preload waits for its own load, not one from an earlier
        // run.
        _artConfigurationLoaded = false;
		//load art config first
        yield return TaskManager.CreateTask(PreloadArtConfigAsset()).Start();
        
        // Holds until PreloadArtConfigAsset has set the flag, so the asset is dereferenced on the
        // next line only after the load step returned.
        yield return new WaitUntil(() => _artConfigurationLoaded);
        //load the rest
        yield return _artConfigurationData.asset.PreloadAssets();
    }

    /// <summary>
    /// Yields on the reference's asynchronous load and marks the art configuration as loaded once
    /// that yield completes.
    /// </summary>
    private IEnumerator PreloadArtConfigAsset()
    {
        // The argument is passed as null; the call is yielded so the flag below is set only after
        // the load coroutine ends.
        yield return _artConfigurationData.LoadAsyncCoroutine(null);
        // Releases the WaitUntil in PreloadAssetsCoroutine.
        _artConfigurationLoaded = true;
    }
    #endregion
}
