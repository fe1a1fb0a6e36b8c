/*
 * Shows the Facebook friends leaderboard dialog. It loads the leaderboard once when the dialog is
 * created. It closes on logout, or after an error dialog is dismissed. ShowDialog either creates
 * the dialog and runs Setup in the load callback, or attaches the close handler to the dialog that
 * is already open. Error dialogs raise a counted overlay that blocks the back button until they
 * close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FacebookFriendsDialog : DialogBase
{
	[Header("Friends Leaderboard UI"), SerializeField]
	private Button _closeButton;

	[SerializeField]
	private FacebookFriendsLeaderboard _friendsLeaderboard;

	[SerializeField]
	private FacebookLiquorBonusDisplay _liquorBonusDisplay;

	[SerializeField]
	private GameObject _overlay;

	private int _numOfOverlayRequests;

	/// <summary>
	/// When the dialog is already open, only onClose is attached. Setup does not run again, so its
	/// listeners are registered once per dialog instance.
	/// </summary>
	public static void ShowDialog(Action<DialogBase> onClose = null)
    {
        FacebookFriendsDialog dialog = ScreenManager.instance.GetDialog<FacebookFriendsDialog>();
		if (dialog == null)
		{
			ScreenManager.instance.ShowDialogAsync<FacebookFriendsDialog>("FacebookFriendsDialog", false, false, delegate(FacebookFriendsDialog dlg)
			{
				if (onClose != null)
				{
					dlg.onClosed += onClose;
				}
				dlg.Setup();
			});
			return;
		}

		if (onClose != null)
		{
			dialog.onClosed += onClose;
		}
	}

	/// <summary>
	/// Undoes every subscription made in Setup, because the user state and service events outlive
	/// this dialog.
	/// </summary>
	private void OnDestroy()
	{
		if (_friendsLeaderboard != null)
		{
			_friendsLeaderboard.RemoveErrorListener(HandleFriendsLeaderboardError);
			_friendsLeaderboard.Reset();
		}

		UserData.current.facebookConnectState.onFriendsCountChanged -= HandleFriendsCountChanged;
		FacebookConnectService.instance.onLoggedOut -= HandleLoggedOut;

		if (_closeButton != null)
		{
			_closeButton.onClick.RemoveListener(HandleCloseButtonPress);
		}
	}
	
	private void Setup()
	{
		UserData.current.facebookConnectState.onFriendsCountChanged += HandleFriendsCountChanged;
		FacebookConnectService.instance.onLoggedOut += HandleLoggedOut;

		_closeButton.onClick.AddListener(HandleCloseButtonPress);
		_friendsLeaderboard.AddErrorListener(HandleFriendsLeaderboardError);
		_friendsLeaderboard.dateTargets = LeaderboardDateTargets.UtcNow;
		_friendsLeaderboard.Load();
	}

	private void HandleFriendsLeaderboardError(LeaderboardServiceError leaderboardServiceError)
	{
		ShowErrorDialog(leaderboardServiceError);
	}

	private void ShowErrorDialog(AbstractServiceError error)
	{
		// The overlay count rises when the error dialog is ready and falls when it closes; this
		// dialog then closes as well.
		FacebookFriendsDialogUtilities.ShowErrorDialog(error, this.ShowOverlay,  delegate(DialogBase dialog)
		{
			this.HideOverlay();
			this.Close();
		});
	}

	private void HandleFriendsCountChanged(int friendsCount)
	{
		int liquorBonusAmount = DataManager.instance.facebookFriendsConfigurationData.liquorBonus;
		_liquorBonusDisplay.SetAmount(liquorBonusAmount);
	}

	private void HandleLoggedOut()
	{
		Close();
	}

	/// <summary>
	/// Back is ignored while any overlay request is outstanding, so the error dialog on top has to
	/// be dismissed first.
	/// </summary>
	protected override void HandleBackButtonPressed()
	{
		if (_numOfOverlayRequests <= 0)
		{
			base.HandleBackButtonPressed();
		}
	}

	/// <summary>
	/// The overlay is counted rather than on/off. For example, two shows and one hide leave the
	/// count at 1, and the overlay stays active.
	/// </summary>
	private void ShowOverlay()
	{
		_numOfOverlayRequests += 1;
		if (_numOfOverlayRequests > 0 && _overlay != null)
		{
			_overlay.SetActive(true);
		}
	}

	private void HideOverlay()
	{
		_numOfOverlayRequests -= 1;
		if (_numOfOverlayRequests <= 0 && _overlay != null)
		{
			_overlay.SetActive(false);
		}
	}
}
