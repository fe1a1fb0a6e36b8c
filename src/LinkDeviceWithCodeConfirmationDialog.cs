using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A concrete link dialog derived class implementing funcitonality for the link with code confirmation dialog.
/// This dialog has a list of remote properties displayed with an ok/cancel button combo and exposes events when either are pressed.
/// </summary>
public class LinkDeviceWithCodeConfirmationDialog : LinkDialogBase
{
    public event System.Action onCanceled;
    public event System.Action<string> onConfirmed;

    [Header("Buttons")]
    [SerializeField]
    private Button _okButton = null;

    [Header("Buttons labels")]
    [SerializeField]
    private TextMeshProUGUI _okButtonText = null;

    [SerializeField]
    private TextMeshProUGUI _cancelButtonText = null;

    [Header("Remote data")]
    [SerializeField]
    private TextMeshProUGUI _remoteSeasonText = null;

    [SerializeField]
    private TextMeshProUGUI _remoteLastSaveText = null;

    [SerializeField]
    private TextMeshProUGUI _remoteHashcoinAmount = null;

    [SerializeField]
    private TextMeshProUGUI _remoteLiquorAmount = null;

    /// <summary>
    /// Stays empty until SetRemoteContentDetails runs; the ok button is disabled until then so an
    /// empty code cannot be confirmed.
    /// </summary>
    private string _linkCode = string.Empty;

    private void Awake()
    {
        // If localization settings are missing, all labels keep their prefab text and the ok
        // button keeps its prefab interactable state.
        if (UILocalizationSettings.main != null)
        {
            _title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
            _content.text = UILocalizationSettings.main.linkDeviceWithCodeConfirmationDialogContent.GetLocalized();
            _okButtonText.text = UILocalizationSettings.main.linkDeviceWithCodeOkButtonLabel.GetLocalized();
            _cancelButtonText.text = UILocalizationSettings.main.cancelButton.GetLocalized();
            _remoteSeasonText.text = "Season ??";
            _remoteLastSaveText.text = string.Empty;
            _remoteHashcoinAmount.text = "?";
            _remoteLiquorAmount.text = "?";
            _okButton.interactable = false;
        }
    }

    /// <summary>
    /// Update and display the remote content details. Also enables the ok action button.
    /// </summary>
    /// <param name="linkCode">The link code for the remote content.</param>
    /// <param name="seasonLabel">The season for the latest save of the remote content.</param>
    /// <param name="lastSave">The last save data and time for the remote content.</param>
    /// <param name="hashcoinAmount">The remote hashcoin balance.</param>
    /// <param name="liquorAmount">The remote liquor balance.</param>
    public void SetRemoteContentDetails(string linkCode, string seasonLabel, string lastSave, int hashcoinAmount, int liquorAmount)
    {
        _linkCode = linkCode;
        _remoteSeasonText.text = seasonLabel;
        _remoteLastSaveText.text = lastSave;
        // A negative amount means the balance is unknown and is shown as "?".
        _remoteHashcoinAmount.text = hashcoinAmount >= 0 ? hashcoinAmount.ToString() : "?";
        _remoteLiquorAmount.text = liquorAmount >= 0 ? liquorAmount.ToString() : "?";
        _okButton.interactable = true;        
    }

    public void OnCancelButtonPressedHandler()
    {
        if (onCanceled != null)
            onCanceled();

        Close();
    }

    /// <summary>
    /// Subscribers are notified before Close so they receive the code while the dialog still
    /// exists.
    /// </summary>
    public void OnOkButtonPressedHandler()
    {
        if (onConfirmed != null)
            onConfirmed(_linkCode);

        Close();
    }
}
