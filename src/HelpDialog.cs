/*
 * Help dialog with support, purchase-restore and ad-tracking controls. Start localizes the text
 * and pushes the stored ad-tracking preference into the Facebook SDK; toggling flips that
 * preference and the SDK flag together. Tapping the title five times quickly shows the store UID.
 * Closing reopens settings unless goBackToSettings was set to false.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;

public class HelpDialog : DialogBase 
{
	[SerializeField] Button _restorePurchasesButton;

	[SerializeField] TextMeshProUGUI _title;
	[SerializeField] TextMeshProUGUI _supportButtonText;
	[SerializeField] TextMeshProUGUI _restorePurchasesButtonText;
	[SerializeField] TextMeshProUGUI _adTrackingLabel;
	[SerializeField] TextMeshProUGUI _adTrackingButtonText;	

	/// <summary>
	/// Tap-streak state for HandleTitlePressed; a _lastResetTapTime of 0 means no streak is in
	/// progress.
	/// </summary>
	private int _resetTapCount = 0;
	private float _lastResetTapTime = 0f;
	private const int TAPS_TO_RESET = 5;
	private const float MAX_TAP_INTERVAL = 0.5f;

	private bool _goBackToSettings = true;
	public bool goBackToSettings
	{
		get { return _goBackToSettings; }
		set { _goBackToSettings = value; }
	}

	public void Start()
	{
		_title.text = UILocalizationSettings.main.helpDialogTitle.GetLocalized();
		_supportButtonText.text = UILocalizationSettings.main.helpDialogSupportButton.GetLocalized();
		_restorePurchasesButtonText.text = UILocalizationSettings.main.helpDialogRestorePurchasesButton.GetLocalized();
		_adTrackingButtonText.text = UILocalizationSettings.main.helpDialogAdTrackingLabel.GetLocalized();
		FB.LimitAppEventUsage = UserData.current.limitAppEventUsage;
		UpdateAdTrackingText();    
	}

	protected override void OnClosed(DialogBase dialog)
	{
		base.OnClosed(dialog);
		if(_goBackToSettings)
		{
			ScreenManager.instance.ShowDialogAsync<SettingsDialog>("SettingsDialog", true, false, (settingsDialog) => 
			{
				settingsDialog.Setup();
			});
		}
	}

	#region Callbacks
	public void HandleSupportButtonPressed()
	{
		// Nothing opens when the controller returns a null or empty support URL.
		var zenDeskUrl = BaseGameController.instance.GetZenDeskUrl();
		if(!string.IsNullOrEmpty(zenDeskUrl))
		{
			Application.OpenURL(zenDeskUrl);
		}
	}

	public void HandleAdTrackingButtonPressed()
	{
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.onOffButton.asset);
		// The preference flips only once the SDK is initialized, either immediately or inside the
		// Init callback.
		if(FB.IsInitialized)
		{
			UserData.current.limitAppEventUsage = !UserData.current.limitAppEventUsage;
			FB.LimitAppEventUsage = UserData.current.limitAppEventUsage;
		}
		else
		{
			FB.Init(() =>
			{
				UserData.current.limitAppEventUsage = !UserData.current.limitAppEventUsage;
				FB.LimitAppEventUsage = UserData.current.limitAppEventUsage;
			});
		}
		UpdateAdTrackingText();
	}

	public void HandleTitlePressed()
	{
		// A tap counts if it starts a streak or comes within 0.5 s of the previous one. For
		// example, taps at 10.0, 10.3, 10.6, 10.9 and 11.2 reach five and open the UID dialog. A
		// slower tap resets the streak and is not itself counted, so the next tap starts over.
		if (_lastResetTapTime == 0f || Time.time < _lastResetTapTime + MAX_TAP_INTERVAL)
		{
			_lastResetTapTime = Time.time;
			_resetTapCount++;

			if (_resetTapCount >= TAPS_TO_RESET)
			{
				_resetTapCount = 0;
				_lastResetTapTime = 0f;
				ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
				{
					var uidString = SoltaVex.GenericStore.GenericStore.instance.uid;
					uidString = string.IsNullOrEmpty(uidString)? "N/A": uidString;
					var bodyText = string.Format("This is your UID: {0}", uidString);
					dialog.Initialize("Your UID", bodyText, "Ok", null, null, false, false);
				});
			}
		}
		else
		{
			_resetTapCount = 0;
			_lastResetTapTime = 0f;
		}
	}
	#endregion Callbacks

	#region Helper Functions

	private void UpdateAdTrackingText()
	{
		// Opt-in text shows while event usage is limited and opt-out text otherwise, reading the
		// SDK flag rather than UserData.
		_adTrackingLabel.text = (FB.LimitAppEventUsage) ? UILocalizationSettings.main.helpDialogAdTrackingButtonOptInText.GetLocalized() : UILocalizationSettings.main.helpDialogAdTrackingButtonOptOutText.GetLocalized();
	}
	#endregion Helper Functions
}
