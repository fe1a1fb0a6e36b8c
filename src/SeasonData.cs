/*
 * Holds the configuration for one season as a ScriptableObject: localized text, starting cash, and
 * weak asset references to active businesses, crates, plot-point sequences, trades, bosses, store
 * items and three tiers of goals. Most properties resolve a reference by reading its `.asset`, and
 * the list properties build a new list on every get. The preload methods run coroutines through
 * TaskManager that load goal and business references one after another and then preload each
 * asset's dependent content. UnloadAllAssetReferences releases the season's references, releasing
 * business and goal content before their own references, while the intro sequence has its own
 * unload call. Nested helper classes describe store crates with a price, a currency and a hint
 * lookup, and plot sequences triggered by a count of completed goals.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;


[CreateAssetMenu(menuName = "Data/Seasons/Season Data")]
public class SeasonData : ScriptableObject
{
    #region Exposed-To-Inspector Fields

    /// <summary>
    /// displayName hands this out as a string through LocalizableString's conversion, and
    /// localizableDisplayName hands out the object itself.
    /// </summary>
    [SerializeField]
    private LocalizableString _displayName = null;
    [SerializeField]
    private LocalizableString _description = null;
    [SerializeField]
    private string _achievementReferenceName = string.Empty;
    /// <summary>
    /// Read without a null check by activeBusinesses, IsBusinessActive, GetActiveBusinessData and
    /// the business preload and unload methods, so this array must be assigned.
    /// </summary>
    [SerializeField, WeakReference]
    private AssetReferenceActiveBusinessData[] _activeBusinessesAssetReference;

    [SerializeField, WeakReference]
    private AssetReferenceCrateData _crateDataAssetReference = null;
    /// <summary>
    /// Not released by UnloadAllAssetReferences; UnloadIntroSequence releases it on its own.
    /// </summary>
    [SerializeField, WeakReference]
    private AssetReferencePlotPointSequenceData _introPlotPointSequenceDataAssetReference = null;
    /// <summary>
    /// Stored as a double and returned unchanged by startingCash.
    /// </summary>
    [SerializeField]
    private double _startingCash = 0;

    [Header("Trade Settings")]
    [SerializeField, WeakReference]
    private AssetReferenceTradeData[] _availableTradeDataAssetReference;
    [SerializeField, WeakReference, Tooltip("Replaces 'Available Trade Data Asset Reference' list if used.")]
    private AssetReferenceDynamicTradeData[] _availableDynamicTradeDataAssetReference;
    [SerializeField, WeakReference, Tooltip("Hand-picked trades to be added to the Dynamic Trade Data if 'Available Dynamic Trade Data Asset Reference' is used.")]
    private AssetReferenceTradeData[] _availableStaticTradeDataAssetReference;
    /// <summary>
    /// The min and max bounds are returned as stored, with nothing here checking their order.
    /// </summary>
    [SerializeField]
    private int _tradeSpawnIntervalMin = 0;
    [SerializeField]
    private int _tradeSpawnIntervalMax = 0;

    [Header("Boss Settings")]
    [SerializeField, WeakReference]
    private AssetReferenceFinaleBossData _finaleBossDataAssetReference = null;
    [SerializeField, WeakReference]
    private AssetReferenceBossData _bossDataForEventsAssetReference = null;

    [Header("Store Settings")]
    [SerializeField]
    private List<SeasonalStoreCrateData> _storeTrunkCrates = null;
    [SerializeField]
    private List<TimeSkipCardData> _storeTimeSkips = null;
    /// <summary>
    /// storeAssets resolves these references and filters them to IProgressData, and rawStoreAssets
    /// exposes the reference list itself.
    /// </summary>
    [SerializeField, WeakReference]
    private List<AssetReferenceScriptableObject> _storeAssetReferences = null;
    
    [Header("Goal Settings")]
    [SerializeField, Range(1, 3)]
    private int _maxSimultaneousGoals = 3;
    /// <summary>
    /// A goal's position in this array is the index that GoalWasActivated looks up in the user's
    /// easy-goal completedGoalIndexes. The same holds for the medium and hard arrays in their own
    /// tiers.
    /// </summary>
    [SerializeField, WeakReference]
    private AssetReferenceGoalTargetData[] _easyGoalsAssetReference;
    [SerializeField, WeakReference]
    private AssetReferenceGoalTargetData[] _mediumGoalsAssetReference;
    [SerializeField, WeakReference]
    private AssetReferenceGoalTargetData[] _hardGoalsAssetReference;
    /// <summary>
    /// Each entry is keyed by its goalsCompleted count. GetGoalPlotPointSequenceData returns the
    /// sequence of the first matching entry.
    /// </summary>
    [SerializeField]
    private List<GoalPlotPointData> _goalPlotPoints = null;
    [SerializeField, WeakReference]
    private AssetReferencePlotPointSequenceData _endSeasonPlotPointSequenceDataAssetReference = null;
    /// <summary>
    /// Returned as stored. It is independent of totalGoalsInSeason, which counts the goal
    /// references instead.
    /// </summary>
    [SerializeField]
    private int _goalsUntilComplete = 0;

    #endregion Exposed-To-Inspector Fields


    #region Public Properties

    public string displayName
    {
        get { return _displayName; }
    }

    public LocalizableString localizableDisplayName
    {
        get { return _displayName; }
    }

    public string description
    {
        get { return _description; }
    }

    public string achievementReferenceName
    {
        get { return _achievementReferenceName; }
    }

    /// <summary>
    /// Builds a new list on each call. Each entry is whatever its reference's asset holds at that
    /// moment, so the references should already be loaded, for example by
    /// PreloadActiveBusinessData.
    /// </summary>
    public List<ActiveBusinessData> activeBusinesses
    {
        get
        {
            return _activeBusinessesAssetReference.Select(activeBusiness => activeBusiness.asset).ToList();
        }
    }

    /// <summary>
    /// Reads the reference's asset directly; this getter starts no load.
    /// </summary>
    public CrateData crateData
    {
        get { return _crateDataAssetReference.asset; }
    }

    public SoltaVex.RalleTo.Features.PlotPoints.PlotPointSequenceData introPlotPointSequenceData
    {
        get { return _introPlotPointSequenceDataAssetReference.asset; }
    }

    public double startingCash
    {
        get { return _startingCash; }
    }

    /// <summary>
    /// Returns a fresh list each call. An unassigned array gives an empty list, and three
    /// references give three entries in the same order.
    /// </summary>
    public List<TradeData> availableTradeData
    {
        get
        {
            List<TradeData> tradeData = new List<TradeData>();

            if (_availableTradeDataAssetReference != null)
            {
                tradeData = _availableTradeDataAssetReference.Select(reference => reference.asset).ToList();
            }
            return tradeData;
        }
    }

    public List<DynamicTradeData> availableDynamicTradeData
    {
        get
        {
            List<DynamicTradeData> tradeData = new List<DynamicTradeData>();

            if (_availableDynamicTradeDataAssetReference != null)
            {
                tradeData = _availableDynamicTradeDataAssetReference.Select(reference => reference.asset).ToList();
            }
            return tradeData;
        }
    }
    public List<TradeData> availableStaticTradeData
    {
        get
        {
            List<TradeData> tradeData = new List<TradeData>();

            if (_availableStaticTradeDataAssetReference != null)
            {
                tradeData = _availableStaticTradeDataAssetReference.Select(reference => reference.asset).ToList();
            }
            return tradeData;
        }
    }

    public int tradeSpawnIntervalMin
    {
        get
        {
            return _tradeSpawnIntervalMin;
        }
    }

    public int tradeSpawnIntervalMax
    {
        get
        {
            return _tradeSpawnIntervalMax;
        }
    }

    public FinaleBossData finaleBossData
    {
        get { return _finaleBossDataAssetReference.asset; }
    }

    public BossData bossDataForEvents
    {
        get { return _bossDataForEventsAssetReference.asset; }
    }

    /// <summary>
    /// Returns the serialized list itself, so changes a caller makes to it change this asset's
    /// data.
    /// </summary>
    public List<SeasonalStoreCrateData> storeTrunkCrates
    {
        get { return _storeTrunkCrates; }
    }

    public List<TimeSkipCardData> storeTimeSkips
    {
        get { return _storeTimeSkips; }
    }

    /// <summary>
    /// OfType drops null assets and any asset that does not implement IProgressData. For example,
    /// three references where one asset is some other ScriptableObject give a list of two.
    /// </summary>
    public List<IProgressData> storeAssets
    {
        get { return _storeAssetReferences.Select(x => x.asset).OfType<IProgressData>().ToList(); }
    }

    /// <summary>
    /// Exposes the live serialized list of references without resolving any of them.
    /// </summary>
    public List<AssetReferenceScriptableObject> rawStoreAssets
    {
        get { return _storeAssetReferences; }
    }

    public int maxSimultaneousGoals
    {
        get { return _maxSimultaneousGoals; }
    }

    /// <summary>
    /// Each get creates a new list from the current assets. GoalWasActivated calls these getters
    /// several times, rebuilding the list on every call.
    /// </summary>
    public List<GoalTargetData> easyGoals
    {
        get { return _easyGoalsAssetReference.Select(goalTargetData => goalTargetData.asset).ToList(); }
    }

    public List<GoalTargetData> mediumGoals
    {
        get { return _mediumGoalsAssetReference.Select(goalTargetData => goalTargetData.asset).ToList(); }
    }

    public List<GoalTargetData> hardGoals
    {
        get { return _hardGoalsAssetReference.Select(goalTargetData => goalTargetData.asset).ToList(); }
    }

    public List<GoalPlotPointData> goalPlotPoints
    {
        get { return _goalPlotPoints; }
    }

    public SoltaVex.RalleTo.Features.PlotPoints.PlotPointSequenceData endSeasonPlotPointSequenceData
    {
        get { return _endSeasonPlotPointSequenceDataAssetReference.asset; }
    }

    public int goalsUntilComplete
    {
        get { return _goalsUntilComplete; }
    }

    /// <summary>
    /// Counts references, not loaded assets. For example, 4 easy, 3 medium and 2 hard goals give 9.
    /// A tier array that is unassigned would fail at its Length.
    /// </summary>
    public int totalGoalsInSeason
    {
        get {
            return _easyGoalsAssetReference.Length + _mediumGoalsAssetReference.Length + _hardGoalsAssetReference.Length;
        }
    }

    /// <summary>
    /// Linear search of _goalPlotPoints for the first entry whose goalsCompleted equals goalNumber.
    /// With entries keyed 1 and 3, goalNumber 2 returns null and goalNumber 3 returns the second
    /// entry's sequence. Duplicate keys resolve to the first entry.
    /// </summary>
    public SoltaVex.RalleTo.Features.PlotPoints.PlotPointSequenceData GetGoalPlotPointSequenceData(int goalNumber)
    {
        for(int i = 0; i < _goalPlotPoints.Count; i++)
        {
            if (_goalPlotPoints[i].goalsCompleted == goalNumber)
            {
                return _goalPlotPoints[i].plotPointSequenceData;
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves every reference's asset and compares its businessData by reference using
    /// UnityEngine.Object's == operator. The scan stops at the first match.
    /// </summary>
    public bool IsBusinessActive(BusinessData businessData)
    {
        for(int i = 0; i < _activeBusinessesAssetReference.Length; i++)
        {
            if(_activeBusinessesAssetReference[i].asset.businessData == businessData)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same scan as IsBusinessActive but returns the matching ActiveBusinessData, or null
    /// when no entry matches. With duplicate entries, the first one found is returned.
    /// </summary>
    public ActiveBusinessData GetActiveBusinessData(BusinessData businessData)
    {
        for (int i = 0; i < _activeBusinessesAssetReference.Length; i++)
        {
            if (_activeBusinessesAssetReference[i].asset.businessData == businessData)
            {
                return _activeBusinessesAssetReference[i].asset;
            }
        }

        return null;
    }

    /// <summary>
    /// Similar to IsBusinessActive, but resolves the match through GetActiveBusinessData.
    /// </summary>
    public bool HasActiveBusinessData(BusinessData businessData)
    {
        return GetActiveBusinessData(businessData) != null;
    }

    #endregion Public Properties


    #region Public Methods

    /// <summary>
    /// Returns true as soon as any store crate's CrateData has type Timer. An empty list returns
    /// false.
    /// </summary>
    public bool HasTimedCrates()
    {
        //Timed crates, regardless of whether or not they're affordable, can not be purchased while a timed crate is
        //already processing. We need to handle this separately.
        foreach (var crateData in _storeTrunkCrates)
        {
            if (crateData.crateData.crateType == CrateType.Timer)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Wraps the coroutine in a TaskManager task and returns the started Coroutine, so a caller can
    /// yield on it until all three tiers are done.
    /// </summary>
    public Coroutine PreloadGoalTargetData()
    {
        return TaskManager.CreateTask(PreloadGoalTargetDataCoroutine())
                                        .Start();
    }

    /// <summary>
    /// Each tier's task is started and awaited before the next one, so goals load in the order
    /// easy, medium, hard.
    /// </summary>
    private System.Collections.IEnumerator PreloadGoalTargetDataCoroutine()
    {
        yield return TaskManager.CreateTask(PreloadGoalTargetArray(_easyGoalsAssetReference))
                                    .Start();

        yield return TaskManager.CreateTask(PreloadGoalTargetArray(_mediumGoalsAssetReference))
                                    .Start();

        yield return TaskManager.CreateTask(PreloadGoalTargetArray(_hardGoalsAssetReference))
                                    .Start();
    }

    /// <summary>
    /// Loads the goals one at a time. The reward crate is preloaded only when the goal asset
    /// actually loaded, so a failed load skips to the next goal instead of dereferencing a missing
    /// asset.
    /// </summary>
    private System.Collections.IEnumerator PreloadGoalTargetArray(AssetReferenceGoalTargetData[] goalData)
    {
        foreach(var goal in goalData)
        {
            yield return goal.LoadAsyncCoroutine();
            if(goal.IsAssetLoaded)
            {
                yield return goal.asset.PreloadRewardCrate();
            }
        }
    }

    /// <summary>
    /// For each tier, the reward crate is released through goal.asset before the goal's own
    /// reference is unloaded, because the crate is reached through that asset.
    /// </summary>
    private void UnloadGoalTargetData()
    {
        foreach(var goal in _easyGoalsAssetReference)
        {
            goal.asset.UnloadRewardCrate();
            goal.Unload();
        }
        foreach (var goal in _mediumGoalsAssetReference)
        {
            goal.asset.UnloadRewardCrate();
            goal.Unload();
        }
        foreach (var goal in _hardGoalsAssetReference)
        {
            goal.asset.UnloadRewardCrate();
            goal.Unload();
        }
    }

    /// <summary>
    /// Returns the started Coroutine so callers can wait for every active business to finish
    /// loading and preloading.
    /// </summary>
    public Coroutine PreloadActiveBusinessData()
    {
        return TaskManager.CreateTask(PreloadActiveBusinessDataCoroutine())
                                        .Start();
    }

    /// <summary>
    /// Each business reference is loaded, then its asset's Preload is awaited, before the next
    /// business starts.
    /// </summary>
    private System.Collections.IEnumerator PreloadActiveBusinessDataCoroutine()
    {
        foreach(var activeBusinessData in _activeBusinessesAssetReference)
        {
            yield return activeBusinessData.LoadAsyncCoroutine();
            yield return activeBusinessData.asset.Preload();
        }
    }

    /// <summary>
    /// Calls the asset's own Unload first, then the reference's Unload, matching the order used for
    /// goals.
    /// </summary>
    private void UnloadActiveBusinessData()
    {
        foreach (var activeBusinessData in _activeBusinessesAssetReference)
        {
            activeBusinessData.asset.Unload();
            activeBusinessData.Unload();
        }
    }

    public void UnloadIntroSequence()
    {
        _introPlotPointSequenceDataAssetReference.Unload();
    }

    /// <summary>
    /// Releases the single references first, then the business, trade and goal arrays, then each
    /// store crate and each goal plot-point reference. It does not touch the intro sequence, the
    /// dynamic or static trade lists, or the store asset references.
    /// </summary>
    public void UnloadAllAssetReferences()
    {
        _crateDataAssetReference.Unload();
        _finaleBossDataAssetReference.Unload();
        _bossDataForEventsAssetReference.Unload();
        _endSeasonPlotPointSequenceDataAssetReference.Unload();

        // The businesses' content is released while their references still hold them.
        UnloadActiveBusinessData();
        UnloadAssetReferences(_activeBusinessesAssetReference);
        // The helper skips a null array, so an unassigned trade list is left alone.
        UnloadAssetReferences(_availableTradeDataAssetReference);

        UnloadGoalTargetData();

        foreach (var crateData in _storeTrunkCrates)
        {
            crateData.UnloadCrateDataReference();
        }

        foreach (var goalPlotPoint in _goalPlotPoints)
        {
            goalPlotPoint.UnloadPlotPointReference();
        }
    }

    /// <summary>
    /// Shared release loop for reference arrays. A null collection does nothing, and each non-null
    /// one has Unload called on every element.
    /// </summary>
    private void UnloadAssetReferences<T>(IEnumerable<AssetReference<T>> references) where T : Object
    {
        if (references != null)
        {
            foreach (AssetReference<T> reference in references)
            {
                reference.Unload();
            }
        }
    }

    /// <summary>
    /// Timer crates are skipped here because HasTimedCrates reports them separately. The method
    /// returns true for the first other crate the current user can pay for, and false if none
    /// qualifies or the list is empty.
    /// </summary>
    public bool HasAffordableCrates()
    {
        foreach (var crateData in _storeTrunkCrates)
        {
            if (crateData.crateData.crateType == CrateType.Timer)
            {
                continue;
            }

            switch (crateData.purchaseCurrency)
            {
                case UserData.Currency.Cash:                    
                    if (UserData.current.cash >= crateData.purchasePrice)
                    {
                        return true;
                    }                   
                    break;

                case UserData.Currency.HashCoins:                    
                    // The HashCoins balance is rounded half up before the comparison. For example,
                    // 9.5 becomes 10 and meets a price of 10, while 9.4 becomes 9 and does not.
                    if ((int)(UserData.current.hashCoins + 0.5) >= crateData.purchasePrice)
                    {
                        return true;
                    }                    
                    break;

                case UserData.Currency.Liquor:                    
                    if (UserData.current.liquors >= crateData.purchasePrice)
                    {
                        return true;
                    }                    
                    break;

                // Crates priced in USD count as affordable without any balance check.
                case UserData.Currency.USD:
                    return true;
            }
        }

        return false;
    }

    #endregion Public Methods


    #region Unity Lifecycle

    /// <summary>
    /// Unity calls OnValidate in the editor when values change or the asset loads; this one does
    /// nothing.
    /// </summary>
    private void OnValidate()
    {
        //Nope. Doesn't really apply to the season data.
    }

    #endregion Unity Lifecycle


    #region Utility Methods

    /// <summary>
    /// Returns true when the goal's position within a tier list appears in that tier's
    /// completedGoalIndexes of userProgress. For example, a goal that is third in mediumGoals has
    /// index 2 and matches if mediumGoalState.completedGoalIndexes contains 2. A goal listed in
    /// several tiers is checked in each of them and the results are ORed, and a goal in no tier
    /// returns false.
    /// </summary>
    public bool GoalWasActivated(UserProgressData userProgress, GoalTargetData goalTargetData)
    {
        bool goalWasActivated = false;

        bool isEasyGoal = easyGoals.Contains(goalTargetData);
        bool isMediumGoal = mediumGoals.Contains(goalTargetData);
        bool isHardGoal = hardGoals.Contains(goalTargetData);

        // Reassigned for each matching tier and used right away in that tier's check.
        int goalIndex = -1;

        bool goalIsActive = false;

        if (isEasyGoal)
        {
            goalIndex = easyGoals.IndexOf(goalTargetData);
            goalIsActive |= userProgress.easyGoalState.completedGoalIndexes.Contains(goalIndex);
        }

        if (isMediumGoal)
        {
            goalIndex = mediumGoals.IndexOf(goalTargetData);
            goalIsActive |= userProgress.mediumGoalState.completedGoalIndexes.Contains(goalIndex);
        }

        if (isHardGoal)
        {
            goalIndex = hardGoals.IndexOf(goalTargetData);
            goalIsActive |= userProgress.hardGoalState.completedGoalIndexes.Contains(goalIndex);
        }

        goalWasActivated |= goalIsActive;

        return goalWasActivated;
    }
    #endregion Utility Methods


    #region Helper Classes

    /// <summary>
    /// Serialized inline inside _storeTrunkCrates. Each entry pairs a crate reference with the
    /// currency and price used to buy it.
    /// </summary>
    [System.Serializable]
    public class SeasonalStoreCrateData
    {
        #region Exposed-To-Inspector Fields

        [SerializeField, WeakReference]
        private AssetReferenceCrateData _crateDataAssetReference = null;
        [SerializeField]
        private UserData.Currency _purchaseCurrency;
        /// <summary>
        /// Compared directly against cash and liquor balances, and against the rounded balance for
        /// HashCoins.
        /// </summary>
        [SerializeField]
        private double _purchasePrice = 0;

        #endregion Exposed-to-Inspector


        #region Public Properties

        public CrateData crateData 
        {
            get { return _crateDataAssetReference.asset; }
        }

        public UserData.Currency purchaseCurrency
        {
            get { return _purchaseCurrency; }
        }

        public double purchasePrice
        {
            get { return _purchasePrice; }
        }

        #endregion Public Properties


        #region Public Methods

        /// <summary>
        /// Uses the same currency rules as SeasonData.HasAffordableCrates, but checks the user
        /// passed in and does not skip timer crates. A currency value without a case returns false.
        /// </summary>
        public bool CanAfford(UserData user)
        {
            switch (_purchaseCurrency)
            {
                case UserData.Currency.Cash:
                    if (user.cash >= purchasePrice)
                    {
                        return true;
                    }
                    break;

                case UserData.Currency.HashCoins:
                    // Here, for example, a balance of 4.6 rounds to 5 and meets a price of 5.
                    if ((int)(user.hashCoins + 0.5) >= purchasePrice)
                    {
                        return true;
                    }
                    break;

                case UserData.Currency.Liquor:
                    if (user.liquors >= purchasePrice)
                    {
                        return true;
                    }
                    break;

                case UserData.Currency.USD:
                    return true;
            }

            return false;
        }

        public void UnloadCrateDataReference()
        {
            _crateDataAssetReference.Unload();
        }

        /// <summary>
        /// Walks a fixed priority chain and keeps the first non-null result. Locked characters come
        /// first unless skipLocked is set, then unlocked characters, then unlocked businesses from
        /// epic down to common. The same index selects the position in every candidate list, so
        /// with index 1 a list holding only one entry yields null and the next stage is tried. The
        /// method returns null if every stage is empty.
        /// </summary>
        public IProgressData GetHintCharacterOrBusiness(int index, bool skipLocked = false)
        {
            CharacterData characterDataHint = null;
            BusinessData businessDataHint = null;

            //Try locked characters first, unless they are skipped.
            if (!skipLocked)
            {
                //Try to get a rare locked character. Unlocks from locked card types first.
                characterDataHint = GetLockedCharacterByRarity(ItemRarity.Rare, index);

                //Try to get a rare locked character from Character Packs.
                if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
                {
                    characterDataHint = GetLockedRandomCharacterByRarity(ItemRarity.Rare, index);
                }

                //Try to get an epic locked character.
                if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
                {
                    characterDataHint = GetLockedCharacterByRarity(ItemRarity.Epic, index);
                }

                //Try to get a common locked character.
                if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
                {
                    characterDataHint = GetLockedCharacterByRarity(ItemRarity.Common, index);
                }

                //Try to get an epic locked character from Character Packs.
                if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
                {
                    characterDataHint = GetLockedRandomCharacterByRarity(ItemRarity.Epic, index);
                }

                //Try to get a common locked character from Character Packs.
                if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
                {
                    characterDataHint = GetLockedRandomCharacterByRarity(ItemRarity.Common, index);
                }
            }

            //Get an unlocked rare character.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                characterDataHint = GetUnlockedCharacterByRarity(ItemRarity.Rare, index);
            }

            //Get an unlocked epic character.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                characterDataHint = GetUnlockedCharacterByRarity(ItemRarity.Epic, index);
            }

            //Get an unlocked common character.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                characterDataHint = GetUnlockedCharacterByRarity(ItemRarity.Common, index);
            }

            //Get an unlocked rare character from Character Packs.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                characterDataHint = GetUnlockedRandomCharacterByRarity(ItemRarity.Rare, index);
            }

            //Get an unlocked epic character from Character Packs.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                characterDataHint = GetUnlockedRandomCharacterByRarity(ItemRarity.Epic, index);
            }

            //Get an unlocked common character from Character Packs.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                characterDataHint = GetUnlockedRandomCharacterByRarity(ItemRarity.Common, index);
            }

            //Get unlocked epic business.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                // This stage is reached only when no character was found, so from here on only
                // businessDataHint can be set.
                businessDataHint = GetUnlockedRandomBusinessByRarity(ItemRarity.Epic, index);
            }

            //Get unlocked rare business.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                businessDataHint = GetUnlockedRandomBusinessByRarity(ItemRarity.Rare, index);
            }

            //Get unlocked common business.
            if (!isCharacterOrBusinessDataSet(characterDataHint, businessDataHint))
            {
                businessDataHint = GetUnlockedRandomBusinessByRarity(ItemRarity.Common, index);
            }

            // Since the chain stops filling once either value is set, at most one of the two is
            // non-null when this point is reached.
            if (characterDataHint != null)
            {
                return characterDataHint;
            }

            return businessDataHint;
        }

        /// <summary>
        /// Determines whether either CharacterData or BusinessData is assigned
        /// </summary>
        /// <param name="characterData">CharacterData to evaluate for null</param>
        /// <param name="businessData">BusinessData to evaluate for null</param>
        public bool isCharacterOrBusinessDataSet(CharacterData characterData, BusinessData businessData)
        {
            return characterData != null || businessData != null;
        }

        /// <summary>
        /// Returns the entry at index in the crate's character-unlock list for that rarity, or null
        /// when index is not below Count. For example, a list of two with index 2 returns null.
        /// </summary>
        public CharacterData GetLockedCharacterByRarity(ItemRarity rarity, int index)
        {
            CharacterData characterDataByRarityResult = null;

            IList<CharacterData> lockedCharacters = crateData.GetCharacterUnlocksByRarity(rarity);

            if (lockedCharacters.Count > index)
            {
                characterDataByRarityResult = lockedCharacters[index];
            }

            return characterDataByRarityResult;
        }

        /// <summary>
        /// Only the Key of the pair at index is used; the paired double is ignored.
        /// </summary>
        public CharacterData GetLockedRandomCharacterByRarity(ItemRarity rarity, int index)
        {
            CharacterData characterDataByRarityResult = null;

            IList<KeyValuePair<CharacterData, double>> lockedCharacters = crateData.GetRandomCharacterUnlocksByRarity(rarity);

            if (lockedCharacters.Count > index)
            {
                characterDataByRarityResult = lockedCharacters[index].Key;
            }

            return characterDataByRarityResult;
        }

        /// <summary>
        /// Uses the same index rule as the locked lookup, applied to the crate's character-card
        /// list.
        /// </summary>
        public CharacterData GetUnlockedCharacterByRarity(ItemRarity rarity, int index)
        {
            CharacterData characterDataByRarityResult = null;

            IList<CharacterData> unlockedCharacters = crateData.GetCharacterCardsByRarity(rarity);

            if (unlockedCharacters.Count > index)
            {
                characterDataByRarityResult = unlockedCharacters[index];
            }

            return characterDataByRarityResult;
        }

        /// <summary>
        /// Takes only the Key from the crate's random character-card pairs, and returns null when
        /// index is not below Count.
        /// </summary>
        public CharacterData GetUnlockedRandomCharacterByRarity(ItemRarity rarity, int index)
        {
            CharacterData characterDataByRarityResult = null;

            IList<KeyValuePair<CharacterData, double>> unlockedCharacters = crateData.GetRandomCharacterCardsByRarity(rarity);

            if (unlockedCharacters.Count > index)
            {
                characterDataByRarityResult = unlockedCharacters[index].Key;
            }

            return characterDataByRarityResult;
        }

        /// <summary>
        /// The Key is cast with as, so an entry that is not a BusinessData yields null and
        /// GetHintCharacterOrBusiness moves on to its next stage.
        /// </summary>
        public BusinessData GetUnlockedRandomBusinessByRarity(ItemRarity rarity, int index)
        {
            BusinessData businessDataByRarityResult = null;
            IList<KeyValuePair<IProgressData, double>> businessData = crateData.GetRandomBusinessByRarity(rarity);

            if (businessData.Count > index)
            {
                businessDataByRarityResult = businessData[index].Key as BusinessData;
            }

            return businessDataByRarityResult;
        }

        #endregion Public Methods
    }


    /// <summary>
    /// Serialized inline inside _goalPlotPoints. It links a completed-goal count to a weakly
    /// referenced plot-point sequence.
    /// </summary>
    [System.Serializable]
    public class GoalPlotPointData
    {
        #region Exposed-To-Inspector Fields

        [SerializeField]
        private int _goalsCompleted = 0;
        [SerializeField, WeakReference]
        private AssetReferencePlotPointSequenceData _plotPointSequenceDataAssetReference = null;

        #endregion Exposed-To-Inspector Fields


        #region Public Properties

        public int goalsCompleted
        {
            get { return _goalsCompleted; }
        }

        public SoltaVex.RalleTo.Features.PlotPoints.PlotPointSequenceData plotPointSequenceData
        {
            get { return _plotPointSequenceDataAssetReference.asset; }
        }

        #endregion Public Properties



        #region Public Methods

        /// <summary>
        /// Called for every entry by SeasonData.UnloadAllAssetReferences.
        /// </summary>
        public void UnloadPlotPointReference()
        {
            _plotPointSequenceDataAssetReference.Unload();
        }

        #endregion Public Methods
    }

    #endregion Helper Classes
}
