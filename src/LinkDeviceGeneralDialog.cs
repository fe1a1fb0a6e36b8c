using TMPro;
using UnityEngine;

/// <summary>
/// A link-device notice whose content the caller sets.
/// </summary>
public class LinkDeviceGeneralDialog : LinkDialogBase
{
    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    private void Awake()
    {
        _title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
        _okButtonText.text = UILocalizationSettings.main.okButton.GetLocalized();
    }

    public void SetContent(string content)
    {
        _content.text = content;
    }
}
