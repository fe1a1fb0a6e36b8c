/*
 * Singleton service that builds the Facebook results provider in two steps. It first gets the
 * latest global provider from GlobalResultsLeaderboardService, then gets the Facebook provider
 * from FacebookLeaderboardService, and combines the two. Both of those services' instances must
 * already be set when the coroutine runs.
 */
using System.Collections;

public class FacebookResultsLeaderboardService : AbstractLeaderboardService<FacebookResultsLeaderboardPlayerProvider, AbstractFacebookPlayer, FacebookLeaderboardServiceError>
{
    private static FacebookResultsLeaderboardService _instance;

    public static FacebookResultsLeaderboardService instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    protected override IEnumerator RequestProviderCoroutine(System.Action<FacebookResultsLeaderboardPlayerProvider> onComplete, System.Action<FacebookLeaderboardServiceError> onError)
    {
        LeaderboardServiceError serviceError = null;
        LatestGlobalLeaderboardPlayerProvider globalPlayerProvider = null;

        GlobalResultsLeaderboardService.instance.RequestPlayerProvider((LatestGlobalLeaderboardPlayerProvider provider) =>
        {
            globalPlayerProvider = provider;
        }, (LeaderboardServiceError error) =>
        {
            serviceError = error;
        });

        // Waits frame by frame for either the global provider or its error.
        while (serviceError == null && globalPlayerProvider == null)
        {
            yield return 0;
        }

        if (serviceError == null)
        {
            // A Facebook error passes straight to onError unchanged, while a global error in the
            // branch below is rewrapped as a Service error that carries only its message.
            FacebookLeaderboardService.instance.RequestPlayerProvider((FacebookLeaderboardPlayerProvider provider) =>
            {
                FacebookResultsLeaderboardPlayerProvider playerProvider = new FacebookResultsLeaderboardPlayerProvider(provider, globalPlayerProvider);
                onComplete(playerProvider);
            }, onError);
        }
        else
        {
            FacebookLeaderboardServiceError error = new FacebookLeaderboardServiceError(LeaderboardServiceError.LeaderboardError.Service, serviceError.message);
            onError(error);
        }
    }
}
