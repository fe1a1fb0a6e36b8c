/*
 * Scene service for the event leaderboard, exposed through a static instance set in Awake; it
 * obtains a provider from FacebookLeaderboardService.instance and wraps it in a
 * FacebookEventLeaderboardPlayerProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookEventLeaderboardService : AbstractLeaderboardService<FacebookEventLeaderboardPlayerProvider, AbstractFacebookPlayer, FacebookLeaderboardServiceError> {

    private static FacebookEventLeaderboardService _instance;

    public static FacebookEventLeaderboardService instance { get {return _instance; } }

    private void Awake() {
        _instance = this;
    }



    /// <summary>
    /// The coroutine yields one frame without waiting for the wrapped request; the callbacks arrive
    /// whenever FacebookLeaderboardService answers.
    /// </summary>
    protected override IEnumerator RequestProviderCoroutine(Action<FacebookEventLeaderboardPlayerProvider> onComplete, Action<FacebookLeaderboardServiceError> onError) {
        FacebookLeaderboardService.instance.RequestPlayerProvider((FacebookLeaderboardPlayerProvider provider)=> {
            onComplete(new FacebookEventLeaderboardPlayerProvider(provider));
        }, onError);

        yield return 0;
    }
}
