/*
 * Supplies event-leaderboard players by delegating to a FacebookLeaderboardPlayerProvider and
 * copying its player sequence into a list, taking the active player from that provider at
 * construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class FacebookEventLeaderboardPlayerProvider : AbtractFacebookEventLeaderboardPlayerProvider
{
    protected FacebookLeaderboardPlayerProvider _facebookPlayerProvider;

    public FacebookEventLeaderboardPlayerProvider(FacebookLeaderboardPlayerProvider facebookPlayerProvider) : base(facebookPlayerProvider.activeFacebookPlayer)
    {
        _facebookPlayerProvider = facebookPlayerProvider;
    }

    protected override IEnumerator RequestPlayersCoroutine(Action<List<AbstractFacebookPlayer>> onComplete, Action<FacebookLeaderboardServiceError> onError)
    {
        _facebookPlayerProvider.RequestPlayers((IEnumerable<AbstractFacebookPlayer> players)=> {
            List<AbstractFacebookPlayer> newPlayers = new List<AbstractFacebookPlayer>(players);
            onComplete(newPlayers);
        }, onError);

        // The coroutine ends a frame after starting the request without waiting for it; onComplete
        // or onError fire whenever the delegated request finishes.
        yield return 0;
    }
}
