/*
 * Builds the global leaderboard's player provider for the current user. RequestProviderCoroutine
 * first looks in a cache keyed by event ID and store uid. On a hit it builds the player from the
 * cached data. On a miss, GetPlayer asks the backend for the username, caches the result and
 * reports back through callbacks. The coroutine then waits on two flags set by those callbacks and
 * calls either onError or onComplete. The static instance is only assigned in Awake.
 */
using System;
using System.Collections;
using SoltaVex.GenericStore;
using UnityEngine;

public class GlobalResultsLeaderboardService : AbstractLeaderboardService<LatestGlobalLeaderboardPlayerProvider, AbstractPlayer, LeaderboardServiceError> {
    private static GlobalResultsLeaderboardService _instance;
    private Coroutine _requestLatestLeaderboardProviderCoroutine;

    public static GlobalResultsLeaderboardService instance {
        get { return _instance; }
    }

    private void Awake() {
        _instance = this;
    }

    protected override IEnumerator RequestProviderCoroutine(Action<LatestGlobalLeaderboardPlayerProvider> onComplete, Action<LeaderboardServiceError> onError) {
        LeaderboardServiceError serviceError = null;

        bool hasResponse = false;
        bool hasError = false;
        ActiveGlobalPlayer activePlayer = null;
        GlobalUserData cachedGlobalUserData = default(GlobalUserData);

        LeaderboardCacheRegistry.instance.TryGetCache(UserData.current.eventSummaryState.eventID,
                                      GenericStore.instance.uid,
                                      out cachedGlobalUserData);

        // A null or empty username counts as a cache miss, so a cached entry without a username is
        // treated like no entry at all.
        var isCacheInvalid = string.IsNullOrEmpty(cachedGlobalUserData.username);

        if (isCacheInvalid) {
            GetPlayer(player => {
                              hasResponse = true;
                              activePlayer = player;
                          },
                error => {
                    serviceError = error;
                    hasError = true;
                });
        }
        else {
            activePlayer = new ActiveGlobalPlayer(cachedGlobalUserData, UserData.current);
            hasResponse = true;
        }

        // On a cache hit, hasResponse is already true. On the backend path, this waits until one
        // of GetPlayer's callbacks flips a flag.
        yield return new WaitUntil(() => hasResponse || hasError);

        if (hasError) {
            onError(serviceError);
        }
        else {
            var provider = new LatestGlobalLeaderboardPlayerProvider(activePlayer);

            onComplete(provider);
        }
    }

    private void GetPlayer(Action<ActiveGlobalPlayer> onComplete, Action<LeaderboardServiceError> onError) {
        BackendServiceCallManager
            .instance
            .GetUsername(data => {
                                     var globalUser = GlobalLeaderboardServiceUtils.GetGlobalUser(data);
                                     var activePlayer = new ActiveGlobalPlayer(globalUser, UserData.current);

                                     // Writes under the same event ID and uid keys the coroutine
                                     // reads, so later requests for this event take the cached
                                     // path.
                                     LeaderboardCacheRegistry.instance.SetCache(UserData.current.eventSummaryState.eventID,
                                         GenericStore.instance.uid,
                                         globalUser);

                                     onComplete(activePlayer);
                                 },
                error => {
                    // Wraps the backend error with a fixed message before handing it on.
                    onError(new LeaderboardServiceError(error, "Error retrieving username from backend."));
                });
    }
}
