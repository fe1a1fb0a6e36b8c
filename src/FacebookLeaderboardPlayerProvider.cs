/*
 * Builds the list of Facebook friends who are also known to the game's backend. The coroutine
 * first asks FacebookConnectService for the friends, then collects each friend's appId and asks
 * the backend for those users' season and event data. It then merges both lists through
 * FacebookLeaderboardUtils.GenerateFacebookPlayers. Each stage waits on flags set by its
 * callbacks, and a failure at either stage goes to onError instead of onComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.ThirdParty.LitJson;

public class FacebookLeaderboardPlayerProvider : AbstractLeaderboardPlayerProvider<AbstractFacebookPlayer, FacebookLeaderboardServiceError>
{
	public FacebookLeaderboardPlayerProvider(ActiveFacebookPlayer activeFacebookPlayer) : base(activeFacebookPlayer)
	{
		_activePlayer = activeFacebookPlayer;
	}

	public ActiveFacebookPlayer activeFacebookPlayer
	{
		// The as cast yields null when the stored active player is not an ActiveFacebookPlayer.
		get { return _activePlayer as ActiveFacebookPlayer; }
	}

	protected override LeaderboardSortComparer BuildComparer()
	{
		return new FacebookLeaderboardSortComparer();
	}

	protected override IEnumerator RequestPlayersCoroutine(System.Action<List<AbstractFacebookPlayer>> onComplete, System.Action<FacebookLeaderboardServiceError> onError)
	{
		Debug.Log("[FacebookLeaderboardPlayerProvider] Request players.");

		bool hasError = false;
		FacebookConnectServiceError connectError = null;
		List<FacebookProfileData> profileDataList = null;

		// Get list of Facebook IDs of current player's friends that also Facebook logged in
		FacebookConnectService.instance.RequestFacebookFriends(
			(List<FacebookProfileData> result) =>
			{
				profileDataList = result;
			},
			(FacebookConnectServiceError error) =>
			{
				connectError = error;
				hasError = true;
			}
		);

		// Resumes only once the success callback has stored a list or the error callback has
		// raised hasError.
		yield return new WaitUntil(() => profileDataList != null || hasError);

		if(hasError)
		{
			if(onError != null)
			{
				try
				{
					FacebookLeaderboardServiceError leaderboardServiceError = new FacebookLeaderboardServiceError(connectError, "Error Requesting facebook friends.");
					onError(leaderboardServiceError);
				}
				catch(System.Exception onErrorException)
				{
					Debug.LogErrorFormat("There was an error requesting Facebook players. \n{0}", onErrorException);
				}
			}
		}
		else
		{
			Debug.LogFormat("[FacebookLeaderboardPlayerProvider] {0} Facebook friends retrieved.",profileDataList.Count);
			List<string> appIds = new List<string>();
			List<TPBFacebookLeadeboardUserData> tpbUsers = null;
			profileDataList.ForEach((FacebookProfileData profileData) =>
			{
				appIds.Add(profileData.appId);
			});

			//Request TPB users from backend with friend appIds
			yield return RequestTPBUsersCoroutine(appIds, 
				(List<TPBFacebookLeadeboardUserData> result) =>
				{
					tpbUsers = result;
				},	
				()=>
				{
					hasError = true;
				}
			);

			if(hasError)
			{
				if(onError != null)
				{
					try
					{
						// connectError is still null here because the Facebook friends request
						// succeeded; only the message tells this failure apart from the first one.
						onError(new FacebookLeaderboardServiceError(connectError, "Error Requesting backend friends."));
					}
					catch(System.Exception onErrorException)
					{
						Debug.LogErrorFormat("There was an error requesting Facebook players. \n{0}", onErrorException);
					}
				}
				yield break;
			}

			List<AbstractFacebookPlayer> players = FacebookLeaderboardUtils.GenerateFacebookPlayers(profileDataList, tpbUsers);
			
			if (onComplete != null)
			{
				try
				{
					onComplete(players);
					// The friend count is saved only after onComplete returns without throwing,
					// and it counts matched players, not every Facebook friend.
					UserData.current.facebookConnectState.friendsCount = players.Count;
				}
				catch (System.Exception onCompleteException)
				{
					Debug.LogErrorFormat("There was an error when completing Facebook players request. \n{0}", onCompleteException);
				}
			}
		}
	}

	/// <summary>
	/// Asks the backend for the game data of the given appIds, turns the JSON reply into user
	/// records and reports through at most one callback. For an empty list it logs a warning and
	/// calls neither callback.
	/// </summary>
	private IEnumerator RequestTPBUsersCoroutine(List<string> appIds, System.Action<List<TPBFacebookLeadeboardUserData>> onComplete, System.Action onError)
	{
		if(appIds.Count>0)
		{
			List<TPBFacebookLeadeboardUserData> tpbUsers = null;
			bool hasError = false;
			//Request TPB facebook user data
			BackendServiceCallManager.instance.GetFriendsList
			(
				SoltaVex.Services.PlayerID.PlayerID.GetPlayerID(),
				appIds,
				(JsonData data) =>
				{
                    Debug.Log("Facebook Friends Data received from backend:\n" + data.ToJson());
					
					tpbUsers = FacebookLeaderboardUtils.GenerateTPBUsers(data);					

				},
				(BackendError  error)=>
				{	
					Debug.Log("Error: " + error.errorDescription);
					hasError = true;				
				}
			);
			
			yield return new WaitUntil(()=>tpbUsers!=null||hasError);
				
			if (hasError)
			{
				if (onError != null)
				{
					try
					{
						onError();
					}
					catch (System.Exception onErrorException)
					{
						Debug.LogErrorFormat("There was an error requesting TPB players from backend. \n{0}", onErrorException);
					}
				}
			}
			else
			{
				if (onComplete != null)
				{
					try
					{
						onComplete(tpbUsers);
					}
					catch (System.Exception onCompleteException)
					{
						Debug.LogErrorFormat("There was an error completing TPB players request. \n{0}", onCompleteException);
					}
				}	
			}
		}
		else
		{
			Debug.LogWarning("No friend appIds found, skipping call to backend.");
		}
	}
}
