/*
 * Timer that counts down to the current event's end or to its start, in a long or short text
 * layout. It supplies the base TimerDisplay with the remaining time, its text and a completed
 * message for each countdown type. It also sets an Animator pulse flag during the last hour.
 */
using System;
using UnityEngine;
using TMPro;

public class EventTimerDisplay : TimerDisplay
{
	private enum EventTimerType
	{
		ToEventEnd,		//countdown ends are an event end
		ToEventStart 	//countdown ends at an event start
	}

	private enum LayoutType
	{
		Long,
		Short
	}

	[SerializeField] private EventTimerType _countdownType;
	[SerializeField] private LayoutType _layoutType;
	
	private Animator _animator;
	
	protected override void OnEnable()
	{
		_animator = GetComponent<Animator>();
		
		base.OnEnable();
	}

	override protected System.TimeSpan GetRemainingTime()
	{
		// MinValue remains only if the countdown type matches neither branch.
		TimeSpan remainingTime = TimeSpan.MinValue;
		
		if(_countdownType == EventTimerType.ToEventEnd)
		{
			remainingTime = EventService.main.GetTimeRemaining();
		}
		else if(_countdownType == EventTimerType.ToEventStart)
		{
			remainingTime = EventService.main.GetTimeToStart();
		}
		
		return remainingTime;
	}

	override protected string GetRemainingTimeFormatted(System.TimeSpan remainingTime)
	{
		string countdownText = string.Empty;
		
		if(_layoutType == LayoutType.Long)
		{
			countdownText = FormattingUtilities.GetFormattedFriendlyTimeWithSpaces(remainingTime);
		}
		else
		{
			countdownText = FormattingUtilities.GetShortFormattedFriendlyTime(remainingTime);
		}

		return countdownText;
	}

	override protected string GetCompletedMessage()
	{
		string message = string.Empty;
		
		if(_countdownType == EventTimerType.ToEventEnd)
		{
			message = DataManager.instance.eventData.localizationSettings.complete;
		}
		else
		{
			// For a countdown to the start, users above the season requirement get an empty
			// message. Other users see the required season as minimumRequiredSeason plus one, so 3
			// is shown as 4.
			if(DataManager.instance.eventData.IsAboveSeasonRequirement(UserData.current))
			{
				// return empty string
			}
			else
			{
				int seasonRequirement = DataManager.instance.eventData.minimumRequiredSeason + 1;
				message = string.Format(UILocalizationSettings.main.comingSoonSeasonRequirementFormat, seasonRequirement);
			}
		}

		return message;
	}

	override protected void UpdateTimerText()
	{
		if(EventService.main == null)
		{
			return;
		}

		base.UpdateTimerText();
			
		if(_animator != null)
		{
			TimeSpan remainingTime = GetRemainingTime();
			// Pulse is set only when more than zero and under sixty minutes remain. For example,
			// 45 minutes sets it, while 0 seconds or 2 hours clear it.
			_animator.SetBool("Pulse", (remainingTime.TotalMinutes < 60.0 && remainingTime.TotalSeconds > 0));
		}
	}
}
