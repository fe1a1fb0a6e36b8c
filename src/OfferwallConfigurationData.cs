/*
 * Holds the settings for the offerwall credits-received dialog: three localizable texts and a
 * polling interval.
 */
using SoltaVex.Services.Localization;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Offerwall")]
public class OfferwallConfigurationData : ScriptableObject
{
    [SerializeField] private LocalizableString _creditsReceivedDialogHeader;
    [SerializeField] private LocalizableString _creditsReceivedDialogContent;
    [SerializeField] private LocalizableString _creditsReceivedDialogButton;

    [Header("Settings")]
    [SerializeField] private float _creditPollIntervalSeconds = 5;

    /// <summary>
    /// Never below 5 seconds. For example, a serialized 2 yields 5 and a serialized 8 yields 8.
    /// </summary>
    public float creditPollIntervalSeconds { get { return Mathf.Max(5, _creditPollIntervalSeconds); } }

    /// <summary>
    /// These are returned as LocalizableString, not resolved strings, so callers must localize
    /// them.
    /// </summary>
    public LocalizableString creditsReceivedDialogHeader { get { return _creditsReceivedDialogHeader; } }
    public LocalizableString creditsReceivedDialogContent { get { return _creditsReceivedDialogContent; } }
    public LocalizableString creditsReceivedDialogButton { get { return _creditsReceivedDialogButton; } }
}
