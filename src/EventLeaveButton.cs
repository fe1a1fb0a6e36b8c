/*
 * Sets this event button's label to the localized back-to-main-park text.
 */
using TMPro;
using UnityEngine;

public class EventLeaveButton : EventButton 
{
    [SerializeField]
    private TextMeshProUGUI _backToParkText = null;
    
    protected override void OnInitialize()
    {
        _backToParkText.text = DataManager.instance.eventData.localizationSettings.backToMainPark;
    }
}
