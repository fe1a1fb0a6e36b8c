/*
 * Keeps the pool of trade offers for the current season and content, times when the next offer
 * appears, and applies or cancels the offer the player takes. UpdateAvailableTrades picks the pool
 * from season data, generating dynamic trades and caching them per content until the season index
 * changes. QueueForTrade sets a random spawn time and arms a TimerService trigger whose callback
 * picks a random valid trade and raises onTradeAvailable. Completing or cancelling a trade
 * requeues with a reset trade state. When no business is built, queueing also subscribes to
 * business-built events so that the first build queues again.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TradeService : ServiceBase, IResettable
{

    /// <summary>
    /// Found lazily in the scene by the instance getter and set back to null on reset.
    /// </summary>
    private static TradeService _instance;
    private TimerService.TimerEventRequest _tradeIntervalTimer;
    private List<TradeData> _availableTradeData;
    /// <summary>
    /// One cache per content mode, holding generated trades plus the season index they were made
    /// for.
    /// </summary>
    private Dictionary<UserData.Content, DynamicTradeDataCache> _dynaimcTradeDataCaches = new Dictionary<UserData.Content, DynamicTradeDataCache>();

    public event Action<CharacterData> onTradeAvailable;
    public event Action onTradeComplete;
    public event Action onTradeCancelled;

    public static TradeService instance
    {
        get
        {
            // RegisterForReset runs on every access, so after a reset clears _instance the next
            // access finds the object again and registers it.
            _instance = _instance ?? FindObjectOfType<TradeService>();
            _instance.RegisterForReset();
            return _instance;
        }
    }

    /// <summary>
    /// Removing HandleBusinessBuilt from a business it was never added to has no effect, so every
    /// business can be detached unconditionally.
    /// </summary>
    void IResettable.Reset()
    {
        _instance = null;
        foreach (Business business in UserData.current.businesses)
        {
            business.onBusinessBuilt -= HandleBusinessBuilt;
        }
    }

    public TimerService.TimerEventRequest tradeIntervalTimer
    {
        get { return _tradeIntervalTimer; }
    }

    public List<TradeData> availableTradeData
    {
        get { return _availableTradeData; }
    }

    public void QueueForTrade(bool resetTradeState)
    {
        // With an empty pool nothing is scheduled and no trigger is armed.
        if (availableTradeData.Count > 0)
        {
            if (resetTradeState)
            {
                UserData.current.tradeState.Reset();
            }

            bool atLeastOneBusinessIsBuilt = false;
            foreach (Business business in UserData.current.businesses)
            {
                if (business.isBuilt)
                {
                    atLeastOneBusinessIsBuilt = true;
                    break;
                }
            }

            // The subscription is added only when nothing is built; the spawn time and timer are
            // set below in either case.
            if (!atLeastOneBusinessIsBuilt)
            {
                foreach (Business business in UserData.current.businesses)
                {
                    business.onBusinessBuilt += HandleBusinessBuilt;
                }
            }

            SetTradeSpawnTime();
            UpdateTradeTimers();
        }
    }

    private void SetTradeSpawnTime()
    {
        // The integer overload of Random.Range excludes the maximum, so a min of 60 and a max of
        // 120 give 60 to 119 seconds.
        int timerInSeconds = UnityEngine.Random.Range(SeasonService.instance.currentSeasonData.tradeSpawnIntervalMin, SeasonService.instance.currentSeasonData.tradeSpawnIntervalMax);
        UserData.current.tradeState.tradeSpawnTime = TimerService.instance.now.AddSeconds(timerInSeconds);
    }

    /// <summary>
    /// Detaches itself from every business first so it reacts only once, then queues without
    /// resetting the trade state.
    /// </summary>
    public void HandleBusinessBuilt(BusinessBase business)
    {
        foreach (Business otherBusiness in UserData.current.businesses)
        {
            otherBusiness.onBusinessBuilt -= HandleBusinessBuilt;
        }

        QueueForTrade(false);
    }

    public void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        UpdateAvailableTrades(newContent);
    }

    public void UpdateAvailableTrades(UserData.Content contentMode)
    {
        UserProgressData userProgressData = UserData.current.GetUserProgressDataFromContent(contentMode);
        SeasonData seasonData = SeasonService.instance.currentSeasonData;
        List<DynamicTradeData> availableDynamicTradeData = seasonData.availableDynamicTradeData;
        bool hasDynamicTradeData = availableDynamicTradeData != null && availableDynamicTradeData.Count > 0;
        bool cachedDynamicTradeDataForContentExists = _dynaimcTradeDataCaches.ContainsKey(contentMode);
        bool isCurrentSeasonCached = cachedDynamicTradeDataForContentExists && _dynaimcTradeDataCaches[contentMode].seasonIndex == userProgressData.seasonIndex;

        // Dynamic generation is used when the season defines dynamic trades or this content
        // already has a cache for the current season; otherwise the season's plain list is used as
        // is.
        if (hasDynamicTradeData || isCurrentSeasonCached)
        {
            _availableTradeData = GetTradeDataFromDynamicTradeData(contentMode, seasonData.availableDynamicTradeData, seasonData.availableStaticTradeData);
        }
        else
        {
            _availableTradeData = seasonData.availableTradeData;
        }

        // update the queued data
        userProgressData.tradeState.UpdateTradeState();
        // If the refreshed state still holds an offer, listeners hear about it at once; otherwise
        // the timer is rearmed.
        if (userProgressData.tradeState.currentTradeData != null)
        {
            if (onTradeAvailable != null)
            {
                onTradeAvailable(userProgressData.tradeState.currentTradeData.tradeCharacter);
            }
        }
        else
        {
            UpdateTradeTimers();
        }
    }

    private List<TradeData> GetTradeDataFromDynamicTradeData(UserData.Content contentMode, List<DynamicTradeData> dynamicTradeDatas, List<TradeData> staticTradeDatas)
    {
        UserProgressData userProgressData = UserData.current.GetUserProgressDataFromContent(contentMode);
        bool cachedSeasonExists = _dynaimcTradeDataCaches.ContainsKey(contentMode);
        bool isCurrentSeasonCached = cachedSeasonExists && _dynaimcTradeDataCaches[contentMode].seasonIndex == userProgressData.seasonIndex;

        // An existing cache object is reused. Update clears it, destroying the previously generated
        // objects, before it stores the new list.
        if (!isCurrentSeasonCached)
        {
            DynamicTradeDataCache dynamicTradeDataCache;
            if (cachedSeasonExists)
            {
                // we know this exists from the above check
                dynamicTradeDataCache = _dynaimcTradeDataCaches[contentMode];
            }
            else
            {
                dynamicTradeDataCache = new DynamicTradeDataCache();
                _dynaimcTradeDataCaches.Add(contentMode, dynamicTradeDataCache);
            }

            // Generated trades come first and static ones are appended, so generatedCount marks
            // the prefix that the cache destroys on its next Clear; static trades are never
            // destroyed.
            List<TradeData> tradeDatas = GenerateTradeData(SeasonService.instance.currentSeasonData, dynamicTradeDatas);
            int generatedCount = tradeDatas.Count;
            tradeDatas.AddRange(staticTradeDatas);
            dynamicTradeDataCache.Update(userProgressData.seasonIndex, tradeDatas);
            // Must follow Update, because Update calls Clear, which can reset generatedCount to
            // zero.
            dynamicTradeDataCache.generatedCount = generatedCount;

            return tradeDatas;
        }
        else
        {
            // fetch the cached trade data
            return _dynaimcTradeDataCaches[contentMode].tradeDatas;
        }
    }

    private List<TradeData> GenerateTradeData(SeasonData seasonData, List<DynamicTradeData> dynamicTradeDatas)
    {
        List<TradeData> tradeDatas = new List<TradeData>();
        foreach(DynamicTradeData dynamicTradeData in dynamicTradeDatas)
        {
            // Each dynamic entry can expand into several trades for the season.
            tradeDatas.AddRange(dynamicTradeData.GenerateTradeData(seasonData));
        }

        return tradeDatas;
    }

    public void UpdateTradeTimers()
    {
        // A trigger is armed only when the spawn time is set and not yet reached; a spawn time 10
        // seconds ahead arms it, while one 10 seconds past, or unset, picks an offer immediately.
        if (UserData.current.tradeState.tradeSpawnTime >= TimerService.instance.now && UserData.current.tradeState.tradeSpawnTime != DateTime.MinValue)
        {
            // An existing trigger is amended rather than recreated, so only one trigger reference
            // is kept.
            if (_tradeIntervalTimer != null)
            {
                TimerService.instance.AmendTrigger(_tradeIntervalTimer, TimerService.instance.now, UserData.current.tradeState.tradeSpawnTime, HandleTradeAvailable);
            }
            else
            {
                _tradeIntervalTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, UserData.current.tradeState.tradeSpawnTime, HandleTradeAvailable, false, null);
                _tradeIntervalTimer.id = "TRADE SERVICE INTERVAL TIMER";
            }
        }
        else
        {
            HandleTradeAvailable();
        }
    }

    private void HandleTradeAvailable()
    {
        // select trade data
        List<TradeData> tradeDatas = GetValidTradeDatas();
        // Cleared first so that an empty valid list leaves no earlier offer behind.
        UserData.current.tradeState.currentTradeData = null;
        if (tradeDatas.Count > 0)
        {
            // The upper bound is exclusive, so the index falls between 0 and Count - 1.
            UserData.current.tradeState.currentTradeData = tradeDatas[UnityEngine.Random.Range(0, tradeDatas.Count)];
        }

        if (UserData.current.tradeState.currentTradeData != null)
        {
            // reset the timer here
            SetTradeSpawnTime();

            if (onTradeAvailable != null)
            {
                onTradeAvailable(UserData.current.tradeState.currentTradeData.tradeCharacter);
            }
        }
        else
        {
            // no valid trade data, queue it back up in a little bit
            QueueForTrade(true);
        }
    }

    /// <summary>
    /// Moves both the spawn time and the trigger's scheduled start earlier by the given hours; 1.5
    /// turns a spawn 3 hours away into one 1.5 hours away.
    /// </summary>
    public void SkipTime(double timeInHours)
    {
        if (availableTradeData.Count > 0 && _tradeIntervalTimer != null && UserData.current.tradeState.tradeSpawnTime != DateTime.MinValue)
        {
            UserData.current.tradeState.tradeSpawnTime = UserData.current.tradeState.tradeSpawnTime.AddHours(-timeInHours);
            TimerService.instance.AmendTrigger(_tradeIntervalTimer, _tradeIntervalTimer.scheduledTime.AddHours(-timeInHours), UserData.current.tradeState.tradeSpawnTime, HandleTradeAvailable);
        }
    }

    public TradeData GetTradeDataByName(string tradeDataName)
    {
        TradeData tradeDataToReturn = null;

        // An empty name or a null pool yields null, and when names repeat the first match wins.
        if (tradeDataName != string.Empty && availableTradeData != null)
        {
            // find the tradeData that has the valid ID we're looking for
            foreach (TradeData tradeData in availableTradeData)
            {
                if (tradeData.name == tradeDataName)
                {
                    tradeDataToReturn = tradeData;
                    break;
                }
            }
        }

        return tradeDataToReturn;
    }

    public void CompleteTrade()
    {
        TradeData tradeData = UserData.current.tradeState.currentTradeData;

        if (tradeData != null)
        {
            // The cost is paid either in cards of the taken asset or in currency, and the reward
            // is granted the same way below.
            if (tradeData.TakesAsset())
            {
                string cardClearedText = tradeData.takesAsset.GetDisplayName();
                UserData.current.cards.RemoveCards(tradeData.takesAsset.GetLegacyCardType(), (int)tradeData.takesQuantity, true, "Trade", cardClearedText, "liquor", string.Empty, Convert.ToInt32(tradeData.givesQuantity), UserData.Content.None);
            }
            else
            {
                UserData.current.RemoveCurrency(tradeData.takesCurrency, tradeData.takesQuantity, true, "Trade", tradeData.name, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None);
            }

            if (tradeData.GivesAsset())
            {
                UserData.current.cards.AddCards(tradeData.givesAsset, (int)tradeData.givesQuantity, true, "Trade", tradeData.name, string.Empty, string.Empty, 0, UserData.Content.None);
            }
            else
            {
                // With a currency reward, the card type and count that were taken, if any, are
                // passed along to AddCurrency; with a currency cost they stay empty and zero.
                string takesAssetType = string.Empty;
                string takesAssetName = string.Empty;
                int takesAssetQuantity = 0;
                if (tradeData.TakesAsset())
                {
                    takesAssetType = "card";
                    takesAssetName = tradeData.takesAsset.GetLegacyCardType();
                    takesAssetQuantity = Convert.ToInt32(tradeData.takesQuantity);
                }
                UserData.current.AddCurrency(tradeData.givesCurrency, tradeData.givesQuantity, true, "Trade", tradeData.name, takesAssetType, string.Empty, takesAssetName, string.Empty, takesAssetQuantity, 0, UserData.Content.None);
            }

            // mark it done
            UserData.current.tradeState.CompleteTrade(tradeData);

            if (onTradeComplete != null)
            {
                onTradeComplete();
            }
        }

        // The goal counters sit outside the null check, so they rise even when no current trade
        // was held.
        UserData.current.easyGoalState.tradesCompleted++;
        UserData.current.mediumGoalState.tradesCompleted++;
        UserData.current.hardGoalState.tradesCompleted++;

        // Requeues with a reset trade state so the next offer is scheduled from scratch.
        QueueForTrade(true);
    }

    public void CancelTrade()
    {
        UserData.current.tradeState.CancelTrade();

        if (onTradeCancelled != null)
        {
            onTradeCancelled();
        }

        // Cancelling also resets the trade state and schedules a new offer.
        QueueForTrade(true);
    }

    public List<TradeData> GetValidTradeDatas()
    {
        List<TradeData> validTradeDatas = new List<TradeData>();
        foreach (TradeData tradeData in availableTradeData)
        {
            if (IsValidTradeData(tradeData))
            {
                validTradeDatas.Add(tradeData);
            }
        }
        return validTradeDatas;
    }

    /// <summary>
    /// Each check returns false early; a trade passes only if every one of them holds.
    /// </summary>
    private bool IsValidTradeData(TradeData tradeData)
    {
        // Trades flagged for removal drop out of the pool once completed.
        if (tradeData.removeFromPoolWhenComplete && UserData.current.tradeState.HasCompletedTrade(tradeData))
        {
            return false;
        }

        if (!tradeData.tradeCharacter)
        {
            return false;
        }

        if (!UserData.current.IsUnlocked(UpgradeableType.Character, tradeData.tradeCharacter))
        {
            return false;
        }

        // check if the character (now generic) is linked to an active business, if not, they produce no offers
        if (tradeData.tradeCharacter.specialCharacter == SpecialCharacter.None)
        {
            // A generic character offers trades only when its business exists, is active this
            // season and is built.
            Business businessWithCharacter = UserData.current.GetBusinessWithAssociatedCharacter(tradeData.tradeCharacter);

            if (businessWithCharacter == null || !SeasonService.instance.currentSeasonData.IsBusinessActive(businessWithCharacter.businessData) || !businessWithCharacter.isBuilt)
            {
                return false;
            }
        }

        // if the trade data gives something, verify that the player has capacity for it
        if (tradeData.GivesAsset() && !tradeData.givesAsset.CanAwardCard())
        {
            return false;
        }
        
        if (tradeData.TakesAsset())
        {
            // must be unlocked
            if (!tradeData.takesAsset.IsUnlocked() || !HasEnoughCards(tradeData))
            {
                return false;
            }

            // if it's a business, it must be built
            if(tradeData.takesAsset is BusinessData)
            {
                // For a business asset, the player's business must also be purchased.
                Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, tradeData.takesAsset);
                if(!business.purchased)
                {
                    return false;
                }
            }
        }

        return true;
    }

    private bool HasEnoughCards(TradeData tradeData)
    {
        // Holding 4 cards against a takesQuantity of 5 fails, while holding 5 passes.
        return UserData.current.cards.GetCardAmount(tradeData.takesAsset.GetLegacyCardType()) >= tradeData.takesQuantity;
    }

    /// <summary>
    /// With the Conditional attribute, calls to this method are compiled out unless
    /// DEBUG_TOOLS_ENABLED is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_TOOLS_ENABLED")]
    public void OverrideAvailableTradeData(UserData.Content contentMode, List<DynamicTradeData> dynamicTradeDatas, List<TradeData> staticTradeDatas)
    {
        // Clearing sets the season index to -1, so the cache no longer matches and the trades are
        // regenerated from the given lists instead of being returned from the cache.
        ClearDynamicTradeDataCache(contentMode);
        _availableTradeData = GetTradeDataFromDynamicTradeData(contentMode, dynamicTradeDatas, staticTradeDatas);
        UserData.current.tradeState.UpdateTradeState();

        if (UserData.current.tradeState.currentTradeData != null)
        {
            if (onTradeAvailable != null)
            {
                onTradeAvailable(UserData.current.tradeState.currentTradeData.tradeCharacter);
            }
        }
        else
        {
            UpdateTradeTimers();
        }
    }

    public void ClearDynamicTradeDataCache(UserData.Content contentMode)
    {
        // Does nothing when this content has no cache.
        bool cachedSeasonExists = _dynaimcTradeDataCaches.ContainsKey(contentMode);

        if (cachedSeasonExists)
        {
            _dynaimcTradeDataCaches[contentMode].Clear();
        }
    }

    /// <summary>
    /// Holds the trades built for one content mode; the first generatedCount entries are generated
    /// objects that this cache destroys when it is cleared.
    /// </summary>
    private class DynamicTradeDataCache
    {
        public int seasonIndex;
        public int generatedCount;
        public List<TradeData> tradeDatas;

        public DynamicTradeDataCache()
        {
            Clear();
        }

        public void Clear()
        {
            seasonIndex = -1; // invalid season, for un-cached datas
            if (tradeDatas != null)
            {
                for (int i = 0; i < generatedCount; i++)
                {
                    // Only the generated prefix is destroyed; the static trades that follow it are
                    // shared season data.
                    Destroy(tradeDatas[i]);
                }

                generatedCount = 0;
                tradeDatas.Clear();
            }
        }

        /// <summary>
        /// Clear runs before the fields are replaced, so the previous list's generated objects are
        /// destroyed and that list is emptied.
        /// </summary>
        public void Update(int seasonIndex, List<TradeData> tradeDatas)
        {
            Clear();
            this.seasonIndex = seasonIndex;
            this.tradeDatas = tradeDatas;
        }
    }
}
