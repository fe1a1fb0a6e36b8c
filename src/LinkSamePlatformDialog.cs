using TMPro;
using UnityEngine;

/// <summary>
/// Explains how to link a device of the same platform through its game services.
/// </summary>
public class LinkSamePlatformDialog : LinkDialogBase
{
    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    private void Awake()
    {
        _title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
        _content.text = (isIOS ? UILocalizationSettings.main.linkSamePlatformIOSContent : UILocalizationSettings.main.linkSamePlatformAndroidContent).GetLocalized();
        _okButtonText.text = UILocalizationSettings.main.okButton.GetLocalized();
    }
}
