/*
 * Shows the localized event-complete label on this event button.
 */
using TMPro;
using UnityEngine;

public class EventCompleteButton : EventButton 
{
    [SerializeField]
    private TextMeshProUGUI _eventCompleteText = null;
    
    protected override void OnInitialize()
    {
        _eventCompleteText.text = DataManager.instance.eventData.localizationSettings.eventComplete;
    }
}
