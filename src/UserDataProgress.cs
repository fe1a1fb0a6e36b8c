/*
 * Keeps the player's businesses, characters and costumes, feeds the goal counters, and runs the
 * season life cycle of the player's data. Lookups and additions work on a given progress, or on
 * currentUserDataProgress when none is given. Once an upgradeable or a Cards object belongs to a
 * progress, handlers are hooked to it that add upgrades, customers and cards to every goal state
 * of that same progress. _trackedUpgradeables and _trackedCards make sure each object is hooked
 * only once. PostServicesInitialization creates the missing starting businesses and characters and
 * hooks everything already held, and AddUpgradeable hooks each item added later. ResetOnAscension
 * clears the permanent progress for the next season and then grants that season's starting cash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;

/// <summary>
/// Upgradeables (businesses, characters, costumes), goal tracking, crates and the season life
/// cycle of the player's data.
/// </summary>
public partial class UserData
{
    /// <summary>
    /// Upgradeables whose handlers are already hooked. Without this set, tracking the same object
    /// from both PostServicesInitialization and AddUpgradeable would count each of its upgrades
    /// twice.
    /// </summary>
    private readonly HashSet<IUpgradeable> _trackedUpgradeables = new HashSet<IUpgradeable>();
    /// <summary>
    /// Holds the Cards object hooked for each progress. If a progress gets a new Cards object, it
    /// is hooked again, and the old handler stops counting because it checks progress.cards.
    /// </summary>
    private readonly Dictionary<UserProgressData, Cards> _trackedCards = new Dictionary<UserProgressData, Cards>();

    #region Upgradeables

    public T GetUpgradeableFromData<T>(UpgradeableType type, IProgressData data, UserProgressData progress = null) where T : class
    {
        return GetUpgradeableFromData(type, data, progress) as T;
    }

    public T GetUpgradeableFromData<T>(IProgressData data, UserProgressData progress = null) where T : class
    {
        return GetUpgradeableFromData(data, progress) as T;
    }

    public IUpgradeable GetUpgradeableFromData(UpgradeableType type, IProgressData data, UserProgressData progress = null)
    {
        // A null progress means the content being played. The progress does the lookup itself, by
        // type and data asset.
        return (progress ?? currentUserDataProgress).GetUpgradeableFromData(type, data);
    }

    public IUpgradeable GetUpgradeableFromData(IProgressData data, UserProgressData progress = null)
    {
        if (data == null)
            return null;
        // The upgradeable type comes from the data asset, so callers do not need to know what kind
        // of data they hold.
        return GetUpgradeableFromData(data.GetAssociatedUpgradeableType(), data, progress);
    }

    /// <summary>
    /// The upgradeable whose data asset has the given (legacy) card type.
    /// </summary>
    public IUpgradeable GetUpgradeableFromCardType(string cardType, UserProgressData progress = null)
    {
        // Returns the first match, or null when no held upgradeable's asset has that card type.
        return (progress ?? currentUserDataProgress).upgradeables.FirstOrDefault(upgradeable =>
        {
            IProgressData dataAsset = upgradeable.GetDataAsset();
            return dataAsset != null && dataAsset.GetLegacyCardType() == cardType;
        });
    }

    /// <summary>
    /// Whether the player holds the business, character or costume of this data. A character's
    /// default costume counts as held.
    /// </summary>
    public bool IsUnlocked(UpgradeableType type, IProgressData data, UserProgressData progress = null)
    {
        if (data == null)
            return false;
        if (GetUpgradeableFromData(type, data, progress) != null)
            return true;
        // A default costume counts as held even when the progress has no Costume object for it.
        return type == UpgradeableType.Costume && data is CostumeData && IsCostumeDefault(data as CostumeData);
    }

    /// <summary>
    /// Gives the player a business, character or costume (once). Characters and costumes raise
    /// onCharacterAdded / onCostumeAdded; with sendMentorEvent the unlock is reported.
    /// </summary>
    public void AddUpgradeable(IUpgradeable upgradeable, bool sendMentorEvent = true, string log = "", string subLog = "", UserProgressData progress = null)
    {
        if (upgradeable == null)
            return;

        progress = progress ?? currentUserDataProgress;
        IProgressData dataAsset = upgradeable.GetDataAsset();
        // Guards against duplicates by type and data asset. A second add of the same asset returns
        // here with no events, no unlock report and no tracking.
        if (progress.GetUpgradeableFromData(upgradeable.GetUpgradeableType(), dataAsset) != null)
            return;

        switch (upgradeable.GetUpgradeableType())
        {
            case UpgradeableType.Business:
                progress.AddBusiness(upgradeable as Business);
                break;
            case UpgradeableType.Character:
                progress.AddCharacter(upgradeable as Character, sendMentorEvent, log, subLog);
                break;
            case UpgradeableType.Costume:
                progress.AddCostume(upgradeable as Costume);
                break;
        }

        // Hooks the item to the progress it was added to, which may not be the content being
        // played.
        TrackUpgradeable(upgradeable, progress);

        // A new character or costume may bring a discount, which changes the customer prices.
        if (!(upgradeable is Business) && MultiBuyService.instance != null)
            MultiBuyService.instance.ClearCachedLevelUpPrices();

        // The unlock report needs the display name from the data asset, so it is skipped when the
        // asset is missing.
        if (sendMentorEvent && Mentor.Instance != null && dataAsset != null)
            Mentor.Instance.SendEvent(new UnlockEvent(log, subLog, dataAsset.GetDisplayName(), upgradeable.GetUpgradeableType().ToString()));

        if (upgradeable is Character && onCharacterAdded != null)
            onCharacterAdded(upgradeable as Character);
        if (upgradeable is Costume && onCostumeAdded != null)
            onCostumeAdded(upgradeable as Costume);
    }

    /// <summary>
    /// Counts the upgrades of a held upgradeable (and the customers a business gains) for the
    /// goals of its progress.
    /// </summary>
    private void TrackUpgradeable(IUpgradeable upgradeable, UserProgressData progress)
    {
        // HashSet.Add returns false for an object already tracked, so its handlers are never
        // hooked twice.
        if (upgradeable == null || !_trackedUpgradeables.Add(upgradeable))
            return;

        Business business = upgradeable as Business;
        if (business != null)
        {
            // Each business closure keeps the last level it saw, and added customers are counted
            // as the level difference. For example, level 5 followed by an event at level 8 counts
            // 3, and lastLevel becomes 8.
            int lastLevel = business.level;
            business.onCustomersAdded += changed =>
            {
                int added = changed.level - lastLevel;
                lastLevel = changed.level;
                // A lower level gives a negative difference, which is not counted. lastLevel still
                // follows it, so later growth is counted from the lower level.
                if (added > 0)
                {
                    foreach (GoalState goalState in progress.goalStates)
                        goalState.customersPurchased += added;
                }
            };
        }

        // Each upgrade counts once in every goal state of the progress captured at tracking time.
        upgradeable.onUpgraded += upgraded =>
        {
            foreach (GoalState goalState in progress.goalStates)
            {
                switch (upgraded.GetUpgradeableType())
                {
                    case UpgradeableType.Business:
                        goalState.businessUpgradesCompleted++;
                        break;
                    case UpgradeableType.Character:
                        goalState.characterUpgradesCompleted++;
                        break;
                    case UpgradeableType.Costume:
                        goalState.costumeUpgradesCompleted++;
                        break;
                }
            }

            // highestCharacterLevel only ever rises. A character upgraded to a level that is not
            // higher leaves it unchanged.
            if (upgraded.GetUpgradeableType() == UpgradeableType.Character && upgraded.GetUpgradeLevel() > progress.highestCharacterLevel)
                progress.highestCharacterLevel = upgraded.GetUpgradeLevel();
        };
    }

    /// <summary>
    /// Counts the cards the progress gains for its goals.
    /// </summary>
    private void TrackCards(UserProgressData progress)
    {
        Cards cards = progress.cards;
        Cards tracked;
        // Returns when there are no cards, or when this exact Cards object is already hooked for
        // this progress.
        if (cards == null || (_trackedCards.TryGetValue(progress, out tracked) && tracked == cards))
            return;
        _trackedCards[progress] = cards;

        // The baseline is the total at hook time, so cards held before tracking are never counted
        // for goals.
        double total = CountCards(cards);
        cards.onCardsChanged += () =>
        {
            double now = CountCards(cards);
            // For example, a total going from 10 to 13 counts 3. Going from 13 to 11 counts
            // nothing, but it resets the baseline to 11.
            double added = now - total;
            total = now;
            // Once the progress holds a different Cards object, this old handler keeps its
            // baseline but counts nothing more.
            if (added > 0 && progress.cards == cards)
            {
                foreach (GoalState goalState in progress.goalStates)
                    goalState.cardsCollected += added;
            }
        };
    }

    private static double CountCards(Cards cards)
    {
        double total = 0;
        foreach (object amount in cards.data.Values)
        {
            // Sums only values that convert to numbers. Strings are excluded even though they
            // implement IConvertible.
            if (amount is IConvertible && !(amount is string))
                total += Convert.ToDouble(amount);
        }
        return total;
    }

    public List<Costume> GetCostumesThatCanReceiveCards()
    {
        // Looks only at the costumes of the content being played that have a data asset allowed to
        // award cards.
        return currentUserDataProgress.costumes.Where(costume =>
        {
            IProgressData dataAsset = ((IUpgradeable)costume).GetDataAsset();
            return dataAsset != null && dataAsset.CanAwardCard();
        }).ToList();
    }

    public CharacterData GetCharacterDataFromCostumeData(CostumeData costumeData)
    {
        IEnumerable<CharacterData> characterDatas = DataManager.instance.allCharacterDatas;
        if (characterDatas == null || costumeData == null)
            return null;
        // Returns the first character whose costume list holds this costume. Returns null when
        // either list or the costume is missing.
        return characterDatas.FirstOrDefault(characterData => characterData.allCostumeData != null && characterData.allCostumeData.Contains(costumeData));
    }

    public bool IsCostumeDefault(CostumeData costumeData)
    {
        IEnumerable<CostumeData> defaults = DataManager.instance.defaultCostumeDatas;
        return costumeData != null && defaults != null && defaults.Contains(costumeData);
    }

    public bool IsCostumeEquipped(CostumeData costumeData)
    {
        CharacterData characterData = GetCharacterDataFromCostumeData(costumeData);
        // True only when the owning character is found and its current costume is this one.
        return characterData != null && characterData.currentCostumeData == costumeData;
    }

    public Business GetBusinessWithAssociatedCharacter(CharacterData characterData)
    {
        // Returns the first business whose data lists the character, or null.
        return businesses.FirstOrDefault(business => business.businessData != null
            && business.businessData.associatedCharacters != null
            && business.businessData.associatedCharacters.Contains(characterData));
    }

    public int GetTotalCustomers()
    {
        // Customers are measured as business levels, the same measure TrackUpgradeable uses when
        // counting added customers.
        return businesses.Sum(business => business.level);
    }

    public double HighestBusinessCashPerSecond()
    {
        double highest = 0;
        foreach (Business business in businesses)
        {
            // Businesses that are not built are skipped, so the result is 0 when none is built.
            if (business.isBuilt)
                highest = Math.Max(highest, business.GetCurrentCashPerSecond());
        }
        return highest;
    }

    #endregion

    #region Goals

    /// <summary>
    /// The goal state (easy, medium or hard) of the content being played that tracks the goal.
    /// </summary>
    private GoalState GetGoalStateTracking(GoalTargetData goalTargetData)
    {
        if (goalTargetData == null)
            return null;
        // Returns null when no goal state of the content being played tracks the goal. Each getter
        // below then returns 0.
        return currentUserDataProgress.goalStates.FirstOrDefault(goalState => goalState.GetTrackedGoal() == goalTargetData);
    }

    public double GetGoalCashCollected(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.cashCollected : 0;
    }

    public double GetGoalDynamicCashRequired(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.currentDynamicCashCollectRequired : 0;
    }

    public double GetGoalLiquorCollected(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.liquorCollected : 0;
    }

    public double GetGoalLiquorSpent(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.liquorSpent : 0;
    }

    public double GetGoalHashCoinsSpent(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.hashCoinsSpent : 0;
    }

    public double GetGoalCardsCollected(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.cardsCollected : 0;
    }

    public int GetGoalTradesCompleted(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.tradesCompleted : 0;
    }

    public int GetGoalCharacterUpgradesCompleted(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.characterUpgradesCompleted : 0;
    }

    public int GetGoalBusinessUpgradesCompleted(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.businessUpgradesCompleted : 0;
    }

    public int GetGoalCustomersPurchased(GoalTargetData goalTargetData)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.customersPurchased : 0;
    }

    /// <summary>
    /// The number of crates of the type opened while the goal was tracked.
    /// </summary>
    public int GetCrateTypeAmount(GoalTargetData goalTargetData, CrateType crateType)
    {
        GoalState goalState = GetGoalStateTracking(goalTargetData);
        return goalState != null ? goalState.cratesOpened.GetAmount(crateType) : 0;
    }

    /// <summary>
    /// Whether the goal is among the completed goals of its list.
    /// </summary>
    public bool IsGoalComplete(GoalTargetData goalTargetData)
    {
        SeasonData season = SeasonService.instance.currentSeasonData;
        if (season == null || goalTargetData == null)
            return false;
        UserProgressData progress = currentUserDataProgress;
        // Checks the lists in the order easy, medium, hard and uses the goal's index within the
        // first list that holds it.
        if (season.easyGoals.Contains(goalTargetData))
            return progress.easyGoalState.IsGoalIndexComplete(season.easyGoals.IndexOf(goalTargetData));
        if (season.mediumGoals.Contains(goalTargetData))
            return progress.mediumGoalState.IsGoalIndexComplete(season.mediumGoals.IndexOf(goalTargetData));
        if (season.hardGoals.Contains(goalTargetData))
            return progress.hardGoalState.IsGoalIndexComplete(season.hardGoals.IndexOf(goalTargetData));
        return false;
    }

    #endregion

    #region Crates

    /// <summary>
    /// Records an opened crate for the goals that count crates, and raises onCrateOpened.
    /// </summary>
    public void AddCrate(CrateType crateType, int amount = 1)
    {
        // The crate counts in every goal state of the content being played.
        foreach (GoalState goalState in currentUserDataProgress.goalStates)
            goalState.cratesOpened.Add(crateType, amount);

        if (onCrateOpened != null)
            onCrateOpened(crateType);
    }

    /// <summary>
    /// The crate's dialog closed. Closing the free (timer) trunk starts its timer again.
    /// </summary>
    public void CloseCrate(CrateType crateType)
    {
        // Only the Timer crate restarts the free trunk timer; other crates just raise
        // onCrateClosed.
        if (crateType == CrateType.Timer)
            ResetFreeTrunkCrateTimer();

        if (onCrateClosed != null)
            onCrateClosed(crateType);
    }

    public void ResetFreeTrunkCrateTimer()
    {
        // The free trunk timer counts from this moment. Listeners learn of it through
        // onFreeCrateCollected.
        lastCrateCollectTime = TimerService.instance.now;
        if (onFreeCrateCollected != null)
            onFreeCrateCollected();
    }

    #endregion

    #region Bonuses and time

    public void HandleGlobalBonusChanged()
    {
        if (onGlobalBonusChanged != null)
            onGlobalBonusChanged();
    }

    /// <summary>
    /// Brings the ad bonus in line with its stored end time: a bonus whose time is over ends, a
    /// bonus still running (e.g. after a restart) is active with its timer.
    /// </summary>
    public void UpdateAdBonus()
    {
        AdBonusData adBonusData = DataManager.instance.adBonusData;
        DateTime endTime = adBonusEndTimeUtc;
        // With no bonus data, or no stored end time (MinValue), nothing is switched, and listeners
        // are only told that bonuses changed.
        if (adBonusData == null || endTime == DateTime.MinValue)
        {
            HandleGlobalBonusChanged();
            return;
        }

        // An end time equal to now counts as over.
        if (endTime <= TimerService.instance.utcNow)
            adBonusData.DeactivateAdBonus();
        else
            adBonusData.ActivateAdBonus();
    }

    /// <summary>
    /// The cash the automated businesses earn from now until endTime at their current rates.
    /// </summary>
    public double GetTimeSkipRewardAmount(DateTime endTime)
    {
        // An end time in the past gives 0 seconds. For example, two built auto-collecting
        // businesses at 3 and 5 per second, over 60 seconds, give (3+5)*60 = 480.
        double seconds = Math.Max(0, (endTime - TimerService.instance.now).TotalSeconds);
        return businesses.Where(business => business.isBuilt && business.hasAutoCollect).Sum(business => business.GetCurrentCashPerSecond()) * seconds;
    }

    /// <summary>
    /// Lets the given hours pass for the timers kept in the player's data (the cash for them is
    /// granted by the caller): the free trunk timer moves on by that time.
    /// </summary>
    public void SkipTime(double hours)
    {
        // Moving the last collect time back makes the timer see that many hours as passed. A timer
        // never set stays MinValue, because DateTime.AddHours throws when the result would fall
        // below MinValue.
        if (lastCrateCollectTime != DateTime.MinValue)
            lastCrateCollectTime = lastCrateCollectTime.AddHours(-hours);
    }

    #endregion

    #region Life cycle

    /// <summary>
    /// Called once the data and services are ready: every business of the content exists for
    /// the player, the starting characters are held, and the upgrades of held items are counted
    /// for the goals.
    /// </summary>
    public void PostServicesInitialization()
    {
        DataManager dataManager = DataManager.instance;
        // The permanent content always gets its starting items. The event content gets them only
        // when event data exists.
        EnsureStartingUpgradeables(permanentUserDataProgress, dataManager.allPermanentBusinessesData, dataManager.defaultPermanentCharactersData);
        if (dataManager.eventData != null)
            EnsureStartingUpgradeables(eventUserDataProgress, dataManager.allEventBusinessesData, dataManager.defaultEventCharactersData);

        // Both progresses are hooked, each over a copy of its upgradeable list, along with its
        // current Cards object.
        foreach (UserProgressData progress in new[] { permanentUserDataProgress, eventUserDataProgress })
        {
            foreach (IUpgradeable upgradeable in progress.upgradeables.ToList())
                TrackUpgradeable(upgradeable, progress);
            TrackCards(progress);
        }
    }

    private void EnsureStartingUpgradeables(UserProgressData progress, IEnumerable<BusinessData> businessDatas, IEnumerable<CharacterData> startingCharacters)
    {
        if (businessDatas != null)
        {
            foreach (BusinessData businessData in businessDatas)
            {
                // Only missing businesses are created, so businesses already held keep their
                // state.
                if (businessData != null && progress.GetUpgradeableFromData(UpgradeableType.Business, businessData) == null)
                {
                    Business business = new Business(businessData);
                    progress.AddBusiness(business);
                    TrackUpgradeable(business, progress);
                }
            }
        }

        if (startingCharacters != null)
        {
            foreach (CharacterData characterData in startingCharacters)
            {
                if (characterData != null && progress.GetUpgradeableFromData(UpgradeableType.Character, characterData) == null)
                {
                    Character character = new Character(characterData);
                    // Starting characters are added directly, unlike in AddUpgradeable. There is
                    // no unlock report, no onCharacterAdded and no clearing of the level-up price
                    // cache.
                    progress.AddCharacter(character, false, string.Empty, string.Empty);
                    TrackUpgradeable(character, progress);
                }
            }
        }
    }

    /// <summary>
    /// A new permanent season begins with the season's starting cash, once per season.
    /// </summary>
    public void UpdateStartingCashOnSeasonChanged()
    {
        UserProgressData progress = permanentUserDataProgress;
        SeasonData season = SeasonService.instance.currentSeasonData;
        if (season == null)
            return;

        // A stored -1 means no season has received its starting cash yet. For example, stored 2
        // with seasonIndex 3 grants the cash and stores 3, and a second call then returns here.
        int seasonWithStartingCash = progress.GetProperty(-1, "startingCashSeason");
        if (seasonWithStartingCash == progress.seasonIndex)
            return;

        progress.SetProperty(progress.seasonIndex, "startingCashSeason");
        // Starting cash only lifts cash and never lowers it. With a starting cash of 100, a cash
        // of 40 becomes 100, while 250 stays 250.
        if (progress.cash < season.startingCash)
        {
            progress.cash = season.startingCash;
            // Content.Permanent is passed so listeners hear of it only while the permanent content
            // is played.
            RaiseCurrencyChanged(Currency.Cash, Content.Permanent);
        }
    }

    /// <summary>
    /// Ends the permanent season after its finale: the next season starts with no cash, new
    /// businesses and fresh goals; characters, cards and premium coins are kept.
    /// </summary>
    public void ResetOnAscension()
    {
        UserProgressData progress = permanentUserDataProgress;

        // The index rises first, so the UpdateStartingCashOnSeasonChanged call below sees a season
        // not yet granted and sets its cash.
        progress.seasonIndex = progress.seasonIndex + 1;
        progress.goal = 0;
        // Cash is emptied here. The starting cash granted further down may refill it.
        progress.cash = 0;
        progress.cashEarnedSinceAscension = 0;
        foreach (GoalState goalState in progress.goalStates)
            goalState.Reset();
        progress.tradeState.Reset();

        foreach (Business business in progress.businesses)
            business.ResetForNewSeason();

        // The season is updated before starting cash is granted, because that grant reads
        // SeasonService's currentSeasonData.
        SeasonService.instance.UpdateSeason();
        UpdateStartingCashOnSeasonChanged();
        // Raised even when no starting cash was granted, so listeners see the emptied cash.
        RaiseCurrencyChanged(Currency.Cash, Content.Permanent);

        // Listeners of onAscensionStarted are told only when the season service has season data
        // after the update.
        if (onAscensionStarted != null && SeasonService.instance.currentSeasonData != null)
            onAscensionStarted();
    }

    #endregion
}
