using TMPro;
using UnityEngine;

/// <summary>
/// Tells the player the device is linked; the game restarts once it closes.
/// </summary>
public class LinkDeviceSuccessDialog : LinkDialogBase
{
    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    private void Awake()
    {
        _title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
        _content.text = UILocalizationSettings.main.linkDeviceSuccessfulContent.GetLocalized();
        _okButtonText.text = UILocalizationSettings.main.okButton.GetLocalized();
    }
}
