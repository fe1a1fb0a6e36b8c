#region


using System.Collections;
using SoltaVex.GenericStore;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.RateApp;
using SoltaVex.Services.Sharing;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

#endregion

public class SettingsDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private FacebookFriendsButton _facebookFriendsButton;

    [SerializeField]
    private FacebookConnectButton _facebookConnectButton;

    [SerializeField]
    private FacebookLogoutButton _facebookLogoutButton;

    [SerializeField]
    private GameObject _androidGameServicesButton;

    [SerializeField]
    private GameObject _iOSGameServicesButton;

    [SerializeField]
    private GrayScaleUI _googlePlayGrayScale;

    [SerializeField]
    private GrayScaleUI _gameCenterGrayScale;

    [SerializeField]
    private GameObject _musicOFF;

    [SerializeField]
    private GameObject _soundOFF;

    [SerializeField]
    private TextMeshProUGUI _helpButtonText;

    [SerializeField]
    private TextMeshProUGUI _rateUsButtonText;

    [SerializeField]
    private TextMeshProUGUI _moreGamesButtonText;

    [SerializeField]
    private TextMeshProUGUI _rewardsButtonText;

    [SerializeField]
    private Button _emailSignupButton;

    [SerializeField]
    private TextMeshProUGUI _creditsButtonText;

    [SerializeField]
    private TextMeshProUGUI _privacyPolicyButtonText;

    [SerializeField]
    private TextMeshProUGUI _termsOfServiceButtonText;

    [SerializeField]
    private float _copyIDToClipboardSuccessFeedbackTime = 1;

    [SerializeField]
    private TextMeshProUGUI _copyIDToClipboardButtonText;

    [SerializeField]
    private TextMeshProUGUI _userIDLabelText;

    [SerializeField]
    private TextMeshProUGUI _gameServicesIDLabelText;

    [SerializeField]
    private TextMeshProUGUI _versionLabelText;

    [SerializeField]
    private TextMeshProUGUI _assetVersionLabelText;

    private Coroutine _copyIDToClipboardCoroutine;
    private Color _copyIDToClipboardOriginalColour;

    [SerializeField] private Color _onTextColor;
    [SerializeField] private Color _offTextColor;

    public void Setup()
    {
        _title.text = UILocalizationSettings.main.settingsDialogTitle.GetLocalized();
        _helpButtonText.text = UILocalizationSettings.main.settingsDialogHelpButton.GetLocalized();
        _rateUsButtonText.text = UILocalizationSettings.main.settingsDialogRateUsButton.GetLocalized();
        _moreGamesButtonText.text = UILocalizationSettings.main.settingsDialogMoreGamesButton.GetLocalized();
        _rewardsButtonText.text = UILocalizationSettings.main.settingsDialogRewardsButton.GetLocalized();
        _creditsButtonText.text = UILocalizationSettings.main.settingsDialogCreditsButton.GetLocalized();
        _privacyPolicyButtonText.text = UILocalizationSettings.main.settingsDialogPrivacyPolicyButton.GetLocalized();
        _termsOfServiceButtonText.text = UILocalizationSettings.main.settingsDialogTermsOfServiceButton.GetLocalized();
        _copyIDToClipboardButtonText.text = UILocalizationSettings.main.settingsDialogCopyIDToClipboardButton.GetLocalized();
        _userIDLabelText.text = UILocalizationSettings.main.settingsDialogUserIDLabel.FormatLocalized(
            BaseGameController.instance.user.playerId);

        _copyIDToClipboardOriginalColour = _copyIDToClipboardButtonText.color;
        var buildTarget = string.Empty;
#if UNITY_CLOUD_BUILD
        buildTarget = " " + UnityEngine.CloudBuild.UnityCloudBuildManifest.Buildtarget;
#endif
        _versionLabelText.text = UILocalizationSettings.main.settingsDialogVersionLabel
            .FormatLocalized(buildTarget, TrackedBundleVersion.Current.version);
        string assetVersion = AssetManager.Instance.GetOnlineAssetVersion("Remote");
        assetVersion = string.IsNullOrEmpty(assetVersion) ? "LOCAL" : assetVersion;
        _assetVersionLabelText.text = UILocalizationSettings.main.settingsDialogAssetVersionLabel
            .FormatLocalized(assetVersion);

        _iOSGameServicesButton.SetActive(false);
        UpdateEmailSignUpButton();
        UpdateGameServices();
        UpdateMusicState();
        UpdateSoundState();
        UpdateFacebookButtons();
        LinkShaders();

        PlatformSyncService.instance.OnAccountLinkedUpdate += UpdateGameServices;
        BackendServiceCallManager.instance.onMaintenanceModeChanged += HandleMaintenanceModeChanged;
    }

    private void LinkShaders()
    {
    }

    private void OnApplicationPause(bool paused)
    {
        if(!paused)
            UpdateGameServices();
    }

    private void OnDestroy()
    {
        if(_copyIDToClipboardCoroutine != null)
            StopCoroutine(_copyIDToClipboardCoroutine);

        if(PlatformSyncService.instance != null)
            PlatformSyncService.instance.OnAccountLinkedUpdate -= UpdateGameServices;

        if(BackendServiceCallManager.instance != null)
            BackendServiceCallManager.instance.onMaintenanceModeChanged -= HandleMaintenanceModeChanged;
    }

    private void UpdateFacebookButtons()
    {
        if(UserData.current.facebookConnectState.canShowFacebookConnectButton)
        {
            EnableFacebookConnectButton(true);
            EnableFacebookFriendsButton(false);
            EnableFacebookLogoutButton(false);
        }
        else
        {
            if(!FB.IsLoggedIn)
            {
                EnableFacebookConnectButton(false);
                EnableFacebookFriendsButton(true);
                EnableFacebookLogoutButton(false);
            }
            else
            {
                EnableFacebookConnectButton(false);
                EnableFacebookFriendsButton(false);
                EnableFacebookLogoutButton(true);
            }
        }
    }

    private void EnableFacebookConnectButton(bool enable)
    {
        _facebookConnectButton.onConnectFlowBegan -= SendLeaderboardOpenMentorEvent;
        _facebookConnectButton.gameObject.SetActive(enable);

        if(!enable)
            return;

        _facebookConnectButton.onConnectFlowBegan += SendLeaderboardOpenMentorEvent;
        _facebookConnectButton.Setup();
    }

    private void EnableFacebookFriendsButton(bool enable)
    {
        _facebookFriendsButton.onPressed -= SendLeaderboardOpenMentorEvent;
        _facebookFriendsButton.gameObject.SetActive(enable);

        if(!enable)
            return;

        _facebookFriendsButton.onPressed += SendLeaderboardOpenMentorEvent;
        _facebookFriendsButton.Setup();
    }

    private void EnableFacebookLogoutButton(bool enable)
    {
        _facebookLogoutButton.gameObject.SetActive(enable);

        if(!enable)
            return;

        _facebookLogoutButton.Setup();
    }

    private void SendLeaderboardOpenMentorEvent()
    {
        Mentor.Instance.SendEvent(new ELRIRAContentModeEvent("leaderboardButton_settings"));
    }

    public void UpdateGameServices()
    {
        var alpha = GenericStore.instance.loadDataUsingGameServiceID ? 0f : 1f;
        _googlePlayGrayScale.SetGrayScaleValue(alpha);

        var gameServicesID = GenericStore.instance.gameServicesID;
        if(string.IsNullOrEmpty(gameServicesID))
        {
            gameServicesID = "Not Connected";
            if(GenericStore.instance.loadDataUsingGameServiceID)
                gameServicesID = GenericStore.instance.gameServicesID;
        }

        _gameServicesIDLabelText.text = UILocalizationSettings.main.settingsDialogGameServicesIDLabel.FormatLocalized(
            gameServicesID);
    }

    public void UpdateMusicState()
    {
        if(_musicOFF != null)
            _musicOFF.SetActive(!UserData.current.musicOn);
    }

    public void UpdateSoundState()
    {
        if(_soundOFF != null)
            _soundOFF.SetActive(!UserData.current.sfxOn);
    }

    private void UpdateEmailSignUpButton()
    {
        var isInAnonymousMode = string.IsNullOrEmpty(GenericStore.instance.uid);
        var isInMaintenanceMode = BackendServiceCallManager.instance.IsInMaintenanceMode;
        var isEmailSignUpButtonReferenced = _emailSignupButton != null;

        var disableEmailSignUpButton = isInAnonymousMode || isInMaintenanceMode;

        if(isEmailSignUpButtonReferenced)
            _emailSignupButton.gameObject.SetActive(!disableEmailSignUpButton);
    }

    private void HandleMaintenanceModeChanged(bool isInMaintenanceMode)
    {
        UpdateEmailSignUpButton();
    }

    public void HandleGameServicesButtonPressed()
    {
        if(!GenericStore.instance.loadDataUsingGameServiceID)
        {
            PlatformSyncService.AuthenticateWithGameServices(HandleGameServiceAuthenticatedCallback);
        }
        else
        {
            if(NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                NPBinding.GameServices.ShowAchievementsUI(delegate(string error)
                {
                    if(!string.IsNullOrEmpty(error))
                    {
                    }
                });
            }
            else
            {
                PlatformSyncService.AuthenticateWithGameServices(HandleGameServiceAuthenticatedCallback);
            }
        }
    }

    private void HandleGameServiceAuthenticatedCallback(bool success, string error)
    {
        if(success)
        {
            PlatformSyncService.instance.OnGameServicesAuthResponseReceivedHandler(success, error, () =>
            {
                UpdateGameServices();
            });
        }
        else
        {
            UpdateGameServices();
        }
    }

    public void HandleMusicButtonPressed()
    {
        UserData.current.musicOn = !UserData.current.musicOn;
        UpdateMusicState();
    }

    public void HandleSoundButtonPressed()
    {
        UserData.current.sfxOn = !UserData.current.sfxOn;
        UpdateSoundState();
    }

    public void HandleFacebookConnectButtonPressed()
    {
        Close();
    }

    public void HandleFacebookFriendsButtonPressed()
    {
        Close();
    }

    public void HandleLinkDeviceButtonPressed()
    {
        PlatformSyncService.instance.StartLinkDeviceWorkflow();
    }

    public void HandleFacebookButtonPressed()
    {
        Application.OpenURL(DataManager.instance.coreConfigurationData.facebookUrl);
    }

    public void HandleTwitterButtonPressed()
    {
        Application.OpenURL(DataManager.instance.coreConfigurationData.twitterUrl);
    }

    public void HandleInstagramButtonPressed()
    {
        Application.OpenURL(DataManager.instance.coreConfigurationData.instagramUrl);
    }

    public void HandleHelpButtonPressed()
    {
        ScreenManager.instance.ShowDialogAsync<HelpDialog>("HelpDialog", true);
        Close();
    }

    public void HandleRateButtonPressed()
    {
        if(NativeRateAppUtils.IsRateAppSupported())
        {
            NativeRateAppUtils.RequestRateApp();
        }
        else
        {
            ScreenManager.instance.ShowDialogAsync<RateGameDialog>("RateGameDialog", true,
                false, delegate(RateGameDialog dialog) {
                    dialog.Setup();
                }
            );
        }
        Close();
    }

    public void HandleMoreGamesButtonPressed()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL(DataManager.instance.coreConfigurationData.androidMoreGamesUrl);
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL(DataManager.instance.coreConfigurationData.iOSMoreGamesUrl);
        }
        else
        {
            Application.OpenURL(DataManager.instance.coreConfigurationData.pcMoreGamesUrl);
        }
    }

    public void HandleRewardsButtonPressed()
    {
        FreeOfferService.instance.EmailSignup();
    }

    public void HandleCreditsButtonPressed()
    {
        ScreenManager.instance.ShowDialogAsync<GameCreditsDialog>("GameCreditsDialog", true,
            false, delegate(GameCreditsDialog dialog) {
                dialog.Setup();
            }
        );
        Close();
    }

    public void HandlePrivacyPolicyButtonPressed()
    {
        Application.OpenURL(DataManager.instance.coreConfigurationData.privacyPolicyUrl);
    }

    public void HandleTermsOfServiceButtonPressed()
    {
        Application.OpenURL(DataManager.instance.coreConfigurationData.tosUrl);
    }

    public void HandleUserIDPressed()
    {
        var copyString = BaseGameController.instance.user.playerId;

        var gameServicesID = GenericStore.instance.gameServicesID;
        if(!string.IsNullOrEmpty(gameServicesID))
        {
            copyString = "playerId=" + BaseGameController.instance.user.playerId;
            copyString += " gameServicesId=" + gameServicesID;
        }

        NativeSharingUtils.CopyToClipboard(copyString);

        if(_copyIDToClipboardCoroutine != null)
            StopCoroutine(_copyIDToClipboardCoroutine);

        _copyIDToClipboardCoroutine = StartCoroutine(CopiedFeedback());
    }

    private IEnumerator CopiedFeedback()
    {
        // Instant Copy Success Feedback
        _copyIDToClipboardButtonText.color = _copyIDToClipboardOriginalColour;
        _copyIDToClipboardButtonText.text = UILocalizationSettings.main.settingsDialogCopyIDToClipboardSuccessFeedback.GetLocalized();

        // Wait for Feedback Time
        yield return new WaitForSeconds(_copyIDToClipboardSuccessFeedbackTime);

        // Instant Copy Button
        _copyIDToClipboardButtonText.color = Color.clear;
        _copyIDToClipboardButtonText.text = UILocalizationSettings.main.settingsDialogCopyIDToClipboardButton.GetLocalized();

        // Fade in copy button
        yield return StartCoroutine(FadeText(_copyIDToClipboardButtonText, _copyIDToClipboardOriginalColour, .5f));
    }

    private IEnumerator FadeText(TextMeshProUGUI text, Color targetColor, float time)
    {
        float elapsedTime = 0;
        Color color = text.color;

        Color startColor = text.color;
        while(elapsedTime < time)
        {
            color = Color.Lerp(startColor, targetColor, elapsedTime / time);

            text.color = color;

            elapsedTime = Mathf.Clamp01(elapsedTime + Time.deltaTime);
            yield return null;
        }

        text.color = targetColor;
    }


}
