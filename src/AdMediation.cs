/*
 * Wraps the IronSource rewarded-video SDK for the game. Initialize subscribes to content changes
 * and runs a coroutine that sets up the SDK, attaches its event handlers and reports the current
 * availability. ShowRewardedVideoAd stores one request's placement and delegate, opens an activity
 * indicator and, once that dialog exists, asks the SDK to play. SDK callbacks then carry the
 * request forward through the shared fields _currentAdDelegate, _hasRewardedVideoAdOpened and
 * _activityDialog; reward, show failure and the failsafe timeout all end in CompleteVideoAd, which
 * decides on reward, events and error dialog and then clears the delegate. Static switches let
 * debug code force no ads, a timeout or a fixed error.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;
using Array = System.Array;

#pragma warning disable CS0618
public class AdMediation : ServiceBase
{
    /// <summary>
    /// Serializable error value holding a description and a code; the default value (null
    /// description, code 0) is what CompleteVideoAd treats as "no error".
    /// </summary>
    [Serializable]
    public struct AdMediationError
    {
        [SerializeField] private string _description;
        [SerializeField] private int _errorCode;

        public AdMediationError(string description, int errorCode)
        {
            _description = description;
            _errorCode = errorCode;
        }

        public AdMediationError(string description)
        {
            _description = description;
            // -1 marks errors made without an SDK code, such as the timeout error.
            _errorCode = -1;
        }

        public string description
        {
            get { return _description; }
        }

        public int errorCode
        {
            get { return _errorCode; }
        }

        public override string ToString()
        {
            // With the default format a timeout error prints as "-1: Waiting for video ad to
            // complete timed out."
            return string.Format(AdMediation.ERROR_STRING_FORMAT_SOURCE, errorCode, description);
        }

        /// <summary>
        /// Both the code and the description must match; IsErrorMessageRewardable relies on this to
        /// match configured errors.
        /// </summary>
        public static bool operator ==(AdMediation.AdMediationError error1, AdMediation.AdMediationError error2)
        {
            return error1.errorCode == error2.errorCode && error1.description == error2.description;
        }

        public static bool operator !=(AdMediation.AdMediationError error1, AdMediation.AdMediationError error2)
        {
            return !error1.Equals(error2);
        }
    }

    /// <summary>
    /// isAdAvailable reports false while FORCE_NO_ADS_AVAILABLE is set; FORCE_AD_TIMEOUT turns the
    /// reward callback into a timeout.
    /// </summary>
    public static bool FORCE_NO_ADS_AVAILABLE = false;
    public static bool FORCE_AD_TIMEOUT = false;
    /// <summary>
    /// Changed only through EnableForceDebugErrors and DisabledForceDebugErrors; while true, reward
    /// and show-failure callbacks complete with _DEBUG_ERROR instead.
    /// </summary>
    private static bool _FORCE_DEBUG_ERRORS = false;
    private static AdMediationError _DEBUG_ERROR;
    public static string ERROR_STRING_FORMAT_SOURCE = "{0}: {1}";

    /// <summary>
    /// Seconds after which the activity indicator closes on its own if nothing else has closed it.
    /// </summary>
    [SerializeField]
    private float _removeActivityIndicatorDelay = 15;

    /// <summary>
    /// Delegate will be called when video availability changed.
    /// </summary>
    public System.Action<bool> onVideoAvailabilityChanged;

    public static bool FORCE_DEBUG_ERRORS
    {
        get { return _FORCE_DEBUG_ERRORS; }
    }

    public static void DisabledForceDebugErrors()
    {
        _FORCE_DEBUG_ERRORS = false;
    }

    public static void EnableForceDebugErrors(AdMediationError error)
    {
        _FORCE_DEBUG_ERRORS = true;
        _DEBUG_ERROR = error;
    }

    public static AdMediationError DEBUG_ERROR
    {
        get { return _DEBUG_ERROR; }
    }

    public bool isAdAvailable
    {
        get
        {
            if (FORCE_NO_ADS_AVAILABLE)
            {
                return false;
            }

            return _isAdAvailable;
        }
    }

    /// <summary>
    /// Delegate will be called when ad video start playing.
    /// </summary>
    public System.Action onVideoStarted;

    private bool _isAdAvailable = false;
    /// <summary>
    /// Reset to false at each request and set true in the opened callback; it separates a watched
    /// ad from an error before opening.
    /// </summary>
    private bool _hasRewardedVideoAdOpened = false;
    private string _currentPlacement = null;
    private IAdMediationDelegate _currentAdDelegate = null;
    private ActivityIndicatorDialog _activityDialog = null;
    private Coroutine _removeActivityIndicatorCoroutine;
    /// <summary>
    /// Non-null while an availability re-check is pending, so repeated availability events start
    /// only one check.
    /// </summary>
    private Coroutine _handleChangeOfAdAvailabilityMidRequestCoroutine;
    /// <summary>
    /// Latest availability, read by the delayed re-check after it wakes up.
    /// </summary>
    private bool _areAdsAvailable;

    private static AdMediation _instance;
    public static AdMediation instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The last instance to wake becomes the static instance; before any Awake it is null.
    /// </summary>
    private void Awake()
    {
        _instance = this;
    }

    public override void Initialize()
    {
        // The ad bonus of the content played follows each change of content, the start's included.
        UserData.current.onContentChanged -= OnContentChangedHandler;
        UserData.current.onContentChanged += OnContentChangedHandler;
        StartCoroutine(InitializeCoroutine());
    }

    /// <summary>
    /// When _isInitialized is already true the SDK setup is skipped and only availability is pushed
    /// again.
    /// </summary>
    private IEnumerator InitializeCoroutine()
    {
        if(!_isInitialized)
        {
            yield return StartCoroutine(InitializeMediationNetwork());
            AddEventListeners();

            base.Initialize();
        }

        // Sends the SDK's current availability through the normal handler, so listeners get a
        // starting value even if no change event arrives.
        OnRewardedVideoAvailabilityChanged(IronSource.Agent.isRewardedVideoAvailable());
    }

    /// <summary>
    /// Sets up the SDK in order, init with the app key, then user id, network tracking and optional
    /// integration validation, with a 0.1 second wait before each step.
    /// </summary>
    private IEnumerator InitializeMediationNetwork()
    {
        yield return new WaitForSeconds(0.1f);

        var appId = DataManager.instance.adMediationConfigurationData.ironSourceAppKey;
        IronSource.Agent.init(appId);

        yield return new WaitForSeconds(0.1f);

        var userId = DataManager.instance.adMediationConfigurationData.uniqueUserId;
        IronSource.Agent.setUserId(userId);

        yield return new WaitForSeconds(0.1f);

        var trackNetworkState = DataManager.instance.adMediationConfigurationData.trackNetworkState;
        IronSource.Agent.shouldTrackNetworkState(trackNetworkState);
        if (DataManager.instance.adMediationConfigurationData.validateIntegration)
        {
            yield return new WaitForSeconds(0.1f);
            IronSource.Agent.validateIntegration();
        }
    }

    private void AddEventListeners()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent += OnRewardedVideoAdOpened;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoAdClosed;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += OnRewardedVideoAvailabilityChanged;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewarded;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnRewardedVideoAdShowFailed;
    }

    private void OnDestroy()
    {
        RemoveEventListeners();
    }

    private void RemoveEventListeners()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent -= OnRewardedVideoAdOpened;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoAdClosed;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= OnRewardedVideoAvailabilityChanged;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoAdRewarded;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnRewardedVideoAdShowFailed;
    }

    public void ShowRewardedVideoAd(IAdMediationDelegate rewardedVideoHandler)
    {
        // A null placement makes the SDK use its default placement.
        ShowRewardedVideoAd(null, rewardedVideoHandler);
    }

    /// <summary>
    /// Does nothing before initialization, so the handler is never called; otherwise it replaces
    /// any earlier request's placement and delegate.
    /// </summary>
    public void ShowRewardedVideoAd(string placementName, IAdMediationDelegate rewardedVideoHandler)
    {
        if(_isInitialized)
        {
            _hasRewardedVideoAdOpened = false;
            _currentPlacement = placementName;
            _currentAdDelegate = rewardedVideoHandler;

            ScreenManager.instance.ShowDialogAsync<ActivityIndicatorDialog>("ActivityIndicatorDialog", true, false, delegate(ActivityIndicatorDialog dialog)
            {
                // The dialog is stored and its auto-close timer started before the SDK is asked to
                // play, so SDK callbacks always find the dialog tracked.
                _activityDialog = dialog;

                _removeActivityIndicatorCoroutine = StartCoroutine(RemoveActivityIndicator());

                // Null or empty placement names use the SDK's default placement.
                if (string.IsNullOrEmpty(placementName))
                {
                    IronSource.Agent.showRewardedVideo();
                }
                else
                {
                    IronSource.Agent.showRewardedVideo(placementName);
                }
            });
        }
    }

    private IEnumerator RemoveActivityIndicator()
    {
        yield return new WaitForSeconds(_removeActivityIndicatorDelay);

        RemoveActivityIndicatorImmediately();
    }

    /// <summary>
    /// Closes the indicator if one was shown and cancels its pending auto-close, so the timer
    /// cannot fire later.
    /// </summary>
    private void RemoveActivityIndicatorImmediately()
    {
        if (_activityDialog != null)
        {
            _activityDialog.Close();
        }

        if (_removeActivityIndicatorCoroutine != null)
        {
            StopCoroutine(_removeActivityIndicatorCoroutine);
            _removeActivityIndicatorCoroutine = null;
        }
    }

    /// <summary>
    /// Called with no argument for success. Stopping the timeout and returning early when no
    /// delegate is set make a second completion for the same request, such as a timeout after a
    /// reward, do nothing.
    /// </summary>
    private void CompleteVideoAd(AdMediationError error = default(AdMediationError))
    {
        StopTimeout();
        RemoveActivityIndicatorImmediately();

        if (_currentAdDelegate == null)
        {
            return;
        }

        // Only an error equal to the default value counts as success; errors built by either
        // constructor differ from it unless description is null and code is 0.
        bool hasError = !error.Equals(default(AdMediationError));

        if (hasError)
        {
            SoltaVex.Core.Debug.LogErrorFormat("Rewarded video show failed: {0}", error.ToString());

            var mentorErrorEvent = new SoltaVex.Services.Mentor.ErrorEvent("AdMediation.CompleteVideoAd", "AdMediation", error.ToString());
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(mentorErrorEvent);
        }
        else
        {
            var placement = IronSource.Agent.getPlacementInfo(_currentPlacement);
            var placementName = placement.getPlacementName();
            if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
            {
                // For placement "Shop" in a time-limited event with ID "e1", the event reports
                // "Shop e1".
                placementName += " " + DataManager.instance.eventData.eventID;
            }
            var mentorAdPlayEvent = new TPBActionEvent("Video Ad Complete", placementName);
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(mentorAdPlayEvent);
        }

        // A reward comes either from a watched ad (no error and the ad opened) or from an error
        // configured as rewardable while a connection exists. Example: a show failure whose code
        // and description are listed as rewarded, while online, rewards with hasError true.
        var adErrors = DataManager.instance.adMediationConfigurationData.adMediationErrorsToReward;
        var isErrorMessageConfiguredToReward = hasError && adErrors.IsErrorMessageRewardable(error);
        var shouldGiveVideoRewardBecauseVideoWasWatched = !hasError;
        shouldGiveVideoRewardBecauseVideoWasWatched &= _hasRewardedVideoAdOpened;
        var shouldGiveVideoRewardBecauseOfAConfiguredError = isErrorMessageConfiguredToReward;
        shouldGiveVideoRewardBecauseOfAConfiguredError &= SoltaVex.Core.ConnectionTester.isConnected;
        var shouldGiveRewardToPlayer = shouldGiveVideoRewardBecauseVideoWasWatched || shouldGiveVideoRewardBecauseOfAConfiguredError;

        // The error dialog appears only when the ad never opened; a timeout after the ad opened
        // and closed shows none.
        var shouldShowErrorDialog = !_hasRewardedVideoAdOpened && hasError;

        if (shouldGiveRewardToPlayer)
        {
            GiveVideoReward(hasError);
        }

        // The credit event is sent for any configured error, even when being offline kept the
        // reward from being given.
        if (isErrorMessageConfiguredToReward)
        {
            var mentorErrorCreditEvent = new TPBActionEvent("Video Ad Error Credit", _currentAdDelegate.Source());
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(mentorErrorCreditEvent);
        }

        if (shouldShowErrorDialog)
        {
            _currentAdDelegate.HandleVideoRewardFailed(error.ToString());
        }

        // Clearing the delegate ends the request; later callbacks for it are ignored.
        _currentAdDelegate = null;
    }

    private void GiveVideoReward(bool hasError)
    {
        if (_currentAdDelegate != null)
        {
            _currentAdDelegate.GiveVideoReward(hasError);
            //save anything that might have been set in LifetimeStats due to the rewarded content
            SoltaVex.GenericStore.GenericStore.instance.SaveAsync(null, SoltaVex.GenericStore.StoreServiceType.Both);
        }
    }

    #region EVENT HANDLERS

    private void OnRewardedVideoAdOpened()
    {
        var mentorAdStartEvent = new TPBActionEvent("Video Ad Start", "IronSource");
        SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(mentorAdStartEvent);

        // Realtime seconds, so the timeout can subtract time already spent in the ad even while
        // the game is paused.
        _openTime = Time.realtimeSinceStartup;
        AudioController.instance.PauseAudio();

        _hasRewardedVideoAdOpened = true;

        if (onVideoStarted != null)
        {
            onVideoStarted();
        }
    }

    /// <summary>
    /// Closing does not complete the request; the reward callback is expected to follow, and the
    /// timeout covers the case where it never does.
    /// </summary>
    private void OnRewardedVideoAdClosed()
    {
        AudioController.instance.UnPauseAudio();

        StartTimeout();
    }

    #region TIMEOUT HANDLER

    private Coroutine _handleTimeoutCoroutine;
    private float _openTime;

    private void StartTimeout()
    {
        _handleTimeoutCoroutine = StartCoroutine(HandleTimeoutRequestCoroutine());
    }

    /// <summary>
    /// Waits failsafeTimeoutMaximumSeconds minus the time since opening, floored at 0. Example:
    /// maximum 10, closed 4 seconds after opening, it waits 6 seconds; closed after 30 seconds, it
    /// waits 0.
    /// </summary>
    private IEnumerator HandleTimeoutRequestCoroutine()
    {
        if(_currentAdDelegate != null)
        {
            var elapsedSecondsOfAd = Time.realtimeSinceStartup - _openTime;
            var secondsToDelay = Mathf.Max(DataManager.instance.adMediationConfigurationData.failsafeTimeoutMaximumSeconds - elapsedSecondsOfAd, 0);
            yield return new WaitForSeconds(secondsToDelay);
            OnTimeout();
        }

        _handleTimeoutCoroutine = null;
    }

    private void StopTimeout()
    {
        if(_handleTimeoutCoroutine != null)
        {
            StopCoroutine(_handleTimeoutCoroutine);
            _handleTimeoutCoroutine = null;
        }
    }

    private void OnTimeout()
    {
        AdMediationError timeoutError = new AdMediationError("Waiting for video ad to complete timed out.");
        CompleteVideoAd(timeoutError);
    }

    #endregion TIMEOUT HANDLER

    /// <summary>
    /// Called when the rewarded video availability has changed.
    /// </summary>
    private void OnRewardedVideoAvailabilityChanged(bool available)
    {
        // Listeners are told of every change immediately; only the abandoned-request check is
        // delayed.
        _isAdAvailable = available;
        if(onVideoAvailabilityChanged != null)
        {
            onVideoAvailabilityChanged(_isAdAvailable);
        }

        _areAdsAvailable = available;
        // The first change starts a 0.5 second check; changes inside that window only update
        // _areAdsAvailable, so the check sees the latest value.
        if (_handleChangeOfAdAvailabilityMidRequestCoroutine == null)
        {
            _handleChangeOfAdAvailabilityMidRequestCoroutine = StartCoroutine(HandleChangeOfAdAvailabilityMidRequest());
        }
    }

    private IEnumerator HandleChangeOfAdAvailabilityMidRequest()
    {
         yield return new WaitForSeconds(0.5f);

        // A request counts as abandoned when ads became unavailable while the indicator and
        // delegate are set but the ad has not opened; the user then gets the no-ads dialog instead
        // of waiting for the indicator timer.
        var wasAdRequested = _activityDialog != null && _currentAdDelegate != null;
        var isShowingAd = _hasRewardedVideoAdOpened;
        var isAdRequestAbandoned = !_areAdsAvailable && wasAdRequested && !isShowingAd;
        if (isAdRequestAbandoned)
        {
            RemoveActivityIndicatorImmediately();
            DialogUtility.ShowNoAdsAvailableDialog();
        }

        _handleChangeOfAdAvailabilityMidRequestCoroutine = null;
    }

    /// <summary>
    /// Invoked when the video ad was rewarded.
    /// </summary>
    private void OnRewardedVideoAdRewarded(IronSourcePlacement placement)
    {
        // A forced timeout takes precedence over a forced debug error.
        if(FORCE_AD_TIMEOUT)
            OnTimeout();
        else if(_FORCE_DEBUG_ERRORS)
            CompleteVideoAd(DEBUG_ERROR);
        else
            CompleteVideoAd();
    }

    private void OnRewardedVideoAdShowFailed(IronSourceError error)
    {
        // The SDK error is copied with its code; a forced debug error replaces it.
        AdMediationError adMediationError = new AdMediationError(error.getDescription(), error.getErrorCode());
        if (_FORCE_DEBUG_ERRORS)
        {
            adMediationError = DEBUG_ERROR;
        }

        CompleteVideoAd(adMediationError);
    }

    #endregion EVENT HANDLERS

    public void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        // The bonus is active when an end time is set (not DateTime.MinValue) and has not passed.
        // Example: end 12:00 UTC and now 11:59 activates it; now 12:01 deactivates it.
        if (UserData.current.adBonusEndTimeUtc != DateTime.MinValue
            && UserData.current.adBonusEndTimeUtc >= TimerService.instance.utcNow)
        {
            DataManager.instance.adBonusData.ActivateAdBonus();
        }
        else
        {
            DataManager.instance.adBonusData.DeactivateAdBonus();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Forwards pause and resume to the SDK.
        IronSource.Agent.onApplicationPause(pause);
    }
}
