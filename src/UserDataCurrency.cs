using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;

/// <summary>
/// Currencies: cash and liquor belong to the progress of a content, premium coins (HashCoins) to
/// the player. Offsets hold back part of an amount from the display while it is still flying to
/// its bar (loot animations): they change what is shown, never what is owned.
/// </summary>
public partial class UserData
{
    private class CurrencyOffset
    {
        public int groupId;
        public Currency currency;
        public Content content;
        public double amount;
    }

    private readonly List<CurrencyOffset> _currencyOffsets = new List<CurrencyOffset>();
    private int _nextCurrencyOffsetGroupId;

    #region Quantities

    /// <summary>
    /// What the player owns of a currency in the given content (None: the content being
    /// played).
    /// </summary>
    public double GetCurrencyQuantity(Currency currency, Content content = Content.None)
    {
        switch (currency)
        {
            case Currency.Cash:
                return GetUserProgressDataFromContent(content).cash;
            case Currency.Liquor:
                return GetUserProgressDataFromContent(content).liquors;
            case Currency.HashCoins:
                return hashCoins;
        }
        return 0;
    }

    /// <summary>
    /// The amount to show: the quantity plus every offset still pending for it.
    /// </summary>
    public double GetCurrencyQuantityWithOffset(Currency currency, Content content = Content.None)
    {
        Content resolved = ResolveContent(currency, content);
        double offset = _currencyOffsets.Where(o => o.currency == currency && o.content == resolved).Sum(o => o.amount);
        return GetCurrencyQuantity(currency, content) + offset;
    }

    public bool CanAfford(Currency currency, double amount)
    {
        if (currency == Currency.None || currency == Currency.USD)
            return true;
        return GetCurrencyQuantity(currency) >= amount;
    }

    /// <summary>
    /// Whether the cash, liquor and cards the next upgrade costs are all owned.
    /// </summary>
    public bool CanAffordUpgrade(IUpgradeable upgradeable)
    {
        if (upgradeable == null)
            return false;
        UpgradeCosts costs = upgradeable.GetUpgradeCosts();
        if (costs == null)
            return false;
        IProgressData dataAsset = upgradeable.GetDataAsset();
        int ownedCards = dataAsset != null ? cards.GetCardAmount(dataAsset.GetLegacyCardType()) : 0;
        return cash >= costs.cash && liquors >= costs.liquor && ownedCards >= costs.cards;
    }

    public bool CanAffordTrade(TradeData tradeData)
    {
        return tradeData != null && CanAfford(tradeData.takesCurrency, tradeData.takesQuantity);
    }

    private Content ResolveContent(Currency currency, Content content)
    {
        if (currency == Currency.HashCoins)
            return Content.None;
        return content == Content.None ? _contentMode : content;
    }

    #endregion

    #region Add / remove

    /// <summary>
    /// Short form used by the store: reason is the source, objectReference the item name.
    /// </summary>
    public void AddCurrency(Currency currency, double amount, bool logTransaction, string reason, string objectReference)
    {
        AddCurrency(currency, amount, logTransaction, reason, string.Empty, string.Empty, string.Empty, objectReference, string.Empty, 0, 0, Content.None);
    }

    /// <summary>
    /// Adds to the player's currency in the given content (None: the content being played),
    /// counts it for the goals of that content, raises the change event and, with
    /// logTransaction, reports the income to the analytics.
    /// </summary>
    public void AddCurrency(Currency currency, double amount, bool logTransaction = true, string source = "", string subsource = "", string itemType = "", string itemSubType = "", string itemName = "", string itemDisplayName = "", int numPurchases = 0, int itemAmount = 0, Content contentMode = Content.None)
    {
        if (currency == Currency.None || currency == Currency.USD || amount == 0)
            return;

        Content content = contentMode == Content.None ? _contentMode : contentMode;
        UserProgressData progress = GetUserProgressDataFromContent(content);

        switch (currency)
        {
            case Currency.Cash:
                progress.cash += amount;
                if (amount > 0)
                {
                    progress.cashEarnedSinceAscension += amount;
                    progress.lifeTimeCashEarned += amount;
                    foreach (GoalState goalState in progress.goalStates)
                        goalState.cashCollected += amount;
                }
                break;
            case Currency.Liquor:
                progress.liquors += amount;
                if (amount > 0)
                {
                    foreach (GoalState goalState in progress.goalStates)
                        goalState.liquorCollected += amount;
                }
                break;
            case Currency.HashCoins:
                hashCoins += amount;
                break;
        }

        if (logTransaction)
            LogCurrencyTransaction(true, currency, amount, source, subsource, itemType, itemSubType, itemName, itemDisplayName, numPurchases, itemAmount, content);

        RaiseCurrencyChanged(currency, content);
    }

    public void RemoveCurrency(Currency currency, double amount, bool logTransaction, string reason, string objectReference)
    {
        RemoveCurrency(currency, amount, logTransaction, reason, string.Empty, string.Empty, string.Empty, objectReference, string.Empty, 0, 0, Content.None);
    }

    /// <summary>
    /// Takes from the player's currency (the amount owned can not go below zero), counts the
    /// spending for the goals, raises the change event and, with logTransaction, reports the
    /// spending to the analytics.
    /// </summary>
    public void RemoveCurrency(Currency currency, double amount, bool logTransaction = true, string source = "", string subsource = "", string itemType = "", string itemSubType = "", string itemName = "", string itemDisplayName = "", int numPurchases = 0, int itemAmount = 0, Content contentMode = Content.None)
    {
        if (currency == Currency.None || currency == Currency.USD || amount == 0)
            return;

        Content content = contentMode == Content.None ? _contentMode : contentMode;
        UserProgressData progress = GetUserProgressDataFromContent(content);

        switch (currency)
        {
            case Currency.Cash:
                progress.cash = Math.Max(0, progress.cash - amount);
                break;
            case Currency.Liquor:
                progress.liquors = Math.Max(0, progress.liquors - amount);
                foreach (GoalState goalState in progress.goalStates)
                    goalState.liquorSpent += amount;
                break;
            case Currency.HashCoins:
                hashCoins = Math.Max(0, hashCoins - amount);
                foreach (GoalState goalState in progress.goalStates)
                    goalState.hashCoinsSpent += amount;
                break;
        }

        if (logTransaction)
            LogCurrencyTransaction(false, currency, amount, source, subsource, itemType, itemSubType, itemName, itemDisplayName, numPurchases, itemAmount, content);

        RaiseCurrencyChanged(currency, content);
    }

    private void LogCurrencyTransaction(bool isIncome, Currency currency, double amount, string source, string subsource, string itemType, string itemSubType, string itemName, string itemDisplayName, int numPurchases, int itemAmount, Content content)
    {
        if (Mentor.Instance == null)
            return;

        bool isTimeLimitedEvent = content == Content.TimeLimitedEvent;
        if (currency == Currency.Cash)
        {
            if (isIncome)
                Mentor.Instance.SendEvent(new TPBCashInEvent(amount, source, subsource, itemType, itemName, itemAmount, isTimeLimitedEvent));
            else
                Mentor.Instance.SendEvent(new TPBCashOutEvent(amount, source, subsource, itemType, itemName, itemAmount, isTimeLimitedEvent));
            return;
        }

        TPBCurrencyEvent currencyEvent = new TPBCurrencyEvent();
        if (isIncome)
            currencyEvent.AddCurrencyIn(currency, amount, source, subsource, itemType, itemSubType, itemName, numPurchases, itemAmount, itemDisplayName, isTimeLimitedEvent && currency != Currency.HashCoins);
        else
            currencyEvent.AddCurrencyOut(currency, amount, source, subsource, itemType, itemSubType, itemName, numPurchases, itemAmount, itemDisplayName, isTimeLimitedEvent && currency != Currency.HashCoins);
        Mentor.Instance.SendEvent(currencyEvent);
    }

    private void RaiseCurrencyChanged(Currency currency, Content content)
    {
        // Listeners follow the content being played; a change to the other content's wallet is
        // shown when that content is played.
        if (currency != Currency.HashCoins && content != _contentMode)
            return;

        switch (currency)
        {
            case Currency.Cash:
                if (onCashChanged != null)
                    onCashChanged(this, cash);
                break;
            case Currency.Liquor:
                if (onLiquorsChanged != null)
                    onLiquorsChanged(this, liquors);
                break;
            case Currency.HashCoins:
                if (onHashCoinsChanged != null)
                    onHashCoinsChanged(this, hashCoins);
                break;
        }
    }

    #endregion

    #region Offsets

    /// <summary>
    /// Holds back amount (usually negative: the part not yet arrived) from the displayed quantity
    /// of the content being played. A groupId of -1 starts a new group, but for an arrival (a
    /// positive amount), which joins the newest group still held back; the id returned clears
    /// it again.
    /// </summary>
    public int AddCurrencyOffset(Currency currency, double amount, int groupId = -1)
    {
        Content content = ResolveContent(currency, Content.None);
        if (groupId < 0 && amount > 0)
            groupId = _currencyOffsets.LastOrDefault(o => o.currency == currency && o.content == content && o.amount < 0)?.groupId ?? -1;
        if (groupId < 0)
            groupId = _nextCurrencyOffsetGroupId++;

        _currencyOffsets.Add(new CurrencyOffset() { groupId = groupId, currency = currency, content = content, amount = amount });
        RaiseCurrencyOffsetChanged(currency, content);
        return groupId;
    }

    public void ClearCurrencyOffset(int groupId)
    {
        List<CurrencyOffset> cleared = _currencyOffsets.Where(o => o.groupId == groupId).ToList();
        if (cleared.Count == 0)
            return;
        _currencyOffsets.RemoveAll(o => o.groupId == groupId);
        foreach (CurrencyOffset offset in cleared.GroupBy(o => new { o.currency, o.content }).Select(g => g.First()))
            RaiseCurrencyOffsetChanged(offset.currency, offset.content);
    }

    public void ClearCurrencyOffset(Currency currency, Content content)
    {
        Content resolved = ResolveContent(currency, content);
        if (_currencyOffsets.RemoveAll(o => o.currency == currency && o.content == resolved) > 0)
            RaiseCurrencyOffsetChanged(currency, resolved);
    }

    private void RaiseCurrencyOffsetChanged(Currency currency, Content content)
    {
        if (onCurrencyOffsetChanged != null)
            onCurrencyOffsetChanged(currency, content);
    }

    #endregion
}
