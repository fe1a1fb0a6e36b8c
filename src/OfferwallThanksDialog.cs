/*
 * Thanks the player after the offerwall; Setup fills the title, body and OK button labels from the
 * localization settings.
 */
using SoltaVex;
using TMPro;

public class OfferwallThanksDialog : DialogBase
{
    [UnityEngine.SerializeField]
    TextMeshProUGUI _titleText;

    [UnityEngine.SerializeField]
    TextMeshProUGUI _contentText;

    [UnityEngine.SerializeField]
    TextMeshProUGUI _okButtonText;

    /// <summary>
    /// The labels keep their prefab text until this is called.
    /// </summary>
    public void Setup()
    {
        _titleText.text = (string)DataManager.instance.uiLocalizationSettings.offerwallThanksDialogTitle;
        _contentText.text = (string)DataManager.instance.uiLocalizationSettings.offerwalThanksDialogContent;
        _okButtonText.text = (string)DataManager.instance.uiLocalizationSettings.offerwalThanksDialogOkButton;
    }
}
