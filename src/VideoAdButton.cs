/*
 * Drives a television-styled button that offers rewarded video ads. Initialize subscribes to ad
 * availability, ad start and content-mode changes, and each of these calls UpdateState to set the
 * television sprite, notification and timer. Update keeps the bonus countdown text current every
 * frame. A click runs a forced connection test and then opens a confirm dialog. The dialog's
 * callback shows an ad when one is available, or grants the reward directly when the device is
 * connected but no ad is available. As the ad delegate, the class supplies Source and handles
 * reward and failure outcomes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SoltaVex.Core;
using TMPro;

public class VideoAdButton : MonoBehaviour, IAdMediationDelegate
{
    #region Inspector

    [SerializeField] private Image _television;
    [SerializeField] private GameObject _screen;
    [SerializeField] private Sprite _availableTelevisionSprite;
    [SerializeField] private Sprite _notAvailableTelevisionSprite;
    [SerializeField] private Image _screenImage;
    [SerializeField] private GameObject _notification;
    [SerializeField] private GameObject _timer;
    [SerializeField] private TextMeshProUGUI _timerText;
    #endregion

    #region Private Members

    /// <summary>
    /// Set on click and cleared in the test callback, so repeated taps during a pending test do not
    /// start another one.
    /// </summary>
    private bool _isWaitingForConnectionTest;
    /// <summary>
    /// Captured in Awake so that switching back from event content can restore the default screen
    /// after a theme replaced it.
    /// </summary>
    private Sprite _originalScreenSprite;

    #endregion

    private bool _canTriggerVideoAd = true;

    /// <summary>
    /// When false, a click only initializes ad mediation and opens no dialog.
    /// </summary>
    public bool canTriggerVideoAd
    {
        get
        {
            return _canTriggerVideoAd;
        }
        set
        {
            _canTriggerVideoAd = value;
        }
    }

    #region Monobehavior Methods

    public void Awake()
    {
        _originalScreenSprite = _screenImage.sprite;
    }

    /// <summary>
    /// Must be called for the button to react to events; removing handlers that were never added in
    /// OnDestroy is harmless for C# events.
    /// </summary>
    public void Initialize()
    {
        Subscribe();
        UserData.current.onContentChanged += OnContentChangedHandler;
        UpdateState();
    }

    public void OnDestroy()
    {
        Unsubscribe();
        UserData.current.onContentChanged -= OnContentChangedHandler;
    }

    private void Subscribe()
    {
        AdMediation.instance.onVideoAvailabilityChanged += AvailabilityChanged;
        AdMediation.instance.onVideoStarted += UpdateState;
    }

    private void Unsubscribe()
    {
        AdMediation.instance.onVideoAvailabilityChanged -= AvailabilityChanged;
        AdMediation.instance.onVideoStarted -= UpdateState;
    }

    private void AvailabilityChanged(bool availability)
    {
        UpdateState();
    }

    private void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        // Time-limited events use the event theme's screen sprite and every other mode uses the
        // original one; a null result leaves the current sprite unchanged.
        Sprite newTelevisionScreenSprite = null;
        switch (newContent)
        {
            case UserData.Content.TimeLimitedEvent:
                newTelevisionScreenSprite = DataManager.instance.eventData.themeSettings.videoAdScreen;
                break;
            case UserData.Content.Permanent:
            default:
                newTelevisionScreenSprite = _originalScreenSprite;
                break;
        }

        if (newTelevisionScreenSprite != null && _screenImage != null)
        {
            _screenImage.sprite = newTelevisionScreenSprite;
        }
        UpdateState();
    }

    #endregion

    #region Button Handlers

    public void HandleButtonClicked()
    {
        if(!AdMediation.instance.isInitialized)
        {
            AdMediation.instance.Initialize();
        }
        
        if (_canTriggerVideoAd && !_isWaitingForConnectionTest)
        {
            _isWaitingForConnectionTest = true;
            ConnectionTester.ForceConnectionTest(OnConnectionTestComplete);
        }
    }

    private void OnConnectionTestComplete(bool isConnected)
    {
        _isWaitingForConnectionTest = false;
        // The menu sound plays on every test result, before any dialog is chosen.
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
        if (AdMediation.instance.isAdAvailable){

            // A bonus with time left picks the bonus variant of the confirm dialog; both variants
            // lead to HandleWatchVideo.
            if (DataManager.instance.adBonusData.GetRemainingTime() > TimeSpan.Zero)
            {
                ScreenManager.instance.ShowDialogAsync<VideoAdWithBonusConfirmDialog>("VideoAdWithBonusConfirmDialog", true, false,
                dialog =>
                {
                    dialog.Initialize(HandleWatchVideo);
                });
            }
            else
            {

                ScreenManager.instance.ShowDialogAsync<VideoAdConfirmDialog>("VideoAdConfirmDialog", true, false,
                dialog =>
                {
                    dialog.Initialize(HandleWatchVideo);
                });
            }

        }
        else
        {
            // With no ad and no connection, only an information dialog appears and no reward is
            // given.
            if (!isConnected)
            {
                ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false,
                    dialog =>
                    {
                        dialog.Initialize(UILocalizationSettings.main.videoAdsNoAdsAvailableTitle,
                            UILocalizationSettings.main.cannotContactServer,
                            UILocalizationSettings.main.okButton,
                            null);
                    });
            }
            else
            {
                // Connected but with no ad available, the confirm dialogs lead to
                // HandleRewardVideo, which grants the reward without showing an ad.
                if (DataManager.instance.adBonusData.GetRemainingTime() > TimeSpan.Zero)
                {
                    ScreenManager.instance.ShowDialogAsync<VideoAdWithBonusConfirmDialog>("VideoAdWithBonusConfirmDialog", true, false,
                    dialog =>
                    {
                        dialog.Initialize(HandleRewardVideo);
                    });
                }
                else
                {
                    ScreenManager.instance.ShowDialogAsync<VideoAdConfirmDialog>("VideoAdConfirmDialog", true, false,
                    dialog =>
                    {
                        dialog.Initialize(HandleRewardVideo);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Returns the plain tag in permanent content; otherwise the current event ID is appended after
    /// a space.
    /// </summary>
    public string Source()
    {
        string source;
        if (UserData.current.contentMode == UserData.Content.Permanent)
        {
            source = "TPB_Multiplier";
        }
        else
        {
            source = string.Format("TPB_Multiplier {0}", DataManager.instance.eventData.eventID);
        }
        return source;
    }

    public void GiveVideoReward(bool hasError)
    {
        // The reward is granted first, so the remaining bonus time read below already includes it.
        VideoAdButtonUtils.GiveVideoReward();

        TimeSpan bonusTime = DataManager.instance.adMediationConfigurationData.maxBonusTime;
        TimeSpan bonusOffset = DataManager.instance.adMediationConfigurationData.maxBonusDisplayOffset;
        TimeSpan currentTime = DataManager.instance.adBonusData.GetRemainingTime();
        // Another video is offered only while the remaining bonus is below its maximum minus the
        // display offset. For example, with a 60-minute maximum and a 10-minute offset, 45 minutes
        // remaining offers more and 55 minutes shows the success dialog.
        if (currentTime < bonusTime - bonusOffset)
        {
            ScreenManager.instance.ShowDialogAsync<VideoAdWithBonusConfirmDialog>("VideoAdWithBonusConfirmDialog", true, false,
            dialog =>
            {
                dialog.Initialize(() =>
                {
                    // Ad availability is checked again when the player confirms, not when the
                    // dialog opens.
                    if (AdMediation.instance.isAdAvailable)
                    {
                        HandleWatchVideo();
                    }
                    else
                    {
                        HandleRewardVideo();
                    }
                });
            });
        }
        else
        {
            ScreenManager.instance.ShowDialogAsync<VideoAdSuccessDialog>("VideoAdSuccessDialog");
        }

        
    }

    public void HandleVideoRewardFailed(string error)
    {
        string title = DataManager.instance.uiLocalizationSettings.videoAdsErrorTitle;
        // The message is chosen from the connection state at the moment of failure.
        string content = ConnectionTester.isConnected ? DataManager.instance.uiLocalizationSettings.videoAdsErrorContent : DataManager.instance.uiLocalizationSettings.cannotContactServer;
        string ok = DataManager.instance.uiLocalizationSettings.okButton;
        ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false,
        dialog =>
        {
            dialog.Initialize(title, content, ok, null);
        });
    }

    public void HandleRewardVideo()
    {
        // The reward path through GiveVideoReward may open its own dialog before this information
        // dialog is requested.
        GiveVideoReward(true);
        ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false,
        dialog =>
        {
            dialog.Initialize(UILocalizationSettings.main.videoAdsNoAdsAvailableTitleRewarded.GetLocalized(),
                UILocalizationSettings.main.videoAdsNoAdsAvailableRewardedContent.GetLocalized(),
                UILocalizationSettings.main.decent.GetLocalized(),
                null);
        });
    }

    #endregion

    private void HandleWatchVideo()
    {
        // Looks up the placement configured under "Multiplier" and passes this button as the
        // delegate for the rewarded ad.
        string placementName = DataManager.instance.adMediationConfigurationData.GetAdPlacementName("Multiplier");
        AdMediation.instance.ShowRewardedVideoAd(placementName, this);

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// There are three states. An active bonus shows the timer and an available television. An
    /// available ad shows the notification. Otherwise the unavailable sprite is shown and the
    /// screen is hidden.
    /// </summary>
    public void UpdateState()
    {
        if (DataManager.instance.adBonusData.IsBonusActive())
        {
            _timer.SetActive(true);
            _notification.SetActive(false);
            _television.sprite = _availableTelevisionSprite;
            _screen.SetActive(true);
        }
        else
        {
            _timer.SetActive(false);
            if (AdMediation.instance.isAdAvailable)
            {
                _notification.SetActive(true);
                _television.sprite = _availableTelevisionSprite;
                _screen.SetActive(true);
            }
            else
            {
                _notification.SetActive(false);
                _television.sprite = _notAvailableTelevisionSprite;
                _screen.SetActive(false);
            }
        }
    }

    private void Update()
    {
        // Until mediation is initialized, the timer is neither refreshed nor toggled.
        if (AdMediation.instance == null || !AdMediation.instance.isInitialized)
        {
            return;
        }

        if (DataManager.instance.adBonusData.IsBonusActive())
        {
            if (!_timer.activeSelf)
            {
                _timer.SetActive(true);
                _notification.SetActive(false);
            }

            _timerText.text = FormattingUtilities.GetFormattedFriendlyTime( DataManager.instance.adBonusData.GetRemainingTime());
        }
        else if (_timer.activeSelf)
        {
            _timer.SetActive(false);
            _notification.SetActive(true);
        }
    }
}
