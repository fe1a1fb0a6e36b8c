/*
 * Holds the share feature texts and a failure timeout. embeddedMessage builds the share message by
 * putting the localized URL text into the localized format string.
 */
using SoltaVex.Services.Localization;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Share")]
public class ShareConfigurationData : ScriptableObject
{
    [SerializeField]
    [Tooltip("Write message and place {0} where you want to insert the embedded url. (Including the curly braces {})")]
    private LocalizableString _embeddedMessageFormat;
    [SerializeField] private LocalizableString _embeddedUrl;
    [SerializeField] private LocalizableString _shareDialogTitle;
    [SerializeField] private LocalizableString _shareDialogMessage;

    [SerializeField]
    [Tooltip("Timeout to renable buttons if taking screenshot or showing dialog fail")]
    private float _shareFailedTimeout = 5;

    public string embeddedMessage
    {
        get
        {
            // Example: a format of "Try it: {0}" and URL text "U" yield "Try it: U". A placeholder
            // such as {1}, or a stray brace, makes string.Format throw a FormatException.
            return string.Format(_embeddedMessageFormat.GetLocalized(), _embeddedUrl.GetLocalized());
        }
    }

    public string shareDialogTitle
    {
        get
        {
            return _shareDialogTitle.GetLocalized();
        }
    }

    public string shareDialogMessage
    {
        get
        {
            return _shareDialogMessage.GetLocalized();
        }
    }

    /// <summary>
    /// Default of 5 seconds. No minimum is applied when it is read.
    /// </summary>
    public float shareFailedTimeout { get { return _shareFailedTimeout; } }
}
