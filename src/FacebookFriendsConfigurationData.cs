/*
 * Holds the editor-set text, numbers and sprite used by the Facebook friends features, plus the
 * liquor bonus arithmetic. Many getters call `GetLocalized` on each read and return a string,
 * while others hand back the `LocalizableString` for the caller to format. The liquor bonus reads
 * two pieces of shared state from `UserData.current`. The content mode chooses which of two
 * `FacebookLiquorBonusConfig` values applies, and the connect state supplies the friend count.
 * That count is capped by the chosen config and then converted into whole liquor.
 */
using System;
using SoltaVex.Services.Localization;
using UnityEngine;

/// <summary>
/// Value type with two serialized settings: a cap on counted friends and the liquor granted per
/// friend.
/// </summary>
[Serializable]
public struct FacebookLiquorBonusConfig
{
    /// <summary>
    /// Upper bound on how many friends count toward the bonus; friends beyond it add nothing.
    /// </summary>
    [SerializeField] private int _maxFriendCount;

    /// <summary>
    /// Liquor per counted friend; fractional values are allowed because `liquorBonus` rounds the
    /// product up.
    /// </summary>
    [SerializeField] private float _friendCountToLiquorConversionRate;
    public int maxFriendCount { get { return _maxFriendCount; } }
    public float friendCountToLiquorConversionRate { get { return _friendCountToLiquorConversionRate; } }

    /// <summary>
    /// Equality delegates to the struct's `Equals`, which for a value type without an override
    /// compares both fields, so two configs are equal when cap and rate both match.
    /// </summary>
    public static bool operator ==(FacebookLiquorBonusConfig op1, FacebookLiquorBonusConfig op2)
    {
        return op1.Equals(op2);
    }

    /// <summary>
    /// Defined as the exact negation of `==`, so the two operators can never disagree.
    /// </summary>
    public static bool operator !=(FacebookLiquorBonusConfig op1, FacebookLiquorBonusConfig op2)
    {
        return !op1.Equals(op2);
    }
}

/// <summary>
/// Only one asset of this type is read by this code; it is created through the Settings menu.
/// </summary>
[CreateAssetMenu(menuName = "Settings/Facebook Friends")]
public class FacebookFriendsConfigurationData : ScriptableObject
{
    #region Message Dialog Properties
    [SerializeField] private string _facebookInviteURL = "https://fb.me/YOUR_APP_LINK_ID";
    [SerializeField] private string _facebookInviteImageURL;

    [Header("Connection Lost")]
    [SerializeField] private LocalizableString _noConnectionTitle;
    [SerializeField] private LocalizableString _noConnectionBody;

    [Header("Facebook Unavailable")]
    [SerializeField] private LocalizableString _facebookNotAvailableTitle;
    [SerializeField] private LocalizableString _facebookNotAvailableBody;

    [Header("Leaderboard Prompt Dialog")]
    [SerializeField] private LocalizableString _facebookPromptDialogTitle;
    [SerializeField] private LocalizableString _facebookPromptDialogMessage;

    [Header("Connect to Facebook Credit Offer")]
    [SerializeField] private int _connectCreditAmount = 5;
    [SerializeField] private LocalizableString _connectCreditTitle;
    /// <summary>
    /// Fetched localized through `connectCreditFormat`, so the caller inserts the amount into the
    /// returned string.
    /// </summary>
    [SerializeField] private LocalizableString _connectCreditFormat;

    [Header("Facebook Credit Received Dialog")]
    [SerializeField] private LocalizableString _creditReceivedDialogMessageFormat;

    [Header("Liquor Bonus Config")]
    [SerializeField] private FacebookLiquorBonusConfig _facebookLiquorBonusConfig;
    /// <summary>
    /// Applies in every content mode other than permanent, as chosen by `liquorBonusConfig`.
    /// </summary>
    [SerializeField] private FacebookLiquorBonusConfig _facebookEventLiquorBonusConfig;

    [Header("Liquor Bonus Display")]
    [SerializeField] private Sprite _mainGameLiquorSprite;
    [SerializeField] private LocalizableString _liquorBonusTitle;
    [SerializeField] private LocalizableString _liquorBonusDescription;
    [SerializeField] private LocalizableString _liquorBonusFormat;

    [Header("Liquor Bonus Info")]
    [SerializeField] private LocalizableString _liquorBonusInfoTitle;
    [SerializeField] private LocalizableString _liquorBonusInfoDescription;
    [SerializeField] private LocalizableString _liquorBonusEventInfoDescription;

    [Header("Friends List Button")]
    [SerializeField] private LocalizableString _friendsListButtonFormat;
    [SerializeField] private LocalizableString _friendsListLoginButton;
    [SerializeField] private LocalizableString _friendsListLogoutButton;

    [Header("Friends List Dialog")]
    [SerializeField] private LocalizableString _friendsListEventTitle;
    [SerializeField] private LocalizableString _friendsListEventResults;
    [SerializeField] private LocalizableString _friendsListEmptyDescription;
    [SerializeField] private LocalizableString _friendsListSeasonFormat;
    [SerializeField] private LocalizableString _friendsPanelLoading;

    [Header("Logout Dialog")]
    [SerializeField] private LocalizableString _logoutDialogTitle;
    [SerializeField] private LocalizableString _logoutDialogContent;

    [Header("Permission Errors")]
    [SerializeField] private LocalizableString _permissionMissingTitle;
    [SerializeField] private LocalizableString _profilePermissionMissingDescription;
    [SerializeField] private LocalizableString _friendsPermissionMissingDescription;
    [SerializeField] private LocalizableString _permissionMissingYesButton;
    [SerializeField] private LocalizableString _permissionMissingNoButton;

    [Header("Facebook Errors")]
    [SerializeField] private LocalizableString _facebookErrorTitle;
    [SerializeField] private LocalizableString _facebookErrorMessage;

    [SerializeField] private LocalizableString _facebookLoginCancelledMessage;

    #endregion

    /// <summary>
    /// The two URL values are returned exactly as serialized, with no localization.
    /// </summary>
    public string facebookInviteURL { get { return _facebookInviteURL; } }
    public string facebookInviteImageURL { get { return _facebookInviteImageURL; } }
    public LocalizableString noConnectionTitle { get { return _noConnectionTitle; } }
    public LocalizableString noConnectionBody { get { return _noConnectionBody; } }
    public LocalizableString facebookNotAvailableTitle { get { return _facebookNotAvailableTitle; } }
    public LocalizableString facebookNotAvailableBody { get { return _facebookNotAvailableBody; } }
    public LocalizableString facebookPromptDialogTitle { get { return _facebookPromptDialogTitle; } }
    public LocalizableString facebookPromptDialogMessage { get { return _facebookPromptDialogMessage; } }
    public int connectCreditAmount { get { return _connectCreditAmount; } }
    /// <summary>
    /// Getters of this form resolve the localized text on every read, so a language change shows up
    /// the next time the property is read.
    /// </summary>
    public string connectCreditTitle { get { return _connectCreditTitle.GetLocalized(); } }
    public string connectCreditFormat { get { return _connectCreditFormat.GetLocalized(); } }
    public string creditReceivedDialogMessageFormat { get { return _creditReceivedDialogMessageFormat.GetLocalized(); } }

    /// <summary>
    /// Chooses between the two configs on each read, with no caching, so it follows
    /// `UserData.current.contentMode` as it changes.
    /// </summary>
    public FacebookLiquorBonusConfig liquorBonusConfig
    {
        get
        {
            // Only the `Permanent` mode selects the permanent config; any other mode selects the
            // event config.
            bool arePermanentContent = UserData.current.contentMode == UserData.Content.Permanent;
            FacebookLiquorBonusConfig config = (arePermanentContent)? _facebookLiquorBonusConfig : _facebookEventLiquorBonusConfig;
            return config;
        }
    }

    /// <summary>
    /// Each of these two reads the config separately, so a mode change between two reads can mix
    /// values from different configs.
    /// </summary>
    public float liquorConversionRate { get { return liquorBonusConfig.friendCountToLiquorConversionRate; } }
    public int maxFriendCount { get { return liquorBonusConfig.maxFriendCount; } }

    /// <summary>
    /// Whole liquor earned from Facebook friends. It caps the friend count at `maxFriendCount`,
    /// multiplies by the rate and rounds up. For example, with a cap of 50 and a rate of 0.25, 12
    /// friends give exactly 3, while 13 friends give 3.25, which rounds up to 4. 80 friends count
    /// as 50 and give 12.5, which rounds up to 13.
    /// </summary>
    public int liquorBonus
    {
        get
        {
            // Reads the config once so the cap and the rate are sure to come from the same config.
            FacebookLiquorBonusConfig configRef = liquorBonusConfig;
            // The friend count comes from the shared connect state, so this value changes whenever
            // that state is updated.
            int friendCount = Math.Min(configRef.maxFriendCount, UserData.current.facebookConnectState.friendsCount);
            float conversionRate = configRef.friendCountToLiquorConversionRate;
            // `Math.Ceiling` makes any fractional part earn one more unit of liquor; zero friends
            // or a zero rate give 0.
            int bonus = (int)Math.Ceiling(friendCount * conversionRate);
            return bonus;
        }
    }
    /// <summary>
    /// The sprite is a direct serialized reference, unlike the weakly referenced sprites in the
    /// other settings types.
    /// </summary>
    public Sprite mainGameLiquorSprite { get { return _mainGameLiquorSprite; } }
    public string liquorBonusTitle { get { return _liquorBonusTitle.GetLocalized(); } }
    public string liquorBonusDescription { get { return _liquorBonusDescription.GetLocalized(); } }
    public string liquorBonusFormat { get { return _liquorBonusFormat.GetLocalized(); } }
    public string liquorBonusInfoTitle { get { return _liquorBonusInfoTitle.GetLocalized(); } }
    public string liquorBonusInfoDescription { get { return _liquorBonusInfoDescription.GetLocalized(); } }
    public string liquorBonusEventInfoDescription { get { return _liquorBonusEventInfoDescription.GetLocalized(); } }
    public string friendsListButtonFormat { get { return _friendsListButtonFormat.GetLocalized(); } }
    public string friendsListLoginButton { get { return _friendsListLoginButton.GetLocalized(); } }
    public string friendsListLogoutButton { get { return _friendsListLogoutButton.GetLocalized(); } }
    public string friendsListEventTitle { get { return _friendsListEventTitle.GetLocalized(); } }
    public string friendsListEventResults { get { return _friendsListEventResults.GetLocalized(); } }
    public string friendsListEmptyDescription { get { return _friendsListEmptyDescription.GetLocalized(); } }
    /// <summary>
    /// These two return the raw `LocalizableString` because callers format them themselves.
    /// </summary>
    public LocalizableString friendsListSeasonFormat { get { return _friendsListSeasonFormat; } }
    public LocalizableString friendsPanelLoading { get { return _friendsPanelLoading; } }
    public string logoutDialogTitle { get { return _logoutDialogTitle.GetLocalized(); } }
    public string logoutDialogContent { get { return _logoutDialogContent.GetLocalized(); } }
    public string permissionMissingTitle { get { return _permissionMissingTitle.GetLocalized(); } }
    public string profilePermissionMissingDescription { get { return _profilePermissionMissingDescription.GetLocalized(); } }
    public string friendsPermissionMissingDescription { get { return _friendsPermissionMissingDescription.GetLocalized(); } }
    public string permissionMissingYesButton { get { return _permissionMissingYesButton.GetLocalized(); } }
    public string permissionMissingNoButton { get { return _permissionMissingNoButton.GetLocalized(); } }
    public string facebookErrorTitle { get { return _facebookErrorTitle.GetLocalized(); } }
    public string facebookErrorMessage { get { return _facebookErrorMessage.GetLocalized(); } }
    public string facebookLoginCancelledMessage { get { return _facebookLoginCancelledMessage.GetLocalized(); } }
}
