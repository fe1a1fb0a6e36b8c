using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "liquor ad" of the map: once the player has reached liquorVideoAdUnlockSeason, and each
/// time liquorVideoAdInterval has passed since the last one, a camera crew stands on a random
/// built business tile. Tapping it offers a rewarded video (LiquorAdConfirmDialog); a watched
/// video gives liquorVideoAdReward liquor (LiquorAdSuccessfulDialog) and starts the interval
/// again. Map tiles register themselves as places for the crew; MapScreen hides the crew during
/// its cinematic sequences and shows it again after them.
/// </summary>
public class LiquorAdController : MonoBehaviour, IAdMediationDelegate
{
    private const string AD_PLACEMENT_TRIGGER = "LiquorAd";
    private const string SOURCE = "LiquorAd";
    private const float UPDATE_INTERVAL_SECONDS = 1f;

    [SerializeField]
    private LiquorAdCameraCrew _cameraCrew;

    private readonly List<MapPanelItem> _cameraCrewParents = new List<MapPanelItem>();
    private MapPanelItem _currentParent;
    private bool _isInitialized;
    private bool _isShown = true;
    private float _timeUntilUpdate;

    public void Initialize()
    {
        if (!_isInitialized)
        {
            _isInitialized = true;
            if (_cameraCrew != null)
            {
                _cameraCrew.Setup(HandleCameraCrewPressed);
            }
        }

        UpdateCameraCrew();
    }

    public void Show()
    {
        _isShown = true;
        UpdateCameraCrew();
    }

    public void Hide()
    {
        _isShown = false;
        UpdateCameraCrew();
    }

    public void AddCameraCrewParent(MapPanelItem parent)
    {
        if (parent != null && !_cameraCrewParents.Contains(parent))
        {
            _cameraCrewParents.Add(parent);
        }
    }

    public void RemoveCameraCrewParent(MapPanelItem parent)
    {
        _cameraCrewParents.Remove(parent);
        if (parent == _currentParent)
        {
            RemoveCameraCrew();
        }
    }

    /// <summary>
    /// Moves the next ad the given number of seconds closer.
    /// </summary>
    public void SimulateTime(int seconds)
    {
        UserProgressData progress = UserData.current.currentUserDataProgress;
        if (progress.liquorAdAvailableTime != DateTime.MinValue)
        {
            progress.liquorAdAvailableTime = progress.liquorAdAvailableTime.SafeSubtract(TimeSpan.FromSeconds(seconds));
        }
        UpdateCameraCrew();
    }

    /// <summary>
    /// True when the player has reached the unlock season and the interval since the last liquor
    /// ad has passed.
    /// </summary>
    public bool IsLiquorAdAvailable()
    {
        if (UserData.current == null || DataManager.instance == null || DataManager.instance.adMediationConfigurationData == null || TimerService.instance == null)
        {
            return false;
        }

        AdMediationConfigurationData config = DataManager.instance.adMediationConfigurationData;
        if (UserData.current.permanentUserDataProgress.seasonIndex < config.liquorVideoAdUnlockSeason)
        {
            return false;
        }

        return TimerService.instance.now >= UserData.current.currentUserDataProgress.liquorAdAvailableTime;
    }

    private void Update()
    {
        if (!_isInitialized)
        {
            return;
        }

        _timeUntilUpdate -= Time.deltaTime;
        if (_timeUntilUpdate <= 0f)
        {
            _timeUntilUpdate = UPDATE_INTERVAL_SECONDS;
            UpdateCameraCrew();
        }
    }

    /// <summary>
    /// Places the crew on a tile while the ad is available and the map shows it, and takes it
    /// away otherwise or when its tile can no longer hold it.
    /// </summary>
    private void UpdateCameraCrew()
    {
        if (!_isInitialized || _cameraCrew == null)
        {
            return;
        }

        bool shouldShow = _isShown && IsLiquorAdAvailable();
        if (!shouldShow)
        {
            RemoveCameraCrew();
            return;
        }

        if (_currentParent != null && CanHoldCameraCrew(_currentParent))
        {
            return;
        }

        RemoveCameraCrew();

        List<MapPanelItem> candidates = _cameraCrewParents.FindAll(CanHoldCameraCrew);
        if (candidates.Count == 0)
        {
            return;
        }

        _currentParent = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        _currentParent.AssignCameraCrew(_cameraCrew);
        _cameraCrew.gameObject.SetActive(true);
    }

    private bool CanHoldCameraCrew(MapPanelItem parent)
    {
        return parent != null
            && parent.business != null
            && parent.business.isBuilt
            && parent.IsAvailableForCameraCrew();
    }

    private void RemoveCameraCrew()
    {
        if (_currentParent != null)
        {
            _currentParent.RemoveCameraCrew();
            _currentParent = null;
        }

        if (_cameraCrew != null)
        {
            _cameraCrew.gameObject.SetActive(false);
            _cameraCrew.transform.SetParent(transform, false);
        }
    }

    private void HandleCameraCrewPressed()
    {
        if (!IsLiquorAdAvailable())
        {
            UpdateCameraCrew();
            return;
        }

        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1.0f);

        // Mediation is started on demand if it was not ready when the crew was tapped.
        if (!AdMediation.instance.isInitialized)
        {
            AdMediation.instance.Initialize();
        }

        ScreenManager.instance.ShowDialogAsync<LiquorAdConfirmDialog>(DialogConstants.LIQUOR_AD_CONFIRM_DIALOG, true, false, dialog =>
        {
            dialog.Initialize(HandleWatchVideo, null);
        });
    }

    private void HandleWatchVideo()
    {
        if (AdMediation.instance.isAdAvailable)
        {
            string placementName = DataManager.instance.adMediationConfigurationData.GetAdPlacementName(AD_PLACEMENT_TRIGGER);
            AdMediation.instance.ShowRewardedVideoAd(placementName, this);
        }
        else
        {
            UILocalizationSettings localization = DataManager.instance.uiLocalizationSettings;
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
            {
                dialog.Initialize(localization.videoAdsNoAdsAvailableTitle.GetLocalized(), localization.videoAdsErrorContent.GetLocalized(), localization.okButton.GetLocalized(), null);
            });
        }
    }

    #region IAdMediationDelegate

    /// <summary>
    /// "LiquorAd", with the event ID appended during a time-limited event.
    /// </summary>
    public string Source()
    {
        if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
        {
            return string.Format("{0} {1}", SOURCE, DataManager.instance.eventData.eventID);
        }
        return SOURCE;
    }

    /// <summary>
    /// Gives the liquor, starts the interval to the next liquor ad and takes the crew away.
    /// </summary>
    public void GiveVideoReward(bool hasError)
    {
        AdMediationConfigurationData config = DataManager.instance.adMediationConfigurationData;
        UserData.current.AddCurrency(UserData.Currency.Liquor, config.liquorVideoAdReward, true, Source(), "Video Ad");
        UserData.current.currentUserDataProgress.liquorAdAvailableTime = TimerService.instance.now.AddSeconds(config.liquorVideoAdInterval);
        UpdateCameraCrew();

        ScreenManager.instance.ShowDialogAsync<LiquorAdSuccessfulDialog>(DialogConstants.LIQUOR_AD_SUCCESSFUL_DIALOG, true, false, dialog =>
        {
            dialog.Initialize();
        });
    }

    public void HandleVideoRewardFailed(string error)
    {
        UILocalizationSettings localization = DataManager.instance.uiLocalizationSettings;
        ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
        {
            dialog.Initialize(localization.videoAdsErrorTitle.GetLocalized(), localization.videoAdsErrorContent.GetLocalized(), localization.okButton.GetLocalized(), null);
        });
    }

    #endregion
}
