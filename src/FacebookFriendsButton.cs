/*
 * Button that shows the user's profile picture and a friends-count title, and that opens the
 * friends or event leaderboard dialog, logging in first when needed. Setup gets the profile,
 * either cached or requested, and then fetches its picture through the picture cache. A loading
 * animator stays on until that finishes or fails. While enabled, the button listens for
 * friends-count changes and clicks, and it retitles itself on enable and on each count change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;

public class FacebookFriendsButton : MonoBehaviour
{
	public System.Action onPressed;

	[SerializeField] private Button _button;
	[SerializeField] private Image _profilePicture;
	[SerializeField] private Image _loginImage;
	[SerializeField] private Animator _loadingAnimator;
	[SerializeField] private TextMeshProUGUI _titleText;

	public void Setup()
	{
		_profilePicture.enabled = false;

		// When logged out, no request is made, the picture stays hidden and the loading animator
		// is not shown.
		if(FB.IsInitialized && FB.IsLoggedIn)
		{
			_loadingAnimator.gameObject.SetActive(true);
			if(FacebookConnectService.instance.userProfileData == null)
			{
				FacebookConnectService.instance.RequestUsersFacebookProfile(HandleRequestUsersFacebookProfileComplete, HandleRequestUsersFacebookProfileError);
			}
			else
			{
				// A cached profile skips the request and goes straight to the picture fetch.
				HandleRequestUsersFacebookProfileComplete(FacebookConnectService.instance.userProfileData);
			}
		}
	}

	private void HandleRequestUsersFacebookProfileComplete(FacebookProfileData userProfileData)
	{
		PictureCacheService.instance.RequestPicture(userProfileData.pictureUrl, HandleRequestPictureSuccess, HandleRequestPictureError);
	}

	private void HandleRequestUsersFacebookProfileError(FacebookConnectServiceError error)
	{
		_loadingAnimator.gameObject.SetActive(false);
	}

	private void HandleRequestPictureSuccess(Sprite picture, string url)
	{
		if(_profilePicture != null)
		{
			_profilePicture.sprite = picture;
			_profilePicture.enabled = true;
		}

		if(_loadingAnimator != null)
		{
			_loadingAnimator.gameObject.SetActive(false);
		}
	}

	private void HandleRequestPictureError()
	{
		if(_loadingAnimator != null)
		{
			_loadingAnimator.gameObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		if(UserData.current != null)
		{
			UserData.current.facebookConnectState.onFriendsCountChanged += HandleFriendsCountChanged;
		}

		_button.onClick.AddListener(HandleButtonClicked);

		UpdateTitleText();
	}

	void OnDisable()
	{
		if(UserData.current != null)
		{
			UserData.current.facebookConnectState.onFriendsCountChanged -= HandleFriendsCountChanged;
		}

		_button.onClick.RemoveListener(HandleButtonClicked);
	}

	private void HandleFriendsCountChanged(int friendsCount)
	{
		UpdateTitleText(friendsCount);
	}

	/// <summary>
	/// A null argument means the stored count is used, so OnEnable shows the saved value while the
	/// change event passes the new one. For example, 12 fills the button format with 12.
	/// </summary>
	private void UpdateTitleText(int? friendsCount = null)
	{
		int friendCount = 0;
		if(friendsCount != null)
		{
			friendCount = (int)friendsCount;
		}
		else
		{
			friendCount = UserData.current.facebookConnectState.friendsCount;
		}
		
		if(FB.IsLoggedIn)
		{
			if(_titleText != null)
			{
				_titleText.text = string.Format(DataManager.instance.facebookFriendsConfigurationData.friendsListButtonFormat, friendCount);
			}
			
			if(_loginImage != null)
			{
				_loginImage.gameObject.SetActive(false);
			}
		}
		else
		{
			if(_titleText != null)
			{
				_titleText.text = DataManager.instance.facebookFriendsConfigurationData.friendsListLoginButton;
			}

			if(_loginImage != null)
			{
				_loginImage.gameObject.SetActive(true);
			}
		}
	}

	private void HandleButtonClicked()
	{
		// Clicks do nothing until the SDK is initialized. When logged out, a login is requested
		// with no error handler, so only a completed login opens the dialog. onPressed fires in
		// both branches.
		if(FB.IsInitialized)
		{
			if(FB.IsLoggedIn)
			{
				ShowFacebookFriendsDialog();
			}
			else
			{
				//Get login, then bring up dialog after;
				FacebookConnectService.instance.RequestLogIn(HandleLoginComplete, null);
			}

			if(onPressed != null)
			{
				onPressed();
			}
		}	
	}

	private void HandleLoginComplete()
	{
		ShowFacebookFriendsDialog();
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
}
