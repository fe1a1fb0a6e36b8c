/*
 * Asks the user to confirm quitting: Initialize sets localized button, title and body texts and
 * lets Escape work even during plot points after the default delay, and the confirm handler quits
 * the application.
 */
using UnityEngine;

public class ExitConfirmDialog : DialogBase
{
    [SerializeField]
    private TMPro.TextMeshProUGUI _titleText;

    [SerializeField]
    private TMPro.TextMeshProUGUI _contentText;

    [SerializeField]
    private TMPro.TextMeshProUGUI _confirmButtonText;

    [SerializeField]
    private TMPro.TextMeshProUGUI _nopeButtonText;

    public void Initialize()
    {
        _nopeButtonText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsCancel.GetLocalized();
        _confirmButtonText.text = DataManager.instance.uiLocalizationSettings.confirmExitYup.GetLocalized();
        _titleText.text = DataManager.instance.uiLocalizationSettings.confirmExitTitle.GetLocalized();
        _contentText.text = DataManager.instance.uiLocalizationSettings.confirmExitContentText.GetLocalized();
        // Lets this dialog be dismissed with Escape while a plot point is showing, once the
        // default delay has passed.
        AllowBackButtonDuringPlotPoints();
    }

    public void HandleExitConfirmPress()
    {
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
	}
}
