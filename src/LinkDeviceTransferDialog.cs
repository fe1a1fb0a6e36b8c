using TMPro;
using UnityEngine;

/// <summary>
/// A concrete link dialog implementing for when 2 conflicting devices are discovered and the user needs to pick 1.
/// This dialog has 2 options and exposes events when either button is pressed.
/// </summary>
public class LinkDeviceTransferDialog : LinkDialogBase
{
    public System.Action onOldDeviceChoiceSelected;
    public System.Action onNewDeviceChoiceSelected;

    [SerializeField]
    private TextMeshProUGUI _oldDeviceChoiceButtonText = null;

    [SerializeField]
    private TextMeshProUGUI _newDeviceChoiceButtonText = null;

    /// <summary>
    /// Texts are set once in Awake, so language changes while the dialog exists are not reflected.
    /// </summary>
    private void Awake()
    {
        _title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
        _content.text = UILocalizationSettings.main.linkDeviceTransferDialogContent.GetLocalized();
        _oldDeviceChoiceButtonText.text = UILocalizationSettings.main.linkDeviceDialogOldDeviceButton.GetLocalized();
        _newDeviceChoiceButtonText.text = UILocalizationSettings.main.linkDeviceDialogNewDeviceButton.GetLocalized();
    }

    /// <summary>
    /// Wired to the button in the inspector; with no subscriber the press does nothing and the
    /// dialog stays open.
    /// </summary>
    public void HandleOldDevicePressed()
    {
        if (onOldDeviceChoiceSelected != null)
            onOldDeviceChoiceSelected();
    }

    public void HandleNewDevicePressed()
    {
        if (onNewDeviceChoiceSelected != null)
            onNewDeviceChoiceSelected();
    }
}
