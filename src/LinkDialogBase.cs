using TMPro;
using UnityEngine;

/// <summary>
/// Base of the device-link dialogs: a title and a content text, filled by each dialog.
/// </summary>
public class LinkDialogBase : DialogBase
{
    [Header("Link Dialog")]
    [SerializeField]
    protected TextMeshProUGUI _title;

    [SerializeField]
    protected TextMeshProUGUI _content;

    /// <summary>
    /// Whether this device runs iOS, for the texts that differ between the platforms.
    /// </summary>
    protected static bool isIOS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }
}
