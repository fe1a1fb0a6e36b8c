/*
 * Connect-offer button that starts a login when clicked and reports the flow through two
 * callbacks. onConnectFlowBegan fires right after the login request is issued. onConnectFlowEnded
 * receives null on success or the error on failure. A successful login also opens the event
 * leaderboard in event mode, and otherwise the friends dialog, unless a results leaderboard dialog
 * is open. A failure sends a tracking event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;
using SoltaVex.Services.Mentor;

public class FacebookConnectButton : BaseFacebookConnectOffer
{
	public System.Action onConnectFlowBegan;
	public System.Action<FacebookConnectServiceError> onConnectFlowEnded;
	[SerializeField] private Button _button;

	void OnEnable()
	{
		_button.onClick.AddListener(HandleButtonClicked);
	}

	void OnDisable()
	{
		_button.onClick.RemoveListener(HandleButtonClicked);
	}

	private void HandleButtonClicked()
	{
		FacebookConnectService.instance.RequestLogIn(HandleLoginComplete, HandleLoginError);

		if(onConnectFlowBegan!=null)
		{
			onConnectFlowBegan();
		}
	}

	private void HandleLoginComplete()
	{
		ShowFacebookFriendsDialog();

		if(onConnectFlowEnded!=null)
		{
			onConnectFlowEnded(null);
		}
	}

	private void ShowFacebookFriendsDialog()
	{
		if(UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
			EventLeaderboardDialog.ShowDialog();
		else
		{
			bool isResultsDialog = ScreenManager.instance.GetDialog<EventResultsLeaderboardDialog>() != null;
			if(!isResultsDialog)
				FacebookFriendsDialog.ShowDialog();
		}
	}

	private void HandleLoginError(FacebookConnectServiceError error)
	{
		SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new TPBContentModeEvent("facebookConnect_error"));
		if(onConnectFlowEnded!=null)
		{
			onConnectFlowEnded(error);
		}
	}
}
