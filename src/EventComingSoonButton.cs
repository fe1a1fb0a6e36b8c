/*
 * Sets the coming-soon button's localized texts, and hides the countdown in favour of a spacer
 * when the time to start is negative.
 */
using TMPro;
using UnityEngine;

public class EventComingSoonButton : EventButton 
{
    [SerializeField]
    private TextMeshProUGUI _eventText = null;
        
    [SerializeField]
    private TextMeshProUGUI _comingSoonText = null;

    [SerializeField]
    private GameObject _countdownTimer = null;

    [SerializeField]
    private GameObject _countdownTimerDisabledSpacer = null;
        
    protected override void OnInitialize()
    {
        if (_eventText != null)
        {
            _eventText.text = UILocalizationSettings.main.eventString;
        }

        if (_comingSoonText != null)
        {
            _comingSoonText.text = UILocalizationSettings.main.comingSoonButtonTitle;
        }

        if(_countdownTimer != null)
        {
            // A negative time to start hides the timer and shows the spacer; otherwise both keep
            // their prefab state.
            if(EventService.main.GetTimeToStart().TotalSeconds < 0)
            {
                _countdownTimer.SetActive(false);
                if(_countdownTimerDisabledSpacer != null)
                {
                    _countdownTimerDisabledSpacer.SetActive(true);
                }
            }
        }
    }
}
