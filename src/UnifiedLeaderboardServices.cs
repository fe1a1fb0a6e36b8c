/*
 * Merges leaderboard players and provides a scene-wide service that builds the combined provider.
 * UnifyPlayerLists puts Facebook players first, dropping any whose name matches the Facebook
 * provider's active player, then appends all global players. UnifiedLeaderboardService requests a
 * global provider and, when Facebook is logged in, a Facebook event provider. It waits for both to
 * answer and wraps them in a UnifiedLeaderboardPlayerProvider, and it clears its cached data on
 * login and logout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnifiedLeaderboardServiceUtils : object
{
	public static List<AbstractPlayer> UnifyPlayerLists(IEnumerable<AbstractPlayer> globalPlayers, IEnumerable<AbstractFacebookPlayer> facebookPlayers, FacebookEventLeaderboardPlayerProvider facebookPlayerProvider = null)
	{
		List<AbstractPlayer> playersToReturn = new List<AbstractPlayer>();

		if (facebookPlayers != null)
		{
			foreach(AbstractFacebookPlayer facebookPlayer in facebookPlayers)
			{
				// Without a provider every Facebook player is kept; with one, an entry whose name
				// equals the provider's active player name is skipped.
				bool shouldAddFacebookPlayer = facebookPlayerProvider == null ? true : facebookPlayer.name != facebookPlayerProvider.activePlayer.name;

				if(shouldAddFacebookPlayer)
				{
					playersToReturn.Add(facebookPlayer);
				}
			}
		}

		// globalPlayers is enumerated without a null check, so callers must pass a sequence.
		foreach(AbstractPlayer globalPlayer in globalPlayers)
		{
			playersToReturn.Add(globalPlayer);
		}

		return playersToReturn;
	}
}

public class UnifiedLeaderboardService : AbstractLeaderboardService<UnifiedLeaderboardPlayerProvider, AbstractPlayer, LeaderboardServiceError>
{
    /// <summary>
    /// Set in Awake and null before it; the last instance to run Awake is the one returned.
    /// </summary>
    private static UnifiedLeaderboardService _instance;
    private Coroutine _requestLatestLeaderboardProviderCoroutine = null;

    public static UnifiedLeaderboardService instance
    {
        get { return _instance; }
    }


    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // clear the data to re-register events
        FacebookConnectService.instance.onLoggedIn += HandleFacebookLogin;
        FacebookConnectService.instance.onLoggedOut += HandleFacebookLogout;
    }

    private void HandleFacebookLogout()
    {
        ClearCachedData();
    }

    private void HandleFacebookLogin()
    {
        ClearCachedData();
    }

    protected override IEnumerator RequestProviderCoroutine(System.Action<UnifiedLeaderboardPlayerProvider> onComplete, System.Action<LeaderboardServiceError> onError)
    {
        LeaderboardServiceError globalServiceError = null;
        LeaderboardServiceError facebookServiceError = null;

        GlobalLeaderboardPlayerProvider globalLeaderboardPlayerProvider = null;
        FacebookEventLeaderboardPlayerProvider facebookLeaderboardPlayerProvider = null;

        GlobalLeaderboardService.instance.RequestPlayerProvider(
            (GlobalLeaderboardPlayerProvider provider) => globalLeaderboardPlayerProvider = provider,
            (LeaderboardServiceError error) => globalServiceError = error);

        // The login state is read once here, so the Facebook request is made only if logged in at
        // this moment.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            FacebookEventLeaderboardService.instance.RequestPlayerProvider(
                (FacebookEventLeaderboardPlayerProvider provider) => facebookLeaderboardPlayerProvider = provider,
                (FacebookLeaderboardServiceError error) => facebookServiceError = error);
        }

        // The Facebook half of the condition rereads the login state each frame, so logging out
        // while waiting also ends the wait.
        yield return new WaitUntil(() => 
        {
            bool waitForCondition = true;

            waitForCondition &= globalServiceError != null || globalLeaderboardPlayerProvider != null;
            waitForCondition &= facebookServiceError != null || facebookLeaderboardPlayerProvider != null || !Facebook.Unity.FB.IsLoggedIn;

            return waitForCondition;
        });

        // Only a global error fails the request; after a Facebook error the Facebook provider
        // stays null and the combined provider uses global players only.
        if(globalServiceError == null)
        {
            UnifiedLeaderboardPlayerProvider unifiedLeaderboardProvider = new UnifiedLeaderboardPlayerProvider(globalLeaderboardPlayerProvider, facebookLeaderboardPlayerProvider);
            onComplete(unifiedLeaderboardProvider);
        }
        else
        {
            onError(globalServiceError);
        }
    }

    /// <summary>
    /// Clears the global and Facebook service caches before this service's own cache.
    /// </summary>
    public override void ClearCachedData()
    {
        GlobalLeaderboardService.instance.ClearCachedData();
        FacebookLeaderboardService.instance.ClearCachedData();

        base.ClearCachedData();
    }
}
