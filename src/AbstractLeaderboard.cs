/*
 * Loads one leaderboard view. Load asks the service supplied by the subclass for a player
 * provider, then asks that provider for entries for the current date targets. The results become
 * render data that is handed to the scroller. Outcomes reach subscribers through the
 * onLoadComplete and onError delegates. The latest render data is kept so HighlightPlayer can
 * scroll to the active player later. RefreshEventProgress takes a shorter path and asks the
 * service for entries directly, passing its own enabled flag; Load always passes true.
 */
using System;
using UnityEngine;


/// <summary>
/// The constraints tie the types together: the service T hands out provider K, and K yields players
/// J and errors I.
/// </summary>
public abstract class AbstractLeaderboard<T, K, J, I> : MonoBehaviour, ILeaderboardView where T : AbstractLeaderboardService<K, J, I> where K : AbstractLeaderboardPlayerProvider<J, I>
                                                                                 where J : AbstractPlayer where I : LeaderboardServiceError
{
    #region Inspector
    [SerializeField] protected LeaderboardScroller _leaderboardScroller;

    #endregion

    #region Private Members

    [NonSerialized] protected LeaderboardEntryRenderData _activePlayerEntryRenderData;
    [NonSerialized] protected System.Collections.Generic.List<LeaderboardEntryRenderData> _leaderboardRenderData;
    [NonSerialized] protected bool _isLoaded;

    protected Action onLoadComplete;
    protected Action<LeaderboardServiceError> onError;

    #endregion

    public bool isLoaded
    {
        get
        {
            return _isLoaded;
        }
    }

    #region Abstract Methods

    protected abstract T GetLeaderboardService();
    protected abstract bool CanSetupLeaderboardScroller();

    protected abstract LeaderboardScroller.LocalizationParameters GetLocalizationParameters();

    protected abstract LeaderboardType GetLeaderboardType();

    protected abstract UserData.Content GetContentMode();

    #endregion

    public void AddLoadCompleteListener(Action onLoadComplete)
    {
        this.onLoadComplete += onLoadComplete;
    }

    public void RemoveLoadCompleteListener(Action onLoadComplete)
    {
        this.onLoadComplete -= onLoadComplete;
    }

    public void AddErrorListener(Action<LeaderboardServiceError> onError)
    {
        this.onError += onError;
    }

    public void RemoveErrorListener(Action<LeaderboardServiceError> onError)
    {
        this.onError -= onError;
    }


    /// <summary>
    /// Defaults to the current UTC time; a new value applies only to requests made after it is set.
    /// </summary>
    private LeaderboardDateTargets _dateTargets = LeaderboardDateTargets.UtcNow;
    public LeaderboardDateTargets dateTargets
    {
        set 
        {
            _dateTargets = value;
        }
    }

    #region Public Methods

    public void Load()
    {
        // Control continues in HandleRequestPlayerProviderComplete, which requests entries for
        // _dateTargets. Errors at either step go to onError.
        GetLeaderboardService().RequestPlayerProvider(HandleRequestPlayerProviderComplete, HandleRequestPlayerProviderError);
    }

    protected void HandleRequestPlayerProviderComplete(K playerProvider)
    {
        RequestLeaderboardPlayers(playerProvider);
    }

    protected void HandleRequestPlayerProviderError( LeaderboardServiceError leaderboardServiceError)
    {
        if(onError != null)
        {
            onError(leaderboardServiceError);
        }
    }

    private void RequestLeaderboardPlayers(K playerProvider)
    {
        playerProvider.RequestLeaderboardEntries(HandleLeaderboardPlayersLoaded, HandleRequestLeaderboardPlayersError, _dateTargets);
    }

    private void HandleLeaderboardPlayersLoaded(LeaderboardResults results)
    {
        HandleLeaderboardPlayersLoaded(results, true);
    }

    /// <summary>
    /// The enabled flag is passed through to the scroller's Render call unchanged.
    /// </summary>
    private void HandleLeaderboardPlayersLoaded(LeaderboardResults results, bool enabled)
    {
        // When the subclass refuses scroller setup, nothing is rendered, but the view is still
        // marked loaded and onLoadComplete still fires.
        if (CanSetupLeaderboardScroller())
        {
            DisplayEntries(results, enabled);
        }
        _isLoaded = true;

        if(onLoadComplete != null)
        {
            onLoadComplete();
        }

        
    }

    private void HandleRequestLeaderboardPlayersError(LeaderboardServiceError leaderboardServiceError)
    {
        if (onError != null)
        {
            onError(leaderboardServiceError);
        }
    }
    public void ClearLeaderboardCaches()
    {
        GetLeaderboardService().ClearCachedData();
    }

    public void Blur()
    {
        _leaderboardScroller.Clear();
    }

    /// <summary>
    /// Clearing _isLoaded means isLoaded reads false until the next successful load finishes.
    /// </summary>
    public void Reset()
    {
        if (_leaderboardScroller != null)
        {
            _leaderboardScroller.Clear();
        }
        _isLoaded = false;
    }


    #endregion

    /// <summary>
    /// Builds render data for every entry, using the event's milestone reward tiers. It stores both
    /// the full list and the active player's entry, because HighlightPlayer needs them later.
    /// </summary>
    private void DisplayEntries(LeaderboardResults leaderboardResults, bool enabled)
    {
        LeaderboardType leaderboardType = GetLeaderboardType();
        UserData.Content contentMode = GetContentMode();
        // The active player comes from the results' activeEntry, and that player's name is how
        // LeaderboardUtils picks out the highlighted row.
        AbstractPlayer activePlayer = leaderboardResults.activeEntry.player;
        RewardsTiersData rewardsTierData = DataManager.instance.eventData.milestoneSettings.leaderboardRewards;
        LeaderboardUtils.LeaderboardRenderData leaderboardRenderData = LeaderboardUtils.GenerateLeaderboardEntriesData(activePlayer, leaderboardResults, leaderboardType, rewardsTierData, contentMode);
        _leaderboardRenderData = leaderboardRenderData.result;
        _activePlayerEntryRenderData = leaderboardRenderData.activeEntryRenderData;

        _leaderboardScroller.Render(_activePlayerEntryRenderData, _leaderboardRenderData, GetLocalizationParameters(), enabled);
    }

    public void RefreshEventProgress(bool enabled)
    {
        // The lambda drops the provider argument and reuses the shared result handler, so a
        // refresh updates the same fields and fires the same listeners as Load.
        GetLeaderboardService().RequestLeaderboardEntries(
            (K playerProvider, LeaderboardResults results) => { HandleLeaderboardPlayersLoaded(results, enabled); }, 
            HandleRequestLeaderboardPlayersError, _dateTargets);
    }

    public void HighlightPlayer()
    {
        // Scrolls using the render data from the most recent display.
        _leaderboardScroller.ScrollToPlayer(_activePlayerEntryRenderData, _leaderboardRenderData);
    }

}
