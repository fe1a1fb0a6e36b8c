/*
 * Loads a leaderboard and ranks its players. The service obtains a player provider once through a
 * subclass coroutine and caches it. The provider fetches the players once and builds one cached
 * set of entries for each date target. Whenever results are requested, it recomputes each entry's
 * progress for that target, sorts the entries and assigns ranks. Overlapping requests share one
 * pending request object, and ClearCachedData on either class makes the next request fetch again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;

/// <summary>
/// Read-only player snapshot: entries are matched by name, sorted by displayName, and the remaining
/// values feed EventSummaryUtils.CalculateCash.
/// </summary>
public abstract class AbstractPlayer
{
    public abstract string name { get; }
    public abstract string displayName { get; }
    public abstract double lifeTimeCashEarned { get; }
    public abstract double cashPerSecond { get; }
    public abstract DateTime updated { get; }
    public abstract DateTime adBonusEndTime { get; }
    public abstract double adBonusValue { get; }
    public abstract DateTime eventEndDate { get; }
}


/// <summary>
/// A player's place in one result set; rank stays -1 until RankLeaderboardResults numbers it, and
/// eventProgress is 0 until the first recalculation.
/// </summary>
public class LeaderboardEntry
{
    public readonly AbstractPlayer player;
    public int rank;
    public double eventProgress;

    public event Action OnEventProgressChanged;

    public LeaderboardEntry(AbstractPlayer player)
    {
        this.player = player;
        rank = -1;
    }

    /// <summary>
    /// Recomputes progress for targetDate from the player's last update time, ad bonus end time,
    /// lifetime cash, cash per second and bonus value. The event fires only when the new value
    /// differs exactly from the old one and a handler is attached.
    /// </summary>
    public void RecalculateEventProgress(DateTime targetDate)
    {
        double savedProgress = eventProgress;
        eventProgress = EventSummaryUtils.CalculateCash(targetDate, player.updated, player.adBonusEndTime, player.lifeTimeCashEarned, player.cashPerSecond, player.adBonusValue);
       
        bool changedProgress = savedProgress != this.eventProgress;
        if (changedProgress && OnEventProgressChanged != null) OnEventProgressChanged();
    }
}

public class LeaderboardSortComparer : BaseSortComparer<LeaderboardEntry>
{
    /// <summary>
    /// Sorts by progress in descending order, then by displayName using string.CompareTo; for
    /// example progress 500 against 200 returns -1, so 500 sorts first, and equal progress falls
    /// back to the names.
    /// </summary>
    protected override int AreNonNullCompare(LeaderboardEntry x, LeaderboardEntry y)
    {
        AbstractPlayer xPlayer = x.player;
        AbstractPlayer yPlayer = y.player;

        if (x.eventProgress > y.eventProgress) return -1;
        else if (x.eventProgress < y.eventProgress) return 1;

        return xPlayer.displayName.CompareTo(yPlayer.displayName);
    }

    
}

/// <summary>
/// Public view of a result set; numberOfRankedEntries counts only entries that IsPlayerRanked
/// accepted, so it can be smaller than the number of entries.
/// </summary>
public struct LeaderboardResults
{
    public readonly IEnumerable<LeaderboardEntry> entries;
    public readonly LeaderboardEntry activeEntry;
    public readonly int numberOfRankedEntries;

    public LeaderboardResults(IEnumerable<LeaderboardEntry> entries, int numberOfRankedEntries, LeaderboardEntry activeEntry)
    {
        this.entries = entries;
        this.numberOfRankedEntries = numberOfRankedEntries;
        this.activeEntry = activeEntry;
    }

    /// <summary>
    /// A set without an entry for the active player counts as having no results.
    /// </summary>
    public bool HasResults()
    {
        return this.entries!= null && activeEntry != null;
    }
}

/// <summary>
/// The provider is obtained once and then reused; every request method waits for it through
/// RequestPlayerProvider before asking it for data.
/// </summary>
public abstract class AbstractLeaderboardService<TPlayerProvider, TPlayer, TError> : ServiceBase
    where TPlayerProvider : AbstractLeaderboardPlayerProvider<TPlayer, TError>
    where TPlayer : AbstractPlayer
    where TError : LeaderboardServiceError
{
    private TPlayerProvider _playerProvider;
    protected TPlayerProvider playerProvider { get { return _playerProvider; } }

    /// <summary>
    /// Non-null while a fetch coroutine runs, so callers arriving meanwhile only add listeners
    /// instead of starting a second fetch.
    /// </summary>
    private Coroutine _requestProviderCoroutine;
    private AsyncServiceRequest<TPlayerProvider, TError> _asyncProviderReqeust;

    public AbstractLeaderboardService()
    {
        _asyncProviderReqeust = new AsyncServiceRequest<TPlayerProvider, TError>();
    }

    /// <summary>
    /// Subclasses fetch the provider and must call exactly one of the two callbacks.
    /// </summary>
    protected abstract IEnumerator RequestProviderCoroutine(Action<TPlayerProvider> onComplete, Action<TError> onError);

    /// <summary>
    /// Chains the provider request into the provider's own entry request; an error at either stage
    /// reaches the same onError.
    /// </summary>
    public void RequestLeaderboardEntries(Action<TPlayerProvider, LeaderboardResults> onComplete, Action<TError> onError, LeaderboardDateTargets dateTarget)
    {
        RequestPlayerProvider((TPlayerProvider provider) =>
        {
            provider.RequestLeaderboardEntries((LeaderboardResults entries) =>
            {
                onComplete(provider, entries);
            },
            onError,
            dateTarget);
        }, onError);
    }

    public void RequestPlayers(Action<TPlayerProvider, IEnumerable<TPlayer>> onComplete, Action<TError> onError)
    {
        RequestPlayerProvider((TPlayerProvider provider) =>
        {
            provider.RequestPlayers((IEnumerable<TPlayer> players) =>
            {
                onComplete(provider, players);
            },
            onError);
        }, onError);
    }

    /// <summary>
    /// Starts the fetch coroutine only if none is running, then queues the caller's callbacks on
    /// the shared request, which the coroutine settles with Success or Error.
    /// </summary>
    public void RequestPlayerProvider(Action<TPlayerProvider> onComplete, Action<TError> onError)
    {
        if (_requestProviderCoroutine == null)
        {
            _requestProviderCoroutine = TaskManager.CreateTask(RequestCachedProviderCoroutine()).Start();
        }

        _asyncProviderReqeust.AddListener(onComplete, onError);
    }

    private IEnumerator RequestCachedProviderCoroutine()
    {
        if (_playerProvider == null)
        {
            yield return RequestProviderCoroutine((TPlayerProvider provider) =>
            {
                _playerProvider = provider;
                _asyncProviderReqeust.Success(provider);
            }, 
            (TError error) =>
            {
                _asyncProviderReqeust.Error(error);
            });
        }
        else
        {
            // Waits one frame before reporting the cached provider, so the result is not delivered
            // before the AddListener call that follows Start.
            yield return null;
            _asyncProviderReqeust.Success(_playerProvider);
        }

        // Cleared on both success and error, so the next request starts a new coroutine.
        _requestProviderCoroutine = null;
    }

    /// <summary>
    /// Drops the provider's cached players and results and the provider itself, so the next request
    /// fetches a fresh provider.
    /// </summary>
    public virtual void ClearCachedData()
    {
        if (_playerProvider != null)
        {
            _playerProvider.ClearCachedData();
            _playerProvider = null;
        }
    }
}

public abstract class AbstractLeaderboardPlayerProvider<TPlayer, TError>
    where TPlayer : AbstractPlayer
    where TError : LeaderboardServiceError
{
    /// <summary>
    /// Both entries and publicResults refer to the same list, so sorting that list in place also
    /// reorders what callers receive.
    /// </summary>
    struct InternalLeaderboardResults
    {
        public readonly List<LeaderboardEntry> entries;
        public readonly LeaderboardEntry activeEntry;
        public readonly LeaderboardResults publicResults;

        public InternalLeaderboardResults(List<LeaderboardEntry> entries, int numberOfRankedEntries, LeaderboardEntry activeEntry)
        {
            this.entries = entries;
            this.activeEntry = activeEntry;
            this.publicResults = new LeaderboardResults(entries, numberOfRankedEntries, activeEntry);
        }

        public bool HasResults() { return entries != null && activeEntry != null && publicResults.HasResults(); }
    }

    private List<TPlayer> _players;
    /// <summary>
    /// One cached result set for each date target, filled by RequestLeaderboardEntries or
    /// RecalculateCachedProgress.
    /// </summary>
    private Dictionary<LeaderboardDateTargets, InternalLeaderboardResults> _leaderboardResults;
    

    private Coroutine _requestPlayersCoroutine;
    private AsyncServiceRequest<IEnumerable<TPlayer>, TError> _asyncPlayerReqeust;
    private AsyncServiceRequest<LeaderboardResults, TError> _asyncEntryReqeust;

    private LeaderboardSortComparer _sortComparer;
    /// <summary>
    /// Must be set before players are fetched, because the name comparisons dereference it; the
    /// parameterless constructor leaves it null.
    /// </summary>
    protected TPlayer _activePlayer;

    /// <summary>
    /// BuildComparer is virtual and runs here, inside the base constructor, before any subclass
    /// constructor body.
    /// </summary>
    public AbstractLeaderboardPlayerProvider()
    {
        _sortComparer = BuildComparer();
        _asyncPlayerReqeust = new AsyncServiceRequest<IEnumerable<TPlayer>, TError>();
        _asyncEntryReqeust = new AsyncServiceRequest<LeaderboardResults, TError>();
        _leaderboardResults = new Dictionary<LeaderboardDateTargets, InternalLeaderboardResults>();
    }

    public AbstractLeaderboardPlayerProvider(TPlayer activePlayer): this()
    {
        _activePlayer = activePlayer;
    }

    protected virtual LeaderboardSortComparer BuildComparer() { return new LeaderboardSortComparer(); }

    public AbstractPlayer activePlayer { get { return _activePlayer; } }

    protected abstract IEnumerator RequestPlayersCoroutine(Action<List<TPlayer>> onComplete, Action<TError> onError);

    /// <summary>
    /// Same single-fetch pattern as RequestPlayerProvider: one coroutine at a time, with every
    /// caller added as a listener.
    /// </summary>
    public void RequestPlayers(Action<IEnumerable<TPlayer>> onComplete, Action<TError> onError)
    {
        if (_requestPlayersCoroutine == null)
        {
            _requestPlayersCoroutine = TaskManager.CreateTask(RequestCachedPlayersCoroutine()).Start();
        }

        _asyncPlayerReqeust.AddListener(onComplete, onError);
    }

    private IEnumerator RequestCachedPlayersCoroutine()
    {
        if (_players == null)
        {
            // Keeps the valid fetched players and swaps the fetched copy of the active player for
            // the local instance. For example, fetched [A, X], where X has the active player's
            // name, becomes [A, active], and fetched [A] becomes [A, active].
            yield return RequestPlayersCoroutine((List<TPlayer> players) =>
            {
                _players = new List<TPlayer>();

                bool foundActivePlayer = false;
                for (int i = 0; i < players.Count; ++i)
                {
                    TPlayer other = players[i];

                    // check whether these results are valid.
                    if (IsPlayerValid(other) == false) continue;

                    if (other.name == _activePlayer.name)
                    {
                        foundActivePlayer = true;
                        other = _activePlayer;
                    }
                    
                    _players.Add(other);
                }

                if (!foundActivePlayer)
                {
                    _players.Add(_activePlayer);
                }

                
                _asyncPlayerReqeust.Success(_players);
            },
            (TError error) =>
            {
                _asyncPlayerReqeust.Error(error);
            });
        }
        else
        {
            // Cached players are also delivered a frame later, for the same listener-ordering
            // reason as the provider.
            yield return null;
            _asyncPlayerReqeust.Success(_players);
        }

        _requestPlayersCoroutine = null;
    }

    /// <summary>
    /// If an entry request is already pending, the caller is only added as a listener. Otherwise
    /// cached results for this target are refreshed and delivered a frame later, or the players are
    /// fetched and the results are built and stored before Success.
    /// </summary>
    public void RequestLeaderboardEntries(Action<LeaderboardResults> onComplete, Action<TError> onError, LeaderboardDateTargets dateTargets)
    {
        InternalLeaderboardResults results = default(InternalLeaderboardResults);
        _leaderboardResults.TryGetValue(dateTargets, out results);

        if (!_asyncEntryReqeust.HasPendingRequest())
        {
            if (results.HasResults())
            {
                RecalculateCachedProgress(dateTargets);
                TaskManager.CreateTask(_asyncEntryReqeust.DelayedSuccess(results.publicResults)).Start();
            }
            else
            {
                RequestPlayers((IEnumerable<TPlayer> players) =>
                {
                    results = CreateResults(players, dateTargets);
                    // Replaces any stale set stored for this target.
                    if (_leaderboardResults.ContainsKey(dateTargets)) _leaderboardResults.Remove(dateTargets);
                    _leaderboardResults.Add(dateTargets, results);

                    RecalculateCachedProgress(dateTargets);
                    _asyncEntryReqeust.Success(results.publicResults);
                },
                (TError error) =>
                {
                    _asyncEntryReqeust.Error(error);
                });
            }
        }

        _asyncEntryReqeust.AddListener(onComplete, onError);
    }
    

    /// <summary>
    /// Wraps each player in a new unranked entry, counts the ranked players, and picks the entry
    /// whose name matches the active player.
    /// </summary>
    private InternalLeaderboardResults CreateResults(IEnumerable<TPlayer> players, LeaderboardDateTargets dateTargets)
    {
        InternalLeaderboardResults results = new InternalLeaderboardResults();
        List<LeaderboardEntry> resultsList = new List<LeaderboardEntry>();

        LeaderboardEntry activeEntry = null;

        int numberOfRankedPlayers = 0;

        foreach (TPlayer player in players)
        {
            LeaderboardEntry entry = new LeaderboardEntry(player);

            resultsList.Add(entry);

            if (IsPlayerRanked(entry.player as TPlayer)) numberOfRankedPlayers++;

            if (player.name == activePlayer.name) activeEntry = entry;
        }

        results = new InternalLeaderboardResults(resultsList, numberOfRankedPlayers, activeEntry);
        return results;
    }

    /// <summary>
    /// Ranks are consecutive among ranked entries only. After sorting to [A, B, C] with B unranked,
    /// A gets 1, C gets 2, and B keeps its earlier rank.
    /// </summary>
    private void RankLeaderboardResults(InternalLeaderboardResults results)
    {
        results.entries.Sort(_sortComparer);

        int rank = 1;
        for (int i = 0; i < results.entries.Count; i++)
        {
            if (IsPlayerRanked(results.entries[i].player as TPlayer)) results.entries[i].rank = rank++;
        }
    }

    /// <summary>
    /// Without fetched players nothing is computed, and the default publicResults, with null
    /// entries, is returned.
    /// </summary>
    public LeaderboardResults RecalculateCachedProgress(LeaderboardDateTargets dateTargets)
    {
        InternalLeaderboardResults results = default(InternalLeaderboardResults);
        _leaderboardResults.TryGetValue(dateTargets, out results);

        if (_players != null)
        {
            if (!results.HasResults())
            {
                results = CreateResults(_players, dateTargets);
                // Stores a newly built set only when the target has no set yet; an existing set
                // that lacks results is left in the dictionary.
                if(!_leaderboardResults.ContainsKey(dateTargets)) _leaderboardResults.Add(dateTargets, results);
            }

            // The EventEndTime target measures progress at the active player's event end date; any
            // other target uses the timer service's current UTC time.
            DateTime calculationDate = dateTargets == LeaderboardDateTargets.EventEndTime ? _activePlayer.eventEndDate : TimerService.instance.utcNow;

            results.entries.ForEach(
                (entry) =>
                {
                    entry.RecalculateEventProgress(calculationDate);
                });

            RankLeaderboardResults(results);
        }

        return results.publicResults;
    }

    /// <summary>
    /// Subclass filter applied while fetching; rejected players never enter the list.
    /// </summary>
    protected virtual bool IsPlayerValid(TPlayer player)
    {
        return true;
    }

    /// <summary>
    /// Subclass filter for ranking; unranked players still appear in the results but take no rank
    /// number.
    /// </summary>
    protected virtual bool IsPlayerRanked(TPlayer player)
    {
        return true;
    }
    
    /// <summary>
    /// Clears every target's results and the player list, so the next requests fetch again.
    /// </summary>
    public virtual void ClearCachedData()
    {
        _leaderboardResults.Clear();

        if (_players != null)
        {
            _players = null;
        }
    }
}
