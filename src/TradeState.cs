using System;
using SoltaVex.GenericStore;

/// <summary>
/// Saved trade progress: the trade on offer (kept by its name and looked up among the trades
/// TradeService has available), the time the next trade spawns, and the names of completed
/// trades, which TradeService uses to drop trades that leave the pool once done.
/// </summary>
public class TradeState : GSObject
{
    private const string CURRENT_TRADE_KEY = "currentTradeName";
    private const string TRADE_SPAWN_TIME_KEY = "tradeSpawnTime";
    private const string COMPLETED_TRADES_KEY = "completedTradeNames";

    /// <summary>
    /// The trade on offer, or null. Setting null clears the offer.
    /// </summary>
    public TradeData currentTradeData
    {
        get
        {
            string tradeName = GetProperty(string.Empty, CURRENT_TRADE_KEY);
            if (string.IsNullOrEmpty(tradeName) || TradeService.instance == null)
            {
                return null;
            }
            return TradeService.instance.GetTradeDataByName(tradeName);
        }
        set { SetProperty(value != null ? value.name : string.Empty, CURRENT_TRADE_KEY); }
    }

    /// <summary>
    /// DateTime.MinValue means no spawn time is set.
    /// </summary>
    public DateTime tradeSpawnTime
    {
        get { return GetProperty(DateTime.MinValue, TRADE_SPAWN_TIME_KEY); }
        set { SetProperty(value, TRADE_SPAWN_TIME_KEY); }
    }

    /// <summary>
    /// Drops the offer and the spawn time. Completed trades are kept, so a trade that leaves the
    /// pool once done stays out of it.
    /// </summary>
    public void Reset()
    {
        currentTradeData = null;
        tradeSpawnTime = DateTime.MinValue;
    }

    public void CompleteTrade(TradeData tradeData)
    {
        if (tradeData != null && !HasCompletedTrade(tradeData))
        {
            AddItemToListProperty(tradeData.name, COMPLETED_TRADES_KEY);
        }
        currentTradeData = null;
    }

    public void CancelTrade()
    {
        currentTradeData = null;
    }

    public bool HasCompletedTrade(TradeData tradeData)
    {
        return tradeData != null && ListPropertyContains(tradeData.name, COMPLETED_TRADES_KEY);
    }

    /// <summary>
    /// Re-checks the saved offer against the trades now available (they change with the season
    /// and the content mode). An offer no longer available, or already completed, is dropped.
    /// </summary>
    public void UpdateTradeState()
    {
        string tradeName = GetProperty(string.Empty, CURRENT_TRADE_KEY);
        if (string.IsNullOrEmpty(tradeName))
        {
            return;
        }

        TradeData tradeData = currentTradeData;
        if (tradeData == null || (tradeData.removeFromPoolWhenComplete && HasCompletedTrade(tradeData)))
        {
            currentTradeData = null;
        }
    }
}
