/*
 * Presents one-time free-currency offers. Setup localizes labels, writes each reward amount and
 * wires the button listeners, then subscribes Refresh to the free-offer service and an
 * email-button update to maintenance-mode changes. Refresh disables and greys each social or email
 * offer once its credit flag is set in the user's one-time offer state. It enables the offer-wall
 * button only while offers are available. Each widget is null-checked, so a prefab can omit any of
 * them; OnDestroy removes both subscriptions and resuming from pause re-runs Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FreeOffersDialog : DialogBase
{
	[SerializeField] TextMeshProUGUI _titleText;
	[SerializeField] Button _facebookButton;
	[SerializeField] Button _twitterButton;
	[SerializeField] Button _instagramButton;
	[SerializeField] Button _emailSignupButton;
	[SerializeField] Button _offerWallButton;

	/// <summary>
	/// This is the parent of the email signup button; its active state, not the button's, decides
	/// whether that offer is shown at all.
	/// </summary>
	[SerializeField] GameObject _emailSignupButtonContainer;

	[SerializeField] TextMeshProUGUI _facebookButtonText;
	[SerializeField] TextMeshProUGUI _facebookDescriptionText;
	[SerializeField] TextMeshProUGUI _twitterButtonText;
	[SerializeField] TextMeshProUGUI _twitterDescriptionText;
	[SerializeField] TextMeshProUGUI _instagramButtonText;
	[SerializeField] TextMeshProUGUI _instagramDescriptionText;
	[SerializeField] TextMeshProUGUI _emailSignupButtonText;
	[SerializeField] TextMeshProUGUI _emailSignupDescriptionText;
	[SerializeField] TextMeshProUGUI _offerWallButtonText;

	[SerializeField] Image _facebookIcon;
	[SerializeField] Image _twitterIcon;
	[SerializeField] Image _instagramIcon;
	[SerializeField] Image _emailSignupIcon;

	/// <summary>
	/// Tint for offers that can still be claimed; _disabledColor marks claimed or unavailable ones.
	/// </summary>
	[SerializeField] Color _enabledColor = Color.white;
	[SerializeField] Color _disabledColor = Color.grey;

	/// <summary>
	/// Reads the fixed text and amounts once; claim state is left to Refresh, which runs at the end
	/// and again on every service notification.
	/// </summary>
	public void Setup()
	{		
		if (_titleText != null)
		{
			_titleText.text = DataManager.instance.uiLocalizationSettings.freeOffersDialogTitle.GetLocalized();
		}

		if (_facebookButton != null)
		{
			_facebookButton.onClick.AddListener(HandleFacebookClicked);
		}

		if (_twitterButton != null)
		{
			_twitterButton.onClick.AddListener(HandleTwitterClicked);
		}

		if (_instagramButton != null)
		{
			_instagramButton.onClick.AddListener(HandleInstagramClicked);
		}

		if (_emailSignupButton != null)
		{
			// Shows or hides the email offer before wiring it, based on the store UID and
			// maintenance mode.
			UpdateEmailSignUpButton();
			_emailSignupButton.onClick.AddListener(HandleEmailSignupClicked);
		}

		if (_offerWallButton != null)
		{
			_offerWallButton.onClick.AddListener(HandleOfferWallClicked);
		}

		if (_facebookButtonText != null)
		{
			// Amount labels are the configured credit with a plus sign; for example, an amount of
			// 10 reads "+10".
			_facebookButtonText.text = "+" + DataManager.instance.storeConfigurationData.freeOfferFacebookLikeAmount;
		}
		if (_facebookDescriptionText != null)
		{
			_facebookDescriptionText.text = DataManager.instance.uiLocalizationSettings.freeOffersDialogFacebookDescription.GetLocalized();
		}

		if (_twitterButtonText != null)
		{
			_twitterButtonText.text = "+" + DataManager.instance.storeConfigurationData.freeOfferTwitterAmount;
		}
		if (_twitterDescriptionText != null)
		{
			_twitterDescriptionText.text = DataManager.instance.uiLocalizationSettings.freeOffersDialogTwitterDescription.GetLocalized();
		}

		if (_instagramButtonText != null)
		{
			_instagramButtonText.text = "+" + DataManager.instance.storeConfigurationData.freeOfferInstagramAmount;
		}
		if (_instagramDescriptionText != null)
		{
			_instagramDescriptionText.text = DataManager.instance.uiLocalizationSettings.freeOffersDialogInstagramDescription.GetLocalized();
		}

		if(_emailSignupButtonText != null)
		{
			_emailSignupButtonText.text = "+" + DataManager.instance.storeConfigurationData.freeOfferEmailSignupAmount;
		}
		if (_emailSignupDescriptionText != null)
		{
			_emailSignupDescriptionText.text = DataManager.instance.uiLocalizationSettings.freeOffersDialogEmailSignupDescription.GetLocalized();
		}

		if (_offerWallButtonText != null)
		{
			// Unlike the other offers, the offer-wall button shows descriptive text rather than an
			// amount.
			_offerWallButtonText.text = DataManager.instance.uiLocalizationSettings.freeOffersDialogOfferWallDescription.GetLocalized();
		}


		Refresh();

		// Both subscriptions are removed in OnDestroy; without that, the services would keep
		// calling into a destroyed dialog.
		BackendServiceCallManager.instance.onMaintenanceModeChanged += HandleMaintenanceModeChanged;
		FreeOfferService.instance.onRefresh += Refresh;
	}

	/// <summary>
	/// Recomputes interactability and colours from current state and adds no listeners, so it can
	/// run any number of times.
	/// </summary>
	public void Refresh()
	{
		if(_facebookButton != null)
		{
			// A claimed credit disables the button and greys its text, description and icon; for
			// example, facebookLikeCreditReceived true gives interactable false and _disabledColor
			// on all three.
			_facebookButton.interactable = !UserData.current.oneTimeOffersState.facebookLikeCreditReceived;
		}
		if(_facebookButtonText != null)
		{
			_facebookButtonText.color = UserData.current.oneTimeOffersState.facebookLikeCreditReceived ? _disabledColor : _enabledColor;
		}
		if(_facebookDescriptionText != null)
		{
			_facebookDescriptionText.color = UserData.current.oneTimeOffersState.facebookLikeCreditReceived ? _disabledColor : _enabledColor;
		}
		if (_facebookIcon != null)
		{
			_facebookIcon.color = UserData.current.oneTimeOffersState.facebookLikeCreditReceived ? _disabledColor : _enabledColor;
		}

		if(_twitterButton != null)
		{
			_twitterButton.interactable = !UserData.current.oneTimeOffersState.twitterCreditReceived;
		}
		if(_twitterButtonText != null)
		{
			_twitterButtonText.color = UserData.current.oneTimeOffersState.twitterCreditReceived ? _disabledColor : _enabledColor;
		}
		if(_twitterDescriptionText != null)
		{
			_twitterDescriptionText.color = UserData.current.oneTimeOffersState.twitterCreditReceived ? _disabledColor : _enabledColor;
		}
		if (_twitterIcon != null)
		{
			_twitterIcon.color = UserData.current.oneTimeOffersState.twitterCreditReceived ? _disabledColor : _enabledColor;
		}

		if(_instagramButton != null)
		{
			_instagramButton.interactable = !UserData.current.oneTimeOffersState.instagramCreditReceived;
		}
		if(_instagramButtonText != null)
		{
			_instagramButtonText.color = UserData.current.oneTimeOffersState.instagramCreditReceived ? _disabledColor : _enabledColor;
		}
		if (_instagramDescriptionText != null)
		{
			_instagramDescriptionText.color = UserData.current.oneTimeOffersState.instagramCreditReceived ? _disabledColor : _enabledColor;
		}
		if (_instagramIcon != null)
		{
			_instagramIcon.color = UserData.current.oneTimeOffersState.instagramCreditReceived ? _disabledColor : _enabledColor;
		}

		if (_emailSignupButton != null)
		{
			_emailSignupButton.interactable = !UserData.current.oneTimeOffersState.emailSignupCreditReceived;
		}
		if (_emailSignupButtonText != null)
		{
			_emailSignupButtonText.color = UserData.current.oneTimeOffersState.emailSignupCreditReceived ? _disabledColor : _enabledColor;
		}
		if (_emailSignupDescriptionText != null)
		{
			_emailSignupDescriptionText.color = UserData.current.oneTimeOffersState.emailSignupCreditReceived ? _disabledColor : _enabledColor;
		}
		if (_emailSignupIcon != null)
		{
			_emailSignupIcon.color = UserData.current.oneTimeOffersState.emailSignupCreditReceived ? _disabledColor : _enabledColor;
		}

		if (_offerWallButton != null)
		{
			// The offer wall works the other way round from the one-time offers: it is enabled
			// while offers are available, rather than disabled once claimed.
			_offerWallButton.interactable = OfferwallService.instance.offersAreAvailable;
		}
		if (_offerWallButtonText != null)
		{
			_offerWallButtonText.color = OfferwallService.instance.offersAreAvailable ? _enabledColor : _disabledColor;
		}
	}

	void OnDestroy()
	{
		// Each service instance is null-checked before unsubscribing, as either may no longer
		// exist by then.
		if(FreeOfferService.instance != null)
		{
			FreeOfferService.instance.onRefresh -= Refresh;
		}

		if(BackendServiceCallManager.instance != null)
		{
			BackendServiceCallManager.instance.onMaintenanceModeChanged -= HandleMaintenanceModeChanged;
		}
	}

	/// <summary>
	/// Unity calls this with false when the app resumes; claim state may have changed in the
	/// meantime, so the dialog redraws.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			Refresh();
		}
	}

	/// <summary>
	/// The email offer is shown only when the store has a non-empty UID and the backend is not in
	/// maintenance; for example, a null UID hides it whatever the maintenance state.
	/// </summary>
	void UpdateEmailSignUpButton()
	{
		var hasNoUID = string.IsNullOrEmpty(SoltaVex.GenericStore.GenericStore.instance.uid);
		var isInMaintenanceMode = BackendServiceCallManager.instance.IsInMaintenanceMode;
		var shouldShowButton = !hasNoUID && !isInMaintenanceMode;

		_emailSignupButtonContainer.gameObject.SetActive(shouldShowButton);
	}

	/// <summary>
	/// Ignores the flag passed in and re-reads both conditions, so the UID check is applied too.
	/// </summary>
	private void HandleMaintenanceModeChanged(bool isInMaintenanceMode)
	{
		UpdateEmailSignUpButton();
	}

	#region ButtonCallbacks
	/// <summary>
	/// Each click handler only asks the free-offer service to act; the buttons change only through
	/// Refresh, for example via the service's onRefresh event.
	/// </summary>
	public void HandleFacebookClicked()
	{
		FreeOfferService.instance.FetchFacebookCredit();
	}

	public void HandleTwitterClicked()
	{
		FreeOfferService.instance.FetchTwitterCredit();
	}

	public void HandleInstagramClicked()
	{
		FreeOfferService.instance.FetchInstagramCredit();
	}

	public void HandleEmailSignupClicked()
	{
		FreeOfferService.instance.EmailSignup();
	}

	public void HandleOfferWallClicked()
	{
		FreeOfferService.instance.ShowOfferWall();
	}
	#endregion ButtonCallbacks
}
