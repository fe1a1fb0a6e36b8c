/*
 * Sets the localized title, prompt and button labels in Awake and turns each button press into its
 * event. It does not close itself, so whoever listens handles the next step.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// First step of linking a device: the player says whether the other device runs the same
/// platform as this one or another.
/// </summary>
public class LinkDevicePlatformDialog : LinkDialogBase
{
    public event Action onSamePlatformChoiceSelected;
    public event Action onAnotherPlatformChoiceSelected;

    [SerializeField]
    private TextMeshProUGUI _samePlatformButtonText;

    [SerializeField]
    private TextMeshProUGUI _anotherPlatformButtonText;

    private void Awake()
    {
        _title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
        _content.text = UILocalizationSettings.main.linkDeviceDialogChoosePlatformContent.GetLocalized();
        // isIOS picks the iOS or Android label, so the same-platform button names this device's
        // platform.
        _samePlatformButtonText.text = (isIOS ? UILocalizationSettings.main.linkDeviceDialogIOSDeviceType : UILocalizationSettings.main.linkDeviceDialogAndroidDeviceType).GetLocalized();
        _anotherPlatformButtonText.text = UILocalizationSettings.main.linkDeviceDialogOtherDeviceType.GetLocalized();
    }

    public void OnSamePlatformButtonPressedHandler()
    {
        if (onSamePlatformChoiceSelected != null)
        {
            onSamePlatformChoiceSelected();
        }
    }

    public void OnAnotherPlatformButtonPressedHandler()
    {
        if (onAnotherPlatformChoiceSelected != null)
        {
            onAnotherPlatformChoiceSelected();
        }
    }
}
