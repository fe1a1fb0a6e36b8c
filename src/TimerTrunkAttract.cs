/*
 * Shows a map-screen prompt for the free timer crate once it is ready, and sends the player to the
 * store's timer trunk list when pressed. Start waits for DataManager to initialize, then hooks
 * screen transitions, free-crate collection and content changes. Each of these re-evaluates
 * visibility through TryActivate. While the crate is not ready, a TimerService trigger is
 * scheduled for the remaining time, and its callback re-evaluates visibility again.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Mentor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Monitors a timer and attracts the player to purchase a timer crate.
/// </summary>
public class TimerTrunkAttract : MonoBehaviour
{
    #region Editor
    [SerializeField]
    GameObject _container;
    [SerializeField]
    float _storeScrollDelay = 0.1f;
    #endregion

    //Private
    TimerService.TimerEventRequest _crateReadyTrigger;

    /// <summary>
    /// Start monitoring. Ensure the DataManager is initialized before starting.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitWhile(() => DataManager.instance == null || DataManager.instance.isInitialized == false);
        ScreenManager.instance.onScreenTransitionFinished += OnScreenTransitionFinished;
        UserData.current.onFreeCrateCollected += OnFreeCrateCollected;
        UserData.current.onContentChanged += OnContentChangedHandler;
        TryActivate(ScreenManager.instance.currentScreenID);
    }

    void OnDestroy()
    {
        if (ScreenManager.instance != null)
        {
            ScreenManager.instance.onScreenTransitionFinished -= OnScreenTransitionFinished;
        }
        if(UserData.current != null)
        {
            UserData.current.onFreeCrateCollected -= OnFreeCrateCollected;
            UserData.current.onContentChanged -= OnContentChangedHandler;
        }
    }

    /// <summary>
    /// Button has been clicked. Change screens.
    /// </summary>
    public void OnButtonClicked()
    {
        if(ScreenManager.instance.isLoadingAsyncDialog == false)
        {
            ScreenManager.instance.ShowScreen(ScreenID.Store);
            ScreenManager.instance.storeScreen.ScrollToTrunkList(_storeScrollDelay, CrateType.Timer);
        }
    }

    private void TryActivate(ScreenID currentScreen)
    {
        if(currentScreen == ScreenID.Map)
        {
            bool shouldShow = true;
            if (UserData.current.contentMode == UserData.Content.Permanent)
            {
                // In Permanent mode the prompt can appear only once lastCrateCollectTime holds a
                // value other than DateTime.MinValue.
                shouldShow = UserData.current.lastCrateCollectTime != DateTime.MinValue;
            }
            else
            {
                //This is timed content.
                //These restrictions are waived.
            }

            if (shouldShow)
            {
                TimeSpan timeUntilFreeCrate = UserData.current.timeUntilFreeCrate;
                // Zero or negative remaining time counts as ready. For example, with 90 seconds
                // left the prompt is hidden and a trigger is scheduled at now plus 90 seconds.
                if (timeUntilFreeCrate.TotalSeconds <= 0)
                {
                    Activate();
                }
                else
                {
                    Deactivate();

                    if (_crateReadyTrigger == null)
                    {
                        RegisterTrigger(timeUntilFreeCrate);
                    }
                }
            }
            else
            {
                Deactivate();
            }
        }
        else
        {
            Deactivate();
        }
    }

    void Activate()
    {
        _container.SetActive(true);
    }

    void Deactivate()
    {
        _container.SetActive(false);
    }

    /// <summary>
    /// Exceptions are logged here so that a failure does not escape the content-change event.
    /// </summary>
    void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        try
        {
            TryActivate(ScreenManager.instance.currentScreenID);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("TimerTrunkAttract.OnContentChangedHandler:\n" + ex.ToString());
        }
    }

    void OnFreeCrateCollected()
    { 
        Deactivate();
        // Collecting a crate restarts the wait, so a trigger is scheduled for the new remaining
        // time.
        RegisterTrigger(UserData.current.timeUntilFreeCrate);
    }

    void OnFreeCrateReady()
    {
        // This is cleared first so that the next TryActivate can schedule a new trigger.
        _crateReadyTrigger = null;
        // The component may have been destroyed while the trigger was pending.
        if (this == null)
        {
            return;
        }
        // The screen may have changed since the trigger was scheduled, so visibility is re-checked
        // rather than forced on.
        TryActivate(ScreenManager.instance.currentScreenID);
    }

    void OnScreenTransitionFinished(ScreenID previousScreenID, ScreenID currentScreenID)
    {
        TryActivate(currentScreenID);
    }

    void RegisterTrigger(TimeSpan timeToCrate)
    {
        DateTime currentTime = TimerService.instance.now;
        // The trigger spans from TimerService's current time to that time plus the remaining wait,
        // and the id labels the request.
        _crateReadyTrigger = TimerService.instance.CreateTrigger(currentTime, currentTime.Add(timeToCrate), OnFreeCrateReady);
        _crateReadyTrigger.id = "TRUNK ATTRACT CRATE READY";
    }
}
