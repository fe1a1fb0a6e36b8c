using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A business the player owns: bought once, built each season, levelled with customers bought for
/// cash, and upgraded (renovated) with cards, liquor and cash. Built, it produces cash in cycles:
/// the cash waits to be collected, or with auto collect is added at the end of every cycle. Payout,
/// cycle time and customer prices come from BusinessData's equations, multiplied by the business's
/// renovation perks, the owned characters and costumes that act on it, its reached breakpoints and
/// the running ad bonus.
/// </summary>
public class Business : BusinessBase, IUpgradeable, IEconomyBindingProvider
{
    private const string UPGRADE_LEVEL_KEY = "upgradeLevel";
    private const string HAS_AUTO_COLLECT_KEY = "hasAutoCollect";
    private const string NUMBER_OF_COLLECT_KEY = "numberOfCollect";
    private const string PRODUCTION_START_KEY = "productionStartTimeUtc";
    private const string PRODUCTION_DURATION_KEY = "productionDuration";
    private const string CASH_WAITING_KEY = "cashWaiting";

    [NonSerialized]
    private TimerService.TimerEventRequest _productionTrigger;
    [NonSerialized]
    private List<BusinessData.Breakpoint> _breakpoints;

    public event Action<IUpgradeable> onUpgraded;
    public event Action<Business> onBusinessBuilt;
    public event Action<Business> onAutoCollectPurchased;
    public event Action<Business> onCustomersAdded;
    public event Action<Business> onProductionCompleted;
    public event Action<Business> onCollected;
    public event Action<Business> onUpgradeMultiplierUpdated;
    public event Action<BusinessData.Breakpoint> onBreakpointReached;
    public event Action onShowBossEvent;
    public event Action onRemoveBossEvent;

    public Business()
    {
    }

    public Business(BusinessData businessData) : base(businessData)
    {
    }

    #region state

    public BusinessData businessData { get { return businessDataBase; } }

    public bool hasAutoCollect
    {
        get { return GetProperty(false, HAS_AUTO_COLLECT_KEY); }
        private set { SetProperty(value, HAS_AUTO_COLLECT_KEY); }
    }

    /// <summary>
    /// Cash collections made by hand, counted for collect goals.
    /// </summary>
    public int numberOfCollect
    {
        get { return GetProperty(0, NUMBER_OF_COLLECT_KEY); }
        set { SetProperty(value, NUMBER_OF_COLLECT_KEY); }
    }

    /// <summary>
    /// DateTime.MinValue while no cycle runs.
    /// </summary>
    private DateTime productionStartTimeUtc
    {
        get { return GetProperty(DateTime.MinValue, PRODUCTION_START_KEY); }
        set { SetProperty(value, PRODUCTION_START_KEY); }
    }

    /// <summary>
    /// Length of the running cycle, fixed when it started or was last recalculated.
    /// </summary>
    private double productionDuration
    {
        get { return GetProperty(0.0, PRODUCTION_DURATION_KEY); }
        set { SetProperty(value, PRODUCTION_DURATION_KEY); }
    }

    private bool cashWaiting
    {
        get { return GetProperty(false, CASH_WAITING_KEY); }
        set { SetProperty(value, CASH_WAITING_KEY); }
    }

    private int upgradeLevel
    {
        get { return GetProperty(0, UPGRADE_LEVEL_KEY); }
        set { SetProperty(value, UPGRADE_LEVEL_KEY); }
    }

    public double payoutMultiplier { get { return GetPayoutMultiplier(GetUpgradeLevel()); } }

    public double timerReductionMultiplier { get { return GetTimerReductionMultiplier(GetUpgradeLevel()); } }

    public bool isFullyUpgraded { get { return GetUpgradeCosts() == null; } }

    #endregion

    #region buying, building and customers

    /// <summary>
    /// The first buy pays the buying cost, marks the business purchased and builds it.
    /// </summary>
    public void Purchase()
    {
        UserData.current.RemoveCurrency(UserData.Currency.Cash, businessData.buyingCost, true, "Purchase Business", dataName);
        purchased = true;
        InvokeOnPurchased();
        SetBuilt();
    }

    /// <summary>
    /// Builds a business bought before (in an earlier season) for its buying cost.
    /// </summary>
    public void Build()
    {
        if (isBuilt)
        {
            return;
        }
        UserData.current.RemoveCurrency(UserData.Currency.Cash, businessData.buyingCost, true, "Build Business", dataName);
        SetBuilt();
    }

    /// <summary>
    /// A new season: the business stays bought and keeps its renovations, but has to be built
    /// again; its customers, production and auto collect start over.
    /// </summary>
    public void ResetForNewSeason()
    {
        TimerService.instance.CancelTrigger(ref _productionTrigger);
        _productionTrigger = null;
        isBuilt = false;
        level = 0;
        hasAutoCollect = false;
        numberOfCollect = 0;
        cashWaiting = false;
        productionStartTimeUtc = DateTime.MinValue;
        productionDuration = 0;
        _breakpoints = null;
    }

    private void SetBuilt()
    {
        isBuilt = true;
        if (level < 1)
        {
            level = 1;
        }
        UpdateBreakpoints();
        StartProduction();

        if (onBusinessBuilt != null)
        {
            onBusinessBuilt(this);
        }
    }

    /// <summary>
    /// Pays the given cost and raises the level by count. Every breakpoint passed on the way is
    /// reported, in level order.
    /// </summary>
    public void AddCustomers(int count, double cost)
    {
        if (count <= 0)
        {
            return;
        }

        UserData.current.RemoveCurrency(UserData.Currency.Cash, cost);

        int oldLevel = level;
        level = oldLevel + count;

        foreach (BusinessData.Breakpoint breakpoint in GetBreakpoints())
        {
            if (breakpoint.level > oldLevel && breakpoint.level <= level && onBreakpointReached != null)
            {
                onBreakpointReached(breakpoint);
            }
        }

        RecalculateProductionStartTime();

        if (onCustomersAdded != null)
        {
            onCustomersAdded(this);
        }
    }

    /// <summary>
    /// Cash price of count customers starting at the given level, each rounded by the caller,
    /// lowered by the discount perks acting on this business.
    /// </summary>
    public double GetLevelUpgradeCost(int startLevel, int count)
    {
        double discount = GetCharacterMultiplier(UpgradePerkType.Discount) * GetCostumeMultiplier(UpgradePerkType.Discount);
        double cost = 0;
        for (int i = 0; i < count; i++)
        {
            cost += businessData.GetLevelCost(startLevel + i);
        }
        return discount > 0 ? cost / discount : cost;
    }

    public void PurchaseAutoCollect()
    {
        ActiveBusinessData activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(businessData);
        double cost = activeBusinessData != null ? activeBusinessData.autoCollectCost.Evaluate() : 0;
        UserData.current.RemoveCurrency(UserData.Currency.Cash, cost, true, "Auto Collect", dataName);
        hasAutoCollect = true;
        // Cory's list of automated businesses, which the store's time skips follow, takes it at once.
        if (CoryManager.instance != null)
        {
            CoryManager.instance.AddToAutomatedBusinesses(businessData);
        }

        if (onAutoCollectPurchased != null)
        {
            onAutoCollectPurchased(this);
        }

        // Cash already waiting is collected at once, and the next cycle starts.
        UpdateProduction(false);
        StartProduction();
    }

    public int GetEconomyID()
    {
        return businessData.economyID;
    }

    #endregion

    #region breakpoints

    /// <summary>
    /// Reads the breakpoints of the current season's active data for this business again.
    /// </summary>
    public void UpdateBreakpoints()
    {
        ActiveBusinessData activeBusinessData = SeasonService.instance.currentSeasonData != null
            ? SeasonService.instance.currentSeasonData.GetActiveBusinessData(businessData)
            : null;

        _breakpoints = activeBusinessData != null && activeBusinessData.breakpoints != null
            ? activeBusinessData.breakpoints.OrderBy(x => x.level).ToList()
            : new List<BusinessData.Breakpoint>();
    }

    private List<BusinessData.Breakpoint> GetBreakpoints()
    {
        if (_breakpoints == null)
        {
            UpdateBreakpoints();
        }
        return _breakpoints;
    }

    /// <summary>
    /// The level of the next breakpoint above the current level, or -1 when none is left.
    /// </summary>
    public int nextBreakpointLevel
    {
        get
        {
            BusinessData.Breakpoint next = GetBreakpoints().FirstOrDefault(x => x.level > level);
            return next != null ? next.level : -1;
        }
    }

    /// <summary>
    /// Product of the modifiers of every breakpoint reached.
    /// </summary>
    public double breakpointModifier
    {
        get
        {
            double modifier = 1;
            foreach (BusinessData.Breakpoint breakpoint in GetBreakpoints())
            {
                if (breakpoint.level <= level)
                {
                    modifier *= breakpoint.modifier;
                }
            }
            return modifier;
        }
    }

    /// <summary>
    /// Progress from the last reached breakpoint (or level 0) to the next one; 1 when none is
    /// left.
    /// </summary>
    public float NextBreakpointProgressRatio()
    {
        int next = nextBreakpointLevel;
        if (next < 0)
        {
            return 1f;
        }
        BusinessData.Breakpoint previous = GetBreakpoints().LastOrDefault(x => x.level <= level);
        int previousLevel = previous != null ? previous.level : 0;
        return Mathf.Clamp01((float)(level - previousLevel) / (next - previousLevel));
    }

    #endregion

    #region production

    /// <summary>
    /// Starts a cycle when the business is built and neither producing nor holding uncollected
    /// cash. A cycle already running keeps its start time.
    /// </summary>
    public void StartProduction()
    {
        UpdateProduction(false);

        if (!isBuilt || cashWaiting)
        {
            return;
        }

        if (productionStartTimeUtc == DateTime.MinValue)
        {
            productionStartTimeUtc = TimerService.instance.utcNow;
            productionDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
        }

        ScheduleProductionTrigger();
    }

    public bool IsProducing()
    {
        UpdateProduction(false);
        return isBuilt && !cashWaiting && productionStartTimeUtc != DateTime.MinValue;
    }

    public bool IsCashWaiting()
    {
        UpdateProduction(false);
        return isBuilt && cashWaiting;
    }

    public float ProductionCompletionPercent()
    {
        if (cashWaiting)
        {
            return 1f;
        }
        if (productionStartTimeUtc == DateTime.MinValue || productionDuration <= 0)
        {
            return 0f;
        }
        double elapsed = (TimerService.instance.utcNow - productionStartTimeUtc).TotalSeconds;
        return Mathf.Clamp01((float)(elapsed / productionDuration));
    }

    /// <summary>
    /// Ends the wait for collection; the caller adds the payout. A forced collect is counted even
    /// when no cash waits.
    /// </summary>
    public void CollectProduction(bool force = false)
    {
        UpdateProduction(false);

        if (cashWaiting)
        {
            cashWaiting = false;
            productionStartTimeUtc = DateTime.MinValue;
            numberOfCollect++;

            if (onCollected != null)
            {
                onCollected(this);
            }
        }
        else if (force)
        {
            numberOfCollect++;
        }
    }

    public double GetCurrentPayout()
    {
        return businessData.GetPayout(level, payoutMultiplier);
    }

    public double GetCurrentCashPerSecond()
    {
        double duration = businessData.GetTimerDuration(level, timerReductionMultiplier);
        double payout = GetCurrentPayout();
        return duration > 0 ? payout / duration : payout;
    }

    /// <summary>
    /// Keeps the running cycle's completion share when its length changes, e.g. 50% of a 10 s
    /// cycle becomes 50% of the new 6 s cycle.
    /// </summary>
    public void RecalculateProductionStartTime()
    {
        if (!isBuilt || cashWaiting || productionStartTimeUtc == DateTime.MinValue)
        {
            return;
        }

        double percent = ProductionCompletionPercent();
        double duration = businessData.GetTimerDuration(level, timerReductionMultiplier);
        productionDuration = duration;
        productionStartTimeUtc = TimerService.instance.utcNow.AddSeconds(-percent * duration);
        ScheduleProductionTrigger();
    }

    /// <summary>
    /// Moves the running cycle back by the given time, as if it had passed; cash auto collected
    /// meanwhile counts as earned while away.
    /// </summary>
    public void SimulateTime(int seconds)
    {
        if (productionStartTimeUtc == DateTime.MinValue || cashWaiting)
        {
            return;
        }
        productionStartTimeUtc = productionStartTimeUtc.AddSeconds(-seconds);
        UpdateProduction(true);
        ScheduleProductionTrigger();
    }

    /// <summary>
    /// Finishes the running cycle now.
    /// </summary>
    public void SpeedUp()
    {
        if (productionStartTimeUtc == DateTime.MinValue || cashWaiting)
        {
            return;
        }
        productionStartTimeUtc = TimerService.instance.utcNow.AddSeconds(-productionDuration);
        UpdateProduction(false);
    }

    /// <summary>
    /// Ends cycles whose time is up. Without auto collect the cash then waits. With it, every
    /// finished cycle pays at once and the next one starts where it ended; cash from more than one
    /// cycle (time spent away) is also counted as earned while away.
    /// </summary>
    private void UpdateProduction(bool whileAway)
    {
        if (!isBuilt || businessData == null)
        {
            return;
        }

        if (cashWaiting)
        {
            if (hasAutoCollect)
            {
                cashWaiting = false;
                AddAutoCollectedCash(GetCurrentPayout(), whileAway);
                productionStartTimeUtc = TimerService.instance.utcNow;
                productionDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
                ScheduleProductionTrigger();
            }
            return;
        }

        DateTime start = productionStartTimeUtc;
        if (start == DateTime.MinValue)
        {
            return;
        }

        double duration = productionDuration;
        double elapsed = (TimerService.instance.utcNow - start).TotalSeconds;
        if (elapsed < duration)
        {
            return;
        }

        if (hasAutoCollect)
        {
            double cycles = duration > 0 ? Math.Floor(elapsed / duration) : 1;
            AddAutoCollectedCash(GetCurrentPayout() * cycles, whileAway || cycles > 1);

            productionDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
            productionStartTimeUtc = duration > 0 ? start.AddSeconds(cycles * duration) : TimerService.instance.utcNow;
            ScheduleProductionTrigger();
        }
        else
        {
            cashWaiting = true;
        }

        if (onProductionCompleted != null)
        {
            onProductionCompleted(this);
        }
    }

    /// <summary>
    /// Pays into the progress (permanent or event) that holds this business.
    /// </summary>
    private void AddAutoCollectedCash(double cash, bool whileAway)
    {
        UserData.Content content = GetHoldingContent();
        if (content == UserData.Content.None)
        {
            return;
        }
        UserData.current.AddCurrency(UserData.Currency.Cash, cash, false, contentMode: content);
        if (whileAway)
        {
            UserData.current.cashWhileAway += cash;
        }
    }

    /// <summary>
    /// None once the player's data no longer holds this business (after an ascension or a
    /// reset), so a left-over timer pays nothing.
    /// </summary>
    private UserData.Content GetHoldingContent()
    {
        if (UserData.current.permanentUserDataProgress.businesses.Contains(this))
        {
            return UserData.Content.Permanent;
        }
        if (UserData.current.eventUserDataProgress.businesses.Contains(this))
        {
            return UserData.Content.TimeLimitedEvent;
        }
        return UserData.Content.None;
    }

    private void ScheduleProductionTrigger()
    {
        if (productionStartTimeUtc == DateTime.MinValue || cashWaiting)
        {
            return;
        }

        double remaining = (productionStartTimeUtc.AddSeconds(productionDuration) - TimerService.instance.utcNow).TotalSeconds;
        DateTime now = TimerService.instance.now;
        DateTime end = now.AddSeconds(Math.Max(remaining, 0));

        if (_productionTrigger == null)
        {
            _productionTrigger = TimerService.instance.CreateTrigger(now, end, HandleProductionTrigger);
            _productionTrigger.id = "BUSINESS PRODUCTION " + dataName;
        }
        else
        {
            TimerService.instance.AmendTrigger(_productionTrigger, now, end, HandleProductionTrigger);
        }
    }

    private void HandleProductionTrigger()
    {
        _productionTrigger = null;
        if (GetHoldingContent() != UserData.Content.None)
        {
            UpdateProduction(false);
        }
    }

    /// <summary>
    /// Cash one cycle would pay with the given character one level lower, for showing the payout
    /// before that character's upgrade.
    /// </summary>
    public double GetPreviousCharacterUpgradeLevelPayout(Character character)
    {
        double multiplier = payoutMultiplier;
        if (character != null && IsInfluencedBy(character.characterData))
        {
            double current = character.GetPayoutMultiplier();
            if (current > 0)
            {
                multiplier = multiplier / current * character.GetPreviousPayoutMultiplier();
            }
        }
        return businessData.GetPayout(level, multiplier);
    }

    /// <summary>
    /// True while the current trade's character works at this business.
    /// </summary>
    public bool HasTrade()
    {
        TradeData trade = UserData.current.tradeState.currentTradeData;
        return trade != null && businessData.associatedCharacters.Contains(trade.tradeCharacter);
    }

    #endregion

    #region multipliers

    /// <summary>
    /// Only the renovation perks of the business itself, at the given upgrade level.
    /// </summary>
    public double GetBusinessPayoutMultiplier(int atUpgradeLevel)
    {
        return businessData.GetUpgradeMultiplier(UpgradePerkType.Payout, atUpgradeLevel);
    }

    public double GetBusinessTimerReductionMultiplier(int atUpgradeLevel)
    {
        return businessData.GetUpgradeMultiplier(UpgradePerkType.TimerReduction, atUpgradeLevel);
    }

    /// <summary>
    /// The whole payout multiplier at the given upgrade level: renovations, characters,
    /// costumes, reached breakpoints and the running ad bonus.
    /// </summary>
    public double GetPayoutMultiplier(int atUpgradeLevel)
    {
        return GetBusinessPayoutMultiplier(atUpgradeLevel)
            * GetCharacterMultiplier(UpgradePerkType.Payout)
            * GetCostumeMultiplier(UpgradePerkType.Payout)
            * breakpointModifier
            * GetAdBonusMultiplier();
    }

    /// <summary>
    /// The payout bonus that the ad bonus modifier raises while a watched ad's bonus runs; 1
    /// otherwise.
    /// </summary>
    private static double GetAdBonusMultiplier()
    {
        AdBonusData adBonusData = DataManager.instance.adBonusData;
        return adBonusData != null ? adBonusData.GetBonusModifier().target.Evaluate() : 1;
    }

    public double GetTimerReductionMultiplier(int atUpgradeLevel)
    {
        return GetBusinessTimerReductionMultiplier(atUpgradeLevel)
            * GetCharacterMultiplier(UpgradePerkType.TimerReduction)
            * GetCostumeMultiplier(UpgradePerkType.TimerReduction);
    }

    /// <summary>
    /// A business modifier character acts on every business, or on the one it upgrades.
    /// </summary>
    public bool IsInfluencedBy(CharacterData characterData)
    {
        return characterData != null
            && characterData.characterRoleType == CharacterRoleType.BusinessModifier
            && (characterData.businessInfluence == BusinessInfluence.All
                || (characterData.businessInfluence == BusinessInfluence.One && characterData.upgradeBusinessData == businessData));
    }

    private double GetCharacterMultiplier(UpgradePerkType perkType)
    {
        double result = 1;
        foreach (Character character in UserData.current.characters)
        {
            if (character != null && IsInfluencedBy(character.characterData))
            {
                result *= character.GetMultiplier(perkType, character.level);
            }
        }
        return result;
    }

    /// <summary>
    /// Costume bonuses act on every business, or on the one they name; tap power bonuses act on
    /// no business.
    /// </summary>
    private double GetCostumeMultiplier(UpgradePerkType perkType)
    {
        double result = 1;
        foreach (Costume costume in UserData.current.costumes)
        {
            if (costume == null || costume.costumeData == null)
            {
                continue;
            }
            foreach (CostumeBonusData bonus in costume.costumeData.bonuses)
            {
                if (bonus != null && (bonus.businessInfluence == BusinessInfluence.All
                    || (bonus.businessInfluence == BusinessInfluence.One && bonus.upgradeBusinessData == businessData)))
                {
                    result *= bonus.GetMultiplier(perkType, costume.level);
                }
            }
        }
        return result;
    }

    internal void InvokeOnUpgradeMultiplierUpdated()
    {
        RecalculateProductionStartTime();
        if (onUpgradeMultiplierUpdated != null)
        {
            onUpgradeMultiplierUpdated(this);
        }
    }

    /// <summary>
    /// The perks the current renovation level added.
    /// </summary>
    public List<UpgradePerkType> GetUpgradePerkTypes()
    {
        List<UpgradePerkType> result = new List<UpgradePerkType>();
        foreach (UpgradePerkType perkType in Enum.GetValues(typeof(UpgradePerkType)))
        {
            if (businessData.HasUpgradePerkAtLevel(perkType, GetUpgradeLevel()))
            {
                result.Add(perkType);
            }
        }
        return result;
    }

    #endregion

    #region IUpgradeable

    public IProgressData GetDataAsset()
    {
        return businessData;
    }

    public UpgradeableType GetUpgradeableType()
    {
        return UpgradeableType.Business;
    }

    public ItemRarity GetRarity()
    {
        return businessData.businessRarity;
    }

    /// <summary>
    /// Renovation level; 0 before the first renovation.
    /// </summary>
    public int GetUpgradeLevel()
    {
        return upgradeLevel;
    }

    public string GetDisplayName()
    {
        return businessData.GetDisplayName();
    }

    /// <summary>
    /// Null once the rarity's cost table has no entry for the current level (fully upgraded).
    /// </summary>
    public UpgradeCosts GetUpgradeCosts()
    {
        return DataManager.instance.coreConfigurationData.GetUpgradeCostsByRarity(GetRarity(), GetUpgradeLevel(), UpgradeableType.Business);
    }

    public int GetNumberOfOwnedCards()
    {
        return UserData.current.cards.GetCardAmount(businessData.GetLegacyCardType());
    }

    public Sprite GetCardSprite()
    {
        return businessData.smallIconSprite;
    }

    /// <summary>
    /// Renovates once. Unless silently (a free upgrade), the cards, liquor and cash of the cost are
    /// paid first. Nothing happens when fully upgraded.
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
                UserData.current.cards.RemoveCards(businessData.GetLegacyCardType(), costs.cards, true, "Upgrade Business", dataName, "business", dataName, GetUpgradeLevel() + 1, UserData.current.contentMode);
            if (costs.liquor > 0)
                UserData.current.RemoveCurrency(UserData.Currency.Liquor, costs.liquor, true, "Upgrade Business", dataName);
            if (costs.cash > 0)
                UserData.current.RemoveCurrency(UserData.Currency.Cash, costs.cash, true, "Upgrade Business", dataName);
        }

        upgradeLevel = upgradeLevel + 1;

        if (onUpgraded != null)
        {
            onUpgraded(this);
        }

        InvokeOnUpgradeMultiplierUpdated();
    }

    #endregion
}
