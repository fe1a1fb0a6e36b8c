/*
 * Singleton service that builds the Facebook leaderboard provider. It fetches the logged-in user's
 * Facebook profile, pairs it with UserData.current in an ActiveFacebookPlayer, and wraps that
 * player in a FacebookLeaderboardPlayerProvider. Cached data is cleared whenever
 * FacebookConnectService reports a logout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookLeaderboardService : AbstractLeaderboardService<FacebookLeaderboardPlayerProvider, AbstractFacebookPlayer, FacebookLeaderboardServiceError>
{
	private static FacebookLeaderboardService _instance;

	public static FacebookLeaderboardService instance
	{
		get	{ return _instance;	}
	}

	private void Awake()
	{
		_instance = this;
	}

	public override void Initialize()
	{
		base.Initialize();

		// FacebookConnectService.instance must already be set when Initialize runs, or this
		// subscription throws.
		FacebookConnectService.instance.onLoggedOut += OnFacebookLogout;
	}

	private void OnFacebookLogout()
	{
		ClearCachedData();		
	}

	protected override IEnumerator RequestProviderCoroutine(System.Action<FacebookLeaderboardPlayerProvider> onComplete, System.Action<FacebookLeaderboardServiceError> onError)
	{
		FacebookConnectServiceError connectError = null;
		bool hasError = false;
		FacebookProfileData profileData = null;
		// Get Logged in users Facebook data
		FacebookConnectService.instance.RequestUsersFacebookProfile(
			(FacebookProfileData profile) =>
			{
				profileData = profile;
			},
			(FacebookConnectServiceError error) =>
			{
				connectError = error;
				hasError = true;
			}
		);

		yield return new WaitUntil(() => profileData != null || hasError);

		if(hasError)
		{
			FacebookLeaderboardServiceError leaderboardServiceError = new FacebookLeaderboardServiceError(connectError, "[FacebookLeaderboardService] Error requesting facebook profile data.");
			// Both callbacks are invoked without a null check, so callers must pass non-null
			// delegates.
			onError(leaderboardServiceError);
		}
		else
		{
			ActiveFacebookPlayer activeTpbFbUser= new ActiveFacebookPlayer(UserData.current, profileData);
			FacebookLeaderboardPlayerProvider facebookPlayerProvider = new FacebookLeaderboardPlayerProvider(activeTpbFbUser);
			onComplete(facebookPlayerProvider);
		}
	}
}
