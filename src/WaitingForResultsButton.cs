/*
 * Sets the waiting-for-leaderboard-results title when a text field is assigned.
 */
using TMPro;
using UnityEngine;

public class WaitingForResultsButton : EventButton 
{
    [SerializeField]
    private TextMeshProUGUI _text = null;
        
    protected override void OnInitialize()
    {
        if (_text != null)
        {
            // The title comes from the leaderboard configuration, not from the event localization
            // settings.
            _text.text = DataManager.instance.leaderboardConfigurationData.waitingForLeaderboardResultsButtonTitle;
        }
    }
}
