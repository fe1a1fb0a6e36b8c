/*
 * Helpers that open common dialogs; ShowNoAdsAvailableDialog loads a BasicDialog asynchronously
 * and, in the callback, fills it with the localized title, body and OK label for the case where no
 * video ad is available.
 */
using SoltaVex;

/// <summary>
/// Central location for creating often used dialogs
/// </summary>
public class DialogUtility
{
    public static void ShowNoAdsAvailableDialog()
    {
        ScreenManager.instance.ShowDialogAsync<BasicDialog>(
            "BasicDialog",
            true,
            false,
            dialog => { dialog.Initialize(UILocalizationSettings.main.videoAdsNoAdsAvailableTitle.GetLocalized(),
                UILocalizationSettings.main.videoAdsNoAdsAvailableContent.GetLocalized(),
                UILocalizationSettings.main.okButton.GetLocalized()); }
        );
    }
}
