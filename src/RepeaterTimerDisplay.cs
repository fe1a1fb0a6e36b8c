/*
 * A timer label for repeater characters. In RemainingTime mode it shows the countdown, then zero
 * when done. In TotalTime mode it shows the repeater's total time only as the completed message.
 */
using System;
using UnityEngine;
using SoltaVex.Core;

public class RepeaterTimerDisplay : TimerDisplay 
{
    private enum DisplayType
    {
        TotalTime,
        RemainingTime
    }

    [SerializeField] private DisplayType _displayType;    

    private CharacterData _characterData;
    
    #region Public Methods

    /// <summary>
    /// Sets up the repeater timer display by validating the provided data is Repeater data
    /// </summary>
    /// <param name="characterData">Character data of the instance that will be displayed</param>
    public void Setup(CharacterData characterData) 
    {
        // Non-repeater data is ignored. _characterData then stays null and UpdateTimerText does
        // nothing.
        bool isRepeater = RepeaterUtilities.IsCharacterRepeater( characterData );
        if ( isRepeater )
        {
            _characterData = characterData;
            UpdateTimerText();
        }       
    }

    #endregion

    /// <summary>
    /// Guards the base update, which calls the overrides below, until Setup has accepted repeater
    /// data.
    /// </summary>
    protected override void UpdateTimerText()
    {
        if (_characterData == null)
        {
            return;
        }

        base.UpdateTimerText();
    }

    protected override TimeSpan GetRemainingTime()
    {
        // In TotalTime mode this returns TimeSpan.MinValue, so the base class sees no remaining
        // countdown.
        TimeSpan timeSpan = TimeSpan.MinValue;

        if (_displayType == DisplayType.RemainingTime)
        {
            timeSpan = RepeaterUtilities.GetRepeaterRemainingTime(_characterData, UserData.current.contentMode);
        }

        return timeSpan;
    }

    /// <summary>
    /// Returns an empty string in TotalTime mode, leaving the completed message as the only text
    /// that mode produces.
    /// </summary>
    protected override string GetRemainingTimeFormatted(TimeSpan remainingTime)
    {
        string formattedTime = string.Empty;

        if (_displayType == DisplayType.RemainingTime)
        {
            formattedTime = FormattingUtilities.GetFormattedFriendlyTimeWithSpacesAndLeadingZeros( remainingTime );
        }

        return formattedTime;
    }
    
    /// <summary>
    /// RemainingTime mode shows a zero duration once finished. TotalTime mode shows the repeater's
    /// total time for the current content mode.
    /// </summary>
    protected override string GetCompletedMessage()
    {
        string formattedTime = string.Empty;
        if (_displayType == DisplayType.RemainingTime)
        {
            TimeSpan timeSpan = TimeSpan.Zero;
            formattedTime = FormattingUtilities.GetFormattedFriendlyTimeWithSpacesAndLeadingZeros(timeSpan);
        }
        else if (_displayType == DisplayType.TotalTime)
        {
            var timeSpan = RepeaterUtilities.GetRepeaterTotalTime(_characterData, UserData.current.contentMode);
            formattedTime = FormattingUtilities.GetFormattedFriendlyTimeWithSpacesAndLeadingZeros(timeSpan);
        }

        return formattedTime;
    }
}
