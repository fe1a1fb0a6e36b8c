/*
 * Supplies the final leaderboard for the event recorded in the event summary. It uses
 * LeaderboardCacheRegistry, keyed by event id and store uid, and on a miss it calls
 * GetEndOfEventLeaderboard. The backend result is cached only when its event id matches the
 * current event. The result list holds a GlobalPlayer for each other entry, followed by the local
 * GlobalResultPlayer with its own entry attached. Feature-kill and dry-run errors switch off
 * features as in the live provider, but no request is retried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

public class LatestGlobalLeaderboardPlayerProvider : AbstractLeaderboardPlayerProvider<AbstractPlayer, LeaderboardServiceError>
{
    /// <summary>
    /// Wrapping the player in a GlobalResultPlayer makes the base provider's active player the
    /// results row.
    /// </summary>
    public LatestGlobalLeaderboardPlayerProvider(ActiveGlobalPlayer activeGlobalPlayer) : base(new GlobalResultPlayer(activeGlobalPlayer))
    {
        
    }
    
    public GlobalResultPlayer activeGlobalPlayer // current
    {
        get
        {
            return _activePlayer as GlobalResultPlayer;
        }
    }

    protected override IEnumerator RequestPlayersCoroutine(Action<List<AbstractPlayer>> onComplete, Action<LeaderboardServiceError> onError)
    {
        bool hasError = false;
        bool hasResponse = false;
        LeaderboardServiceError serviceError = null;
        List<FacebookProfileData> profileDataList = null;
        var bucketData = new BucketData();

        // TryGetCache always assigns the out value and gives an empty BucketData on a miss.
        LeaderboardCacheRegistry.instance.TryGetCache(UserData.current.eventSummaryState.eventID, SoltaVex.GenericStore.GenericStore.instance.uid, out bucketData);
        // A null or empty event id marks a cache miss.
        bool isCacheInvalid = string.IsNullOrEmpty(bucketData.eventId);

        if (isCacheInvalid)
        {
            BackendServiceCallManager.instance.GetEndOfEventLeaderboard(
                (data) =>
                {
                    bucketData = GlobalLeaderboardServiceUtils.GetBucketData(data);
                    // Results for a different event are reported as an error and not cached, so
                    // the next request asks the backend again.
                    if(bucketData.eventId.Equals(UserData.current.eventSummaryState.eventID))
                    {
                        LeaderboardCacheRegistry.instance.SetCache(UserData.current.eventSummaryState.eventID, SoltaVex.GenericStore.GenericStore.instance.uid, bucketData);
                        hasResponse = true;
                    }
                    else
                    {
                        serviceError = new LeaderboardServiceError(LeaderboardServiceError.LeaderboardError.Service, "Results do not match users current event.");
                        hasError = true;
                    }
                },
                (error) =>
                {
                    // The switch only adds side effects; every error is reported through onError.
                    switch (error.type)
                    {
                        // we're explicitly saying GlobalLb off & dry run off
                        case BackendError.BackendErrorTypeKey.FEATURE_KILLED:
                            FeatureSettings.instance.SetFeature(FeatureSettings.Feature.NonFriendLeaderboardEnabled, false);
                            break;
                        case BackendError.BackendErrorTypeKey.FEATURE_DRYRUN:
                            FeatureSettings.instance.SetFeature(FeatureSettings.Feature.NonFriendLeaderboardShow, false);
                            break;
                    }
                    serviceError = new LeaderboardServiceError(error, "Error when getting leaderboardResults data from backend.");
                    hasError = true;
                }
            );
        }
        else
        {
            // On a cache hit the result is ready without any backend call.
            hasResponse = true;
        }

        yield return new WaitUntil(() => hasResponse || hasError);

        if(hasError)
        {
            if(onError != null)
            {
                try
                {
                    onError(serviceError);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Error when requesting players. \n{0}", e);
                }
            }
        }
        else
        {
            List<AbstractPlayer> players = new List<AbstractPlayer>();

            bucketData.playerData.ForEach((playerData) =>
            {
                // Matching by name identifies the local player. Its entry becomes the results of
                // the GlobalResultPlayer instead of a separate GlobalPlayer.
                if (!activeGlobalPlayer.name.Equals(playerData.name))
                {
                    GlobalPlayer p = new GlobalPlayer(playerData, bucketData);
                    players.Add(p);
                }
                else
                {
                    activeGlobalPlayer.SetResults(playerData, bucketData);
                }
            });
            
            // Appended last even if no entry matched, in which case SetResults was never called
            // for it.
            players.Add(activeGlobalPlayer);
            
            if (onComplete != null)
            {
                try
                {
                    onComplete(players);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Error when completing players request. \n{0}", e);
                }
            }
        }

    }
}
