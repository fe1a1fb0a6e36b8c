using System;

using UnityEngine;

using SoltaVex.Services.Localization;

/// <summary>
/// Data holder for the ad bonus, which is granted for a limited time
/// after the player watches a video ad
/// </summary>
[CreateAssetMenu(menuName = "Data/Ad Bonus Data")]
public class AdBonusData : ScriptableObject
{
    #region Inspectable Fields

    [SerializeField]
    private EconomyVariable _adBonus = null;

    [SerializeField]
    private EconomyModifier _adBonusModifier = null;

    [SerializeField]
    private LocalizableString _adBonusDisplay = null;

    #endregion
    #region Private Fields

    private TimerService.TimerEventRequest _timerRequest = null;

    #endregion

    #region Properties

    public string adBonusDisplay
    {
        get { return (string)_adBonusDisplay; }
    }

    /// <summary>
    /// Selects whose progress data DeactivateAdBonus clears the end time on.
    /// </summary>
    public UserData.Content contentMode { get; set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Indicates if the ad bonus is currently active
    /// </summary>
    /// <returns></returns>
    public bool IsBonusActive()
    {
        if (_timerRequest == null)
        {
            return false;
        }

        // eventReady means the timer has fired. The bonus counts as active only while a request
        // exists and has not fired yet.
        return !_timerRequest.eventReady;
    }

    /// <summary>
    /// Returns the current active bonus time request
    /// </summary>
    /// <returns></returns>
    public TimerService.TimerEventRequest GetTimerRequest()
    {
        return _timerRequest;
    }

    /// <summary>
    /// Returns the singular bonus value, which you have when you watch a single ad.
    /// This does not consider the number of ads you have bonused already.
    /// </summary>
    /// <returns></returns>
    public double GetBaseBonusValue()
    {
        // The percentage sits in the initial unevaluated value of the variable
        return _adBonus.baseValue.storedValue;
    }

    /// <summary>
    /// Returns the time remaining for the active ad bonus
    /// </summary>
    /// <returns></returns>
    public TimeSpan GetRemainingTime()
    {
        // Check if we have a bonus running and return the time remaining
        DateTime curTime = TimerService.instance.utcNow;
        DateTime endTime = UserData.current.adBonusEndTimeUtc;
        // DateTime.MinValue marks that no bonus is stored. Example: an end time of 10:30:00 at
        // 10:00:00 gives 30 minutes. After the end time has passed the result is negative.
        TimeSpan remainingTime = (endTime != DateTime.MinValue) ? endTime - curTime : TimeSpan.Zero;

        return remainingTime;
    }

    /// <summary>
    /// Returns the time remaining for the active ad bonus in seconds
    /// </summary>
    /// <returns></returns>
    public double GetBonusDuration()
    {
        // Zero when no end time is stored, and negative once the end time has passed.
        return GetRemainingTime().TotalSeconds;
    }

    /// <summary>
    /// Returns a percentage expressed as a string
    /// </summary>
    /// <returns></returns>
    public string GetBonusText()
    {
        // Evaluate the percentage that we should use for the bonus and return it
        double percentage = _adBonus.Evaluate();
        return _adBonusModifier.FormatString(percentage);
    }

    /// <summary>
    /// Retrieves the current ad bonus
    /// </summary>
    /// <returns></returns>
    public EconomyModifier GetBonusModifier()
    {
        return _adBonusModifier;
    }

    /// <summary>
    /// Triggers the activation of the ad bonus
    /// </summary>
    public void ActivateAdBonus()
    {
        // Activate the modifier if the time has arrived
        if( IsBonusActive() == false)
        {
            // The modifier is activated only when no bonus is running. Extending a running bonus
            // just moves the timer's end.
            _adBonusModifier.Activate(null);
        }
        
        // Both times passed to the trigger are local, since the stored UTC end time is converted
        // below.
        DateTime currentTime = TimerService.instance.now;
        DateTime endTime = UserData.current.adBonusEndTimeUtc.ToLocalTime();

        // Reusing the request keeps a single trigger per bonus that is amended, instead of a
        // second one stacking up.
        if (_timerRequest != null)
        {
            TimerService.instance.AmendTrigger(_timerRequest, currentTime, endTime, DeactivateAdBonus);
        }
        else
        {
            _timerRequest = TimerService.instance.CreateTrigger(currentTime, endTime, DeactivateAdBonus);
            _timerRequest.id = "ACTIVATE AD BONUS";
        }

        // Schedule a local notification for when the bonus expires if we are allowed to
        if (UserData.current.notificationState.permissionRequested == true)
        {
            // Convert.ToInt64 rounds to the nearest whole second, so 3599.6 seconds becomes 3600.
            Int64 duration = Convert.ToInt64(GetBonusDuration());
            LocalNotificationService.instance.ScheduleNotification("VideoAd", duration);
        }

        if (BaseGameController.instance != null)
        {
            // Force update the bonuses so the multipliers are updated correctly
            BaseGameController.instance.user.userData.HandleGlobalBonusChanged();
        }
    }

    /// <summary>
    /// Triggers the end of the ad bonus and deletes associated data
    /// </summary>
    public void DeactivateAdBonus()
    {
        // Deactivate the modifier for the bonus since the time has lapsed
        _adBonusModifier.Deactivate();

        // Reset the request too
        _timerRequest = null;

        // Delete the cached end time
        UserData.current.GetUserProgressDataFromContent(contentMode).adBonusEndTimeUtc = DateTime.MinValue;

        // Force update the bonuses so the multipliers are updated correctly
        if (UserData.current != null)
        {
            UserData.current.HandleGlobalBonusChanged();
        }

    }

    /// <summary>
    /// Updates the time left on the user's ad bonus as if the app had been running during that time
    /// </summary>
    /// <param name="seconds"></param>
    public void AdBonusSimulateTime(int seconds)
    {
        // Does nothing when no bonus end time is stored.
        if (UserData.current.adBonusEndTimeUtc != DateTime.MinValue)
        {
            DateTime currentTime = TimerService.instance.utcNow;
            // Moves the end earlier by the simulated time. For example, 600 seconds on a bonus
            // ending in 30 minutes leaves 20 minutes.
            DateTime endTime = UserData.current.adBonusEndTimeUtc.AddSeconds(-seconds);

            UserData.current.adBonusEndTimeUtc = endTime;

            TimerService.instance.AmendTrigger(_timerRequest, currentTime, endTime, DeactivateAdBonus);
        }
    }

    #endregion
}
