/*
 * Holds everything one content's progress keeps: currencies, seasons, crate and ad timers, goal
 * and store states, cards, promo states, and the lists of businesses, characters and costumes.
 * Every value is a keyed property of the underlying GSObject, read with a default when nothing is
 * stored, so a fresh instance already answers every getter. The Add methods fill the three list
 * properties and ignore null or already-held items. GetUpgradeableFromData searches those lists by
 * data asset, and the HasUnlocked and IsBusinessBuilt checks rely on it. Only lifeTimeCashEarned
 * raises PropertyChanged, and ResetToDefaultValues wipes everything except the content name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SoltaVex.GenericStore;

/// <summary>
/// The progress of one content: the permanent season game ("progress") or the running
/// time-limited event ("event"). Each is stored as its own root object in the GenericStore, and
/// UserData reads the one that matches its content mode. The event's progress is the provider the event
/// economy's lifeTimeCashEarned variable reads (the milestone goal).
/// </summary>
public class UserProgressData : GSObject, IEconomyBindingProvider, INotifyPropertyChanged
{
    /// <summary>
    /// These are the keys of the three list properties. The getters, the Add methods and
    /// ResetToDefaultValues all use them.
    /// </summary>
    public const string BUSINESSES_KEY = "businesses";
    public const string CHARACTERS_KEY = "characters";
    public const string COSTUMES_KEY = "costumes";

    public event PropertyChangedEventHandler PropertyChanged;

    public int GetEconomyID()
    {
        // The result is always 0, for every progress instance, permanent or event.
        return 0;
    }

    #region Identity

    /// <summary>
    /// The id of the content this progress belongs to (the event id for event progress).
    /// </summary>
    public string contentName
    {
        get { return GetProperty(string.Empty, "contentName"); }
        set { SetProperty(value, "contentName"); }
    }

    public bool isFirstStart
    {
        get { return GetProperty(true, "isFirstStart"); }
        set { SetProperty(value, "isFirstStart"); }
    }

    public DateTime lastActiveTime
    {
        get { return GetProperty(DateTime.MinValue, "lastActiveTime"); }
        set { SetProperty(value, "lastActiveTime"); }
    }

    public int seasonIndex
    {
        get { return GetProperty(0, "season"); }
        set { SetProperty(value, "season"); }
    }

    /// <summary>
    /// The number of goals completed in the current season.
    /// </summary>
    public int goal
    {
        // The getter derives the value rather than reading a stored one. It sums numGoalsComplete
        // over the easy, medium and hard states, e.g. 2 + 1 + 0 gives 3.
        get { return goalStates.Sum(goalState => goalState.numGoalsComplete); }
        set { SetProperty(value, "goal"); }
    }

    #endregion

    #region Currencies

    public double cash
    {
        get { return GetProperty(0d, "cash"); }
        set { SetProperty(value, "cash"); }
    }

    public double liquors
    {
        get { return GetProperty(0d, "liquors"); }
        set { SetProperty(value, "liquors"); }
    }

    public double cashEarnedSinceAscension
    {
        // The key comes from the legacy class's constant, so the value is read and written under
        // the same key name the legacy data uses.
        get { return GetProperty(0d, UserDataLegacy.CASH_EARNED_SINCE_ASCENSION); }
        set { SetProperty(value, UserDataLegacy.CASH_EARNED_SINCE_ASCENSION); }
    }

    public double lifeTimeCashEarned
    {
        get { return GetProperty(0d, "lifeTimeCashEarned"); }
        set
        {
            SetProperty(value, "lifeTimeCashEarned");
            // The event is raised after the value is stored, on every assignment, even when the
            // value is unchanged, so a listener reading the getter sees the new amount. With no
            // subscribers, ?. skips the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("lifeTimeCashEarned"));
        }
    }

    public double cashWhileAway
    {
        get { return GetProperty(0d, "cashWhileAway"); }
        set { SetProperty(value, "cashWhileAway"); }
    }

    #endregion

    #region Crates, ads and offers

    public int cashCrateLevel
    {
        // The crate level defaults to 1, not 0, as does highestCharacterLevel below.
        get { return GetProperty(1, "cashCrateLevel"); }
        set { SetProperty(value, "cashCrateLevel"); }
    }

    public DateTime lastCrateCollectTime
    {
        get { return GetProperty(DateTime.MinValue, "lastCrateCollectTime"); }
        set { SetProperty(value, "lastCrateCollectTime"); }
    }

    public double secondsSinceLastTimerTrunk
    {
        get { return GetProperty(0d, "secondsSinceLastTimerTrunk"); }
        set { SetProperty(value, "secondsSinceLastTimerTrunk"); }
    }

    public DateTime adBonusEndTimeUtc
    {
        get { return GetProperty(DateTime.MinValue, "adBonusEndTimeUtc"); }
        set { SetProperty(value, "adBonusEndTimeUtc"); }
    }

    public DateTime liquorAdAvailableTime
    {
        get { return GetProperty(DateTime.MinValue, "liquorAdAvailableTime"); }
        set { SetProperty(value, "liquorAdAvailableTime"); }
    }

    public bool didPurchaseFirstTimeBuyerPack
    {
        get { return GetProperty(false, "didPurchaseFirstTimeBuyerPack"); }
        set { SetProperty(value, "didPurchaseFirstTimeBuyerPack"); }
    }

    public int highestCharacterLevel
    {
        get { return GetProperty(1, "highestCharacterLevel"); }
        set { SetProperty(value, "highestCharacterLevel"); }
    }

    public int lastEventRewardThreshold
    {
        get { return GetProperty(-1, "lastEventRewardThreshold"); }
        set { SetProperty(value, "lastEventRewardThreshold"); }
    }

    public double lastSeenEventGoalProgress
    {
        get { return GetProperty(0d, "lastSeenEventGoalProgress"); }
        set { SetProperty(value, "lastSeenEventGoalProgress"); }
    }

    #endregion

    #region States

    public GoalState easyGoalState
    {
        get { return GetProperty<GoalState>(() => new GoalState(), "easyGoalState"); }
        set { SetProperty(value, "easyGoalState"); }
    }

    public GoalState mediumGoalState
    {
        get { return GetProperty<GoalState>(() => new GoalState(), "mediumGoalState"); }
        set { SetProperty(value, "mediumGoalState"); }
    }

    public GoalState hardGoalState
    {
        get { return GetProperty<GoalState>(() => new GoalState(), "hardGoalState"); }
        set { SetProperty(value, "hardGoalState"); }
    }

    public IEnumerable<GoalState> goalStates
    {
        // A new array is built on each read, in easy, medium, hard order, and each state is
        // fetched through its own getter.
        get { return new[] { easyGoalState, mediumGoalState, hardGoalState }; }
    }

    public TradeState tradeState
    {
        get { return GetProperty<TradeState>(() => new TradeState(), "tradeState"); }
        set { SetProperty(value, "tradeState"); }
    }

    public FinaleBossState finaleBossState
    {
        get { return GetProperty<FinaleBossState>(() => new FinaleBossState(), "finaleBossState"); }
        set { SetProperty(value, "finaleBossState"); }
    }

    public StoreState storeState
    {
        get { return GetProperty<StoreState>(() => new StoreState(), "storeState"); }
        set { SetProperty(value, "storeState"); }
    }

    public NotificationState notificationState
    {
        get { return GetProperty<NotificationState>(() => new NotificationState(), "notificationState"); }
        set { SetProperty(value, "notificationState"); }
    }

    public Cards cards
    {
        get { return GetProperty<Cards>(() => new Cards(), "cards"); }
        set { SetProperty(value, "cards"); }
    }

    public PromoStatusRepository userPromoStatus
    {
        get { return GetProperty<PromoStatusRepository>(() => new PromoStatusRepository(), "userPromoStatus"); }
        set { SetProperty(value, "userPromoStatus"); }
    }

    public PromoStatusRepository globalPromoStatus
    {
        get { return GetProperty<PromoStatusRepository>(() => new PromoStatusRepository(), "globalPromoStatus"); }
        set { SetProperty(value, "globalPromoStatus"); }
    }

    public GlobalPromoCampaignStatus globalPromoCampaignStatus
    {
        get { return GetProperty<GlobalPromoCampaignStatus>(() => new GlobalPromoCampaignStatus(), "globalPromoCampaignStatus"); }
        set { SetProperty(value, "globalPromoCampaignStatus"); }
    }

    #endregion

    #region Upgradeables

    public IEnumerable<Business> businesses
    {
        get { return GetEnumerableForListProperty<Business>(BUSINESSES_KEY); }
    }

    public IEnumerable<Character> characters
    {
        get { return GetEnumerableForListProperty<Character>(CHARACTERS_KEY); }
    }

    public IEnumerable<Costume> costumes
    {
        get { return GetEnumerableForListProperty<Costume>(COSTUMES_KEY); }
    }

    public IEnumerable<IUpgradeable> upgradeables
    {
        // The lists are joined in the order businesses, characters, costumes. Concat is lazy, so
        // the lists are enumerated only when the result is.
        get { return businesses.Cast<IUpgradeable>().Concat(characters.Cast<IUpgradeable>()).Concat(costumes.Cast<IUpgradeable>()); }
    }

    public void AddBusiness(Business business)
    {
        // Null and already-held items are ignored, with equality as ListPropertyContains judges
        // it. AddCharacter and AddCostume below use the same guard on their own lists.
        if (business != null && !ListPropertyContains(business, BUSINESSES_KEY))
            AddItemToListProperty(business, BUSINESSES_KEY);
    }

    /// <summary>
    /// Adds the character to this progress. The mentor event and the onCharacterAdded event are
    /// raised by UserData.AddUpgradeable, which calls this.
    /// </summary>
    public void AddCharacter(Character character, bool sendMentorEvent, string source, string subsource)
    {
        if (character != null && !ListPropertyContains(character, CHARACTERS_KEY))
            AddItemToListProperty(character, CHARACTERS_KEY);
    }

    public void AddCostume(Costume costume)
    {
        if (costume != null && !ListPropertyContains(costume, COSTUMES_KEY))
            AddItemToListProperty(costume, COSTUMES_KEY);
    }

    /// <summary>
    /// Finds the business, character or costume of this progress made from the given data asset,
    /// or null when the player does not hold it.
    /// </summary>
    public IUpgradeable GetUpgradeableFromData(UpgradeableType type, IProgressData data)
    {
        // A null asset returns null before any list is touched.
        if (data == null)
            return null;

        IEnumerable<IUpgradeable> candidates;
        switch (type)
        {
            case UpgradeableType.Business:
                candidates = businesses.Cast<IUpgradeable>();
                break;
            case UpgradeableType.Character:
                candidates = characters.Cast<IUpgradeable>();
                break;
            case UpgradeableType.Costume:
                candidates = costumes.Cast<IUpgradeable>();
                break;
            default:
                // Any type other than the three searches all upgradeables, so a business made from
                // the asset is found before a character or costume.
                candidates = upgradeables;
                break;
        }

        // object.Equals tolerates a null data asset and otherwise uses the asset's own Equals.
        // Null list entries are skipped, and the first match wins.
        return candidates.FirstOrDefault(upgradeable => upgradeable != null && Equals(upgradeable.GetDataAsset(), data));
    }

    public bool HasUnlockedCharacter(CharacterData characterData)
    {
        return GetUpgradeableFromData(UpgradeableType.Character, characterData) != null;
    }

    public bool HasUnlockedCostume(CostumeData costumeData)
    {
        return GetUpgradeableFromData(UpgradeableType.Costume, costumeData) != null;
    }

    public bool IsBusinessBuilt(BusinessData businessData)
    {
        // The as cast gives null for anything that is not a Business. A held business that is not
        // built also gives false.
        Business business = GetUpgradeableFromData(UpgradeableType.Business, businessData) as Business;
        return business != null && business.isBuilt;
    }

    #endregion

    /// <summary>
    /// Wipes the progress back to a new player's state (a new event, or a reset). The content
    /// name is kept; the caller sets a new one when the content changes.
    /// </summary>
    public void ResetToDefaultValues()
    {
        // The name is saved first because data.Clear below wipes it together with every other
        // keyed value.
        string name = contentName;
        // The list properties are cleared through their own call before the raw data is cleared.
        ClearListProperty(BUSINESSES_KEY);
        ClearListProperty(CHARACTERS_KEY);
        ClearListProperty(COSTUMES_KEY);
        data.Clear();
        contentName = name;
        // GenericStore is told through SetDirty that this object changed after the wipe.
        GenericStore.instance.SetDirty(this);
    }
}
