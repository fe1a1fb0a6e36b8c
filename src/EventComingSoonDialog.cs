/*
 * Fills the coming-soon popup with localized title and button texts.
 */
using TMPro;
using UnityEngine;

public class EventComingSoonDialog : DialogBase 
{
    [SerializeField]
    private TextMeshProUGUI _titleText = null;
        
    [SerializeField]
    private TextMeshProUGUI _contentText = null;
        
    [SerializeField]
    private TextMeshProUGUI _buttonText = null;

    public void Initialize()
    {
        var uiLocalizationSettings = UILocalizationSettings.main;

        _titleText.text = uiLocalizationSettings.comingSoonPopupTitle;
        // The body shows the teaser message currently active in EventService.
        _contentText.text = EventService.main.activeTeaserMessage;
        _buttonText.text = uiLocalizationSettings.gotIt;
            
    }
}
