/*
 * Shows the remote and local saves side by side, each filled through the shared SetDetails, and
 * turns the three choices into events. Every choice raises its event first and then closes the
 * dialog. The back button counts as cancel.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Linking a device of the same platform found a save on both sides: the player keeps the remote
/// one, keeps this device's one, or cancels.
/// </summary>
public class LinkDeviceSamePlatformConfirmationDialog : LinkDialogBase
{
    public event Action onRemoteSelected;
    public event Action onLocalSelected;
    public event Action onCanceled;

    [Header("Remote data")]
    [SerializeField]
    private TextMeshProUGUI _remoteSeasonText;
    [SerializeField]
    private TextMeshProUGUI _remoteLastSaveText;
    [SerializeField]
    private TextMeshProUGUI _remoteHashcoinAmount;
    [SerializeField]
    private TextMeshProUGUI _remoteLiquorAmount;

    [Header("Local data")]
    [SerializeField]
    private TextMeshProUGUI _localSeasonText;
    [SerializeField]
    private TextMeshProUGUI _localLastSaveText;
    [SerializeField]
    private TextMeshProUGUI _localHashcoinAmount;
    [SerializeField]
    private TextMeshProUGUI _localLiquorAmount;

    private void Awake()
    {
        _title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
        // The body text depends on this device's platform through isIOS.
        _content.text = (isIOS ? UILocalizationSettings.main.linkDeviceConfirmationIOSDialogContent : UILocalizationSettings.main.linkDeviceConfirmationAndroidDialogContent).GetLocalized();
    }

    public void SetRemoteContentDetails(string seasonLabel, string lastSave, int hashcoinAmount, int liquorAmount)
    {
        SetDetails(_remoteSeasonText, _remoteLastSaveText, _remoteHashcoinAmount, _remoteLiquorAmount, seasonLabel, lastSave, hashcoinAmount, liquorAmount);
    }

    public void SetLocalContentDetails(string seasonLabel, string lastSave, int hashcoinAmount, int liquorAmount)
    {
        SetDetails(_localSeasonText, _localLastSaveText, _localHashcoinAmount, _localLiquorAmount, seasonLabel, lastSave, hashcoinAmount, liquorAmount);
    }

    /// <summary>
    /// A negative amount means the balance is unknown and is shown as "?".
    /// </summary>
    private static void SetDetails(TextMeshProUGUI seasonText, TextMeshProUGUI lastSaveText, TextMeshProUGUI hashcoinText, TextMeshProUGUI liquorText, string seasonLabel, string lastSave, int hashcoinAmount, int liquorAmount)
    {
        seasonText.text = seasonLabel;
        lastSaveText.text = lastSave;
        // Example: -1 shows "?", 0 shows "0" and 250 shows "250".
        hashcoinText.text = hashcoinAmount >= 0 ? hashcoinAmount.ToString() : "?";
        liquorText.text = liquorAmount >= 0 ? liquorAmount.ToString() : "?";
    }

    public void OnRemoteButtonPressedHandler()
    {
        if (onRemoteSelected != null)
        {
            onRemoteSelected();
        }
        // Close runs after the listeners, so they still see the dialog open.
        Close();
    }

    public void OnLocalButtonPressedHandler()
    {
        if (onLocalSelected != null)
        {
            onLocalSelected();
        }
        Close();
    }

    public void OnCancelButtonPressedHandler()
    {
        if (onCanceled != null)
        {
            onCanceled();
        }
        Close();
    }

    protected override void HandleBackButtonPressed()
    {
        // Back goes through the cancel path, so onCanceled listeners fire and the dialog closes,
        // as if Cancel had been pressed.
        OnCancelButtonPressedHandler();
    }
}
