/*
 * Combines a global leaderboard provider with an optional Facebook event provider into one player
 * provider. RequestPlayersCoroutine asks the global provider first and waits for players or an
 * error. It then asks the Facebook provider, when present, and merges both lists through
 * UnifiedLeaderboardServiceUtils. An error from either provider skips the merge and goes to
 * onError. Only global and active global players count as ranked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnifiedLeaderboardPlayerProvider : AbstractLeaderboardPlayerProvider<AbstractPlayer, LeaderboardServiceError>
{
    private GlobalLeaderboardPlayerProvider _globalLeaderboardPlayerProvider;
    private FacebookEventLeaderboardPlayerProvider _facebookLeaderboardPlayerProvider;

    public UnifiedLeaderboardPlayerProvider(GlobalLeaderboardPlayerProvider globalLeaderboardPlayerProvider, FacebookEventLeaderboardPlayerProvider facebookLeaderboardPlayerProvider = null)
        : base(globalLeaderboardPlayerProvider.activePlayer)
    {
        _globalLeaderboardPlayerProvider = globalLeaderboardPlayerProvider;
        _facebookLeaderboardPlayerProvider = facebookLeaderboardPlayerProvider;

        _activePlayer = globalLeaderboardPlayerProvider.activePlayer;
    }

    protected override IEnumerator RequestPlayersCoroutine(System.Action<List<AbstractPlayer>> onComplete, System.Action<LeaderboardServiceError> onError)
    {
        LeaderboardServiceError serviceError = null;
        IEnumerable<AbstractPlayer> globalPlayers = null;
        IEnumerable<AbstractFacebookPlayer> facebookPlayers = null;

        _globalLeaderboardPlayerProvider.RequestPlayers(
            (IEnumerable<AbstractPlayer> players) => globalPlayers = players,
            (LeaderboardServiceError error) => serviceError = error);

        // Rechecks each frame until one of the global callbacks has fired.
        yield return new WaitUntil(() => serviceError != null || globalPlayers != null);

        if (serviceError == null)
        {
            if (_facebookLeaderboardPlayerProvider != null)
            {
                _facebookLeaderboardPlayerProvider.RequestPlayers(
                    (IEnumerable<AbstractFacebookPlayer> players) => facebookPlayers = players,
                    (FacebookLeaderboardServiceError error) => serviceError = error);
            }

            // With no Facebook provider the condition holds at once, so facebookPlayers stays null
            // and the merge uses only global players.
            yield return new WaitUntil(() => serviceError != null || facebookPlayers != null || _facebookLeaderboardPlayerProvider == null);

            if (serviceError == null)
            {
                // Passing the Facebook provider lets the merge drop that provider's active player
                // from the Facebook list.
                List<AbstractPlayer> unifiedPlayers = UnifiedLeaderboardServiceUtils.UnifyPlayerLists(globalPlayers, facebookPlayers, _facebookLeaderboardPlayerProvider);
                onComplete(unifiedPlayers);
            }
            else
            {
                onError(serviceError);
            }
        }
        else
        {
            onError(serviceError);
        }
    }

    /// <summary>
    /// Clears each sub-provider's cache, then the base cache.
    /// </summary>
    public override void ClearCachedData()
    {
        _globalLeaderboardPlayerProvider.ClearCachedData();

        if (_facebookLeaderboardPlayerProvider != null)
        {
            _facebookLeaderboardPlayerProvider.ClearCachedData();
        }

        base.ClearCachedData();
    }

    protected override bool IsPlayerRanked(AbstractPlayer player)
    {
        // Only Globals and ActivePlayers show up in leaderboards
        bool isAbstractGlobalPlayer = player is GlobalPlayer;
        bool isAbstractActivePlayer = player is ActiveGlobalPlayer;

        return isAbstractGlobalPlayer || isAbstractActivePlayer;
    }
}
