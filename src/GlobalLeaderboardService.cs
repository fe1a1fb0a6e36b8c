/*
 * Singleton service that builds GlobalLeaderboardPlayerProvider instances and also requests
 * leaderboard bucketing after remote saves. On start it waits for UserData.current to exist before
 * subscribing to User.OnSaveDataComplete, and OnDestroy removes that subscription. To build a
 * provider, it first resolves the active player, either by reusing the one from the inherited
 * playerProvider or by asking the backend for the username, and then wraps that player in a new
 * provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.GenericStore;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

public class GlobalLeaderboardService : AbstractLeaderboardService<GlobalLeaderboardPlayerProvider, AbstractPlayer, LeaderboardServiceError>
{
    private static GlobalLeaderboardService _instance;
    private Coroutine _requestLatestLeaderboardProviderCoroutine;
    private bool _hasAttemptedForcedBucketing = false;

    public static GlobalLeaderboardService instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        // The most recent Awake replaces the static instance.
        _instance = this;
    }

    public void Start()
    {
        StartCoroutine(StartService());
    }

    private void OnDestroy()
    {
        User.OnSaveDataComplete -= OnSaveDataComplete;
    }

    private IEnumerator StartService()
    {
        yield return new WaitUntil(() =>
            {
                return UserData.current != null;
            });
        // The subscription waits for user data because OnSaveDataComplete reads UserData.current.
        User.OnSaveDataComplete += OnSaveDataComplete;
    }

    private void OnSaveDataComplete(GSError storeError, StoreServiceType serviceType)
    {
        // Bucketing is attempted only when every condition holds: a Remote or Both save, the
        // feature enabled, not yet bucketed, time-limited event content, the local flag unset, and
        // no store error.
        bool shouldAttemptForcedBucketing = serviceType == StoreServiceType.Both || serviceType == StoreServiceType.Remote;
        shouldAttemptForcedBucketing &= FeatureSettings.instance.GetFeature(FeatureSettings.Feature.NonFriendLeaderboardEnabled);
        shouldAttemptForcedBucketing &= !UserData.current.eventSummaryState.hasBeenBucketed;
        shouldAttemptForcedBucketing &= (UserData.current.contentMode == UserData.Content.TimeLimitedEvent);
        shouldAttemptForcedBucketing &= !_hasAttemptedForcedBucketing;
        shouldAttemptForcedBucketing &= storeError == null;

        if (shouldAttemptForcedBucketing)
        {
            _hasAttemptedForcedBucketing = false;

            Debug.Log("[GlobalLeaderboardService] Player has not been bucketed and just made a Remote save. Request bucket data. ");
            // Only the success callback changes state. The empty error callback leaves
            // hasBeenBucketed false, so a failed request does not mark the player as bucketed.
            BackendServiceCallManager.instance.GetGlobalLeaderboard(delegate (JsonData data)
            {
                UserData.current.eventSummaryState.hasBeenBucketed = true;
            },
            delegate (BackendError error)
            {
            });
        }
    }

    protected override IEnumerator RequestProviderCoroutine(Action<GlobalLeaderboardPlayerProvider> onComplete, Action<LeaderboardServiceError> onError)
    {
        LeaderboardServiceError serviceError = null;
        bool hasResponse = false;

        ActiveGlobalPlayer activePlayer = null;
        GlobalUserData globalUserData = new GlobalUserData();

        // GetPlayer runs as a nested coroutine, but on the backend path it finishes before the
        // callbacks fire, so the WaitUntil below is what waits for the answer.
        yield return GetPlayer((player) =>
        {
            hasResponse = true;
            activePlayer = player;
        },
        (error) =>
        {
            serviceError = error;
        });

        // The wait ends on either a player or an error; the error is checked first below.
        yield return new WaitUntil(() => hasResponse || serviceError != null);

        if (serviceError != null)
        {
            onError(serviceError);
        }
        else
        {
            GlobalLeaderboardPlayerProvider playerProvider = new GlobalLeaderboardPlayerProvider(activePlayer);
            onComplete(playerProvider);
        }
    }

    private IEnumerator GetPlayer(Action<ActiveGlobalPlayer> onComplete, Action<LeaderboardServiceError> onError)
    {
        ActiveGlobalPlayer player = null;
        if (playerProvider != null)
        {
            // Reuses the player held by the inherited current provider, which avoids another
            // backend username request.
            player = playerProvider.activeGlobalPlayer;
            // Delays the callback by one frame so both paths report asynchronously.
            yield return null;
            onComplete(player);
        }
        else
        {
            BackendServiceCallManager.instance.GetUsername(delegate (JsonData data)
            {
                GlobalUserData userData = GlobalLeaderboardServiceUtils.GetGlobalUser(data);
                // Combines the backend username with the local user data to form the active
                // player.
                player = new ActiveGlobalPlayer(userData, UserData.current);
                onComplete(player);
            }, delegate (BackendError error)
            {
                onError(new LeaderboardServiceError(error, "Error retrieving username from backend."));
            });
        }
    }
}
