/*
 * Builds the friends list for event results by running the Facebook friends request and the latest
 * global leaderboard request side by side. Once both finish, it keeps friends with positive
 * lifetime earnings other than the active player. If either request fails, it reports a single
 * wrapped error instead. The active player is a FacebookResultPlayer built from the two providers'
 * active players.
 */
using System.Collections;
using System.Collections.Generic;

public class FacebookResultsLeaderboardPlayerProvider : AbtractFacebookEventLeaderboardPlayerProvider
{
    private FacebookLeaderboardPlayerProvider _facebookPlayerProvider;
    private LatestGlobalLeaderboardPlayerProvider _latestPlayerProvider;

    public FacebookResultsLeaderboardPlayerProvider(FacebookLeaderboardPlayerProvider facebookPlayerProvider, LatestGlobalLeaderboardPlayerProvider latestPlayerProvider) : base(new FacebookResultPlayer(latestPlayerProvider.activeGlobalPlayer, facebookPlayerProvider.activeFacebookPlayer))
    {
        _facebookPlayerProvider = facebookPlayerProvider;
        _latestPlayerProvider = latestPlayerProvider;
    }

    protected override IEnumerator RequestPlayersCoroutine(System.Action<List<AbstractFacebookPlayer>> onComplete, System.Action<FacebookLeaderboardServiceError> onError)
    {
        FacebookLeaderboardServiceError facebookServiceError = null;
        LeaderboardServiceError globalsServiceError = null;

        IEnumerable<AbstractFacebookPlayer> facebookPlayers = null;
        IEnumerable<AbstractPlayer> globalPlayers = null;
        
        _facebookPlayerProvider.RequestPlayers((IEnumerable<AbstractFacebookPlayer> players) =>
        {
            facebookPlayers = players;
        }, (FacebookLeaderboardServiceError error) =>
        {
            facebookServiceError = error;
        });

        _latestPlayerProvider.RequestPlayers((IEnumerable<AbstractPlayer> players) =>
        {
            globalPlayers = players;
        }, (LeaderboardServiceError error) =>
        {
            globalsServiceError = error;
        });

        // Polls once per frame and ends as soon as either request reports an error, even if the
        // other request is still running.
        while ((facebookPlayers == null || globalPlayers == null) && facebookServiceError == null && globalsServiceError == null)
        {
            yield return 0;
        }

        if (facebookServiceError == null && globalsServiceError == null)
        {
            List<AbstractFacebookPlayer> resultFacebookPlayers = new List<AbstractFacebookPlayer>();
            foreach (AbstractFacebookPlayer activeFacebookPlayer in facebookPlayers)
            {
                // A friend whose lifeTimeCashEarned is exactly 0 is skipped.
                bool containsPlayer = activeFacebookPlayer.lifeTimeCashEarned > 0;
                // The active player is excluded by comparing names, not by identity.
                containsPlayer &= activeFacebookPlayer.name != _facebookPlayerProvider.activePlayer.name;
                if (containsPlayer)
                {
                    resultFacebookPlayers.Add(activeFacebookPlayer);
                }
            }

            onComplete(resultFacebookPlayers);
        }
        else
        {
            // When both requests fail, the Facebook error's message is used. In every failure case
            // the result is wrapped as a Service error.
            string message = (facebookServiceError == null) ? globalsServiceError.message : facebookServiceError.message;
            FacebookLeaderboardServiceError error = new FacebookLeaderboardServiceError(LeaderboardServiceError.LeaderboardError.Service, message);
            onError(error);
        }

        yield return 0;
    }
}
