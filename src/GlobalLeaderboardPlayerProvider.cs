/*
 * Fetches the player's current global leaderboard bucket from the backend and turns each entry
 * into a GlobalPlayer for the caller. If the event summary says the player has not been bucketed
 * yet, and only on the first attempt, a remote save is forced and awaited before the leaderboard
 * request. Backend error types can switch leaderboard features off in FeatureSettings. A
 * BUCKET_FULL error makes the same coroutine run again after a pause with a higher retry count.
 * Exceptions thrown by the caller's callbacks are caught and logged so they stay inside the
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

public class GlobalLeaderboardPlayerProvider : AbstractLeaderboardPlayerProvider<AbstractPlayer, LeaderboardServiceError>
{
    public GlobalLeaderboardPlayerProvider(ActiveGlobalPlayer activeGlobalPlayer) : base(activeGlobalPlayer)
    {
        // Stored in the inherited _activePlayer field; the activeGlobalPlayer property casts it
        // back to the concrete type.
        _activePlayer = (ActiveGlobalPlayer)activeGlobalPlayer;
    }

    public ActiveGlobalPlayer activeGlobalPlayer // current
    {
        get
        {
            return _activePlayer as ActiveGlobalPlayer;
        }
    }

    protected override IEnumerator RequestPlayersCoroutine(Action<List<AbstractPlayer>> onComplete, Action<LeaderboardServiceError> onError)
    {
        // The public entry point always starts at retry count 0, so only this outermost call can
        // force a remote save.
        yield return RequestPlayersCoroutine(onComplete, onError, 0);
    }

    private IEnumerator RequestPlayersCoroutine(Action<List<AbstractPlayer>> onComplete, Action<LeaderboardServiceError> onError, int retryCount)
    {
        bool hasError = false;
        bool shouldRetry = false;
        bool hasResponse = false;
        bool remoteSaveFulfilled = false;
        // Retries after BUCKET_FULL pass a retry count above zero, so they never force another
        // save even if the flag is still false.
        bool shouldRemoteSave = !UserData.current.eventSummaryState.hasBeenBucketed && retryCount == 0;
        LeaderboardServiceError serviceError = null;
        List<FacebookProfileData> profileDataList = null;
        BucketData bucketData = new BucketData();

        if (shouldRemoteSave)
        {
            Debug.Log("[GlobalLeaderboardPlayerProvider] Player has not been bucketed. Forcing remote save before request. ");
            // The callback sets remoteSaveFulfilled whether or not the save failed; a save error
            // also sets hasError, which skips the leaderboard request below.
            SoltaVex.GenericStore.GenericStore.instance.SaveAsync((error) =>
            {
                Debug.LogFormat("[GlobalLeaderboardPlayerProvider] Remote save request has completed.  \n {0}", error);
                remoteSaveFulfilled = true;
                if (error != null)
                {
                    hasError = true;
                    serviceError = new LeaderboardServiceError(error.message);
                }
            }, SoltaVex.GenericStore.StoreServiceType.Remote);
        }
        else
        {
            // Set here so the WaitUntil below passes at once when no save is needed.
            remoteSaveFulfilled = true;
        }

        // Holds the coroutine until the save callback has run, so the leaderboard request sees the
        // saved data.
        yield return new WaitUntil(() => remoteSaveFulfilled);

        if (!hasError)
        {
            BackendServiceCallManager.instance.GetGlobalLeaderboard(
                (data) =>
                {
                    bucketData = GlobalLeaderboardServiceUtils.GetBucketData(data);
                    hasResponse = true;
                    // Marking the player as bucketed stops later calls from forcing another remote
                    // save.
                    UserData.current.eventSummaryState.hasBeenBucketed = true;
                },
                (error) =>
                {
                    // The switch only adds side effects; every error still ends with serviceError
                    // and hasError being set below.
                    switch (error.type)
                    {
                        // we're explicitly saying GlobalLb off & dry run off
                        case BackendError.BackendErrorTypeKey.FEATURE_KILLED:
                            FeatureSettings.instance.SetFeature(FeatureSettings.Feature.NonFriendLeaderboardEnabled, false);
                            break;
                        case BackendError.BackendErrorTypeKey.FEATURE_DRYRUN:
                            FeatureSettings.instance.SetFeature(FeatureSettings.Feature.NonFriendLeaderboardShow, false);
                            break;
                        case BackendError.BackendErrorTypeKey.BUCKET_FULL:
                            // Allows three retries: counts 0, 1 and 2 retry, and at count 3 the
                            // check 3 < 3 fails, so the error is reported after four requests in
                            // total.
                            shouldRetry = retryCount < 3;
                            break;
                    }
                    serviceError = new LeaderboardServiceError(error, "Error fetching global leaderboards.");
                    hasError = true;
                }
            );
        }

        // If the forced save failed, hasError is already true and this wait ends at once.
        yield return new WaitUntil(() => hasResponse || hasError);

        if (hasError)
        {
            if (!shouldRetry)
            {
                if (onError != null)
                {
                    try
                    {
                        onError(serviceError);
                    }
                    catch (Exception e)
                    {
                        Debug.LogErrorFormat("Error completing player provider request. \n{0}", e);
                    }
                }
            }
            else
            {
                // Waits one second before retrying so the backend is not asked again immediately.
                yield return new WaitForSeconds(1f);
                // The pre-increment passes the new count. The nested coroutine runs to completion
                // inside this one, so the innermost attempt invokes onComplete or onError.
                yield return RequestPlayersCoroutine(onComplete, onError, ++retryCount);
            }
        }
        else
        {
            List<AbstractPlayer> players = new List<AbstractPlayer>();

            // Players keep the order of the bucket's player data, and each one also gets the
            // shared bucket data for event details.
            bucketData.playerData.ForEach((playerData) =>
            {
                GlobalPlayer p = new GlobalPlayer(playerData, bucketData);
                players.Add(p);
            });

            if (onComplete != null)
            {
                try
                {
                    onComplete(players);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Error completing player provider request. \n{0}", e);
                }
            }
        }
    }
}
