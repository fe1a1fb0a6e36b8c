/*
 * Button that asks for confirmation before logging out of Facebook and notifies its owner when it
 * is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FacebookLogoutButton : MonoBehaviour
{
	public System.Action onPressed;

    [SerializeField]
	private Button _button;

    [SerializeField]
    private TextMeshProUGUI _titleText;

	public void Setup()
	{
		if (_titleText != null)
		{
			string title = DataManager.instance.facebookFriendsConfigurationData.friendsListLogoutButton;
			_titleText.text = title;
		}
	}

    private void OnEnable()
    {
        _button.onClick.AddListener(HandleButtonClicked);
    }

    private void OnDisable()
    {
        _button.onClick.RemoveListener(HandleButtonClicked);
    }

	/// <summary>
	/// A click does nothing unless the SDK is initialized and logged in. onPressed fires as soon as
	/// the confirmation is requested, before the player answers it.
	/// </summary>
	private void HandleButtonClicked()
	{
        if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn)
        {
            FacebookFriendsDialogUtilities.ShowFacebookLogoutDialog(null, null);

            if (onPressed != null)
            {
                onPressed.Invoke();
            }
        }
    }
}
