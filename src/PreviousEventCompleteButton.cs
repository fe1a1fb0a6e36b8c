/*
 * Sets the collect-previous-rewards label on this button, and logs an error when the text field is
 * not assigned.
 */
using TMPro;
using UnityEngine;

public class PreviousEventCompleteButton : EventButton 
{
    [SerializeField]
    private TextMeshProUGUI _eventCollectPreviousRewardsText = null;
    
    protected override void OnInitialize()
    {
        if (_eventCollectPreviousRewardsText != null)
        {
            // This reads the UI localization settings held by DataManager, not the event's
            // localization settings.
            _eventCollectPreviousRewardsText.text = DataManager.instance.uiLocalizationSettings.collectPreviousRewardsButton;
        }
        else
        {
            Debug.LogError("The text for previous event button is not assigned");
        }
    }
}
