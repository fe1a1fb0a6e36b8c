/// <summary>
/// Holds the compile-time strings and one number that the game uses to find its data: asset file
/// names, folder paths built by joining onto PATH_DATA_ROOT, asset bundle names, store page
/// addresses, build setting names and a feature toggle key. Every member is const, so the C#
/// compiler copies each value into the code that reads it. Another assembly that uses one keeps the
/// old value until that assembly is rebuilt. Paths built with + are joined at compile time, so
/// PATH_BUSINESS_DATA is exactly "Assets/AssetBundles/Data/Businesses/".
/// </summary>
public static class Constants
{
    /// <summary>
    /// These are bare file names with the .asset extension; no folder is part of the value.
    /// </summary>
    public const string PATH_LOCALIZATION_META_DATA             = "LocalizationMetaData.asset";
    public const string PATH_LOCALIZATION_LIBRARY               = "english.asset";
    public const string PATH_UI_LOCALIZATION_SETTINGS           = "UILocalizationSettings.asset";

    public const string BUILD_CONFIG_NAME_FBGR                  = "BuildConfig_Gameroom";

    /// <summary>
    /// Unlike the .asset names around them, these four list names carry no extension.
    /// </summary>
    public const string PATH_BUSINESS_DATA_LIST                 = "BusinessDataList";
    public const string PATH_SEASON_DATA_LIST                   = "SeasonDataList";
    public const string PATH_CHARACTERS_DATA_LIST               = "CharacterDataList";
    public const string PATH_SHARD_DATA_LIST                    = "ShardDataList";

    public const string PERMANENT_ECONOMY_PATH                  = "Economy";
    public const string PERMANENT_ECONOMY_ASSET_NAME            = "Main.asset";

    public const string EVENT_DATA_ASSET_NAME                   = "EventRoot.asset";

    /// <summary>
    /// Both roots spell out the "Assets/AssetBundles" prefix themselves rather than building on
    /// PATH_ASSET_ROOT, so changing PATH_ASSET_ROOT leaves them as they are.
    /// </summary>
    public const string PATH_DATA_ROOT                          = "Assets/AssetBundles/Data";
    public const string PATH_EVENTS_ROOT                        = "Assets/AssetBundles/Events";
    /// <summary>
    /// Each folder path is PATH_DATA_ROOT plus a folder name with a leading and a trailing slash,
    /// so a file name can be appended directly: PATH_SEASON_DATA + "x.asset" gives
    /// "Assets/AssetBundles/Data/Seasons/x.asset".
    /// </summary>
    public const string PATH_BUSINESS_DATA                      = PATH_DATA_ROOT + "/Businesses/";
    public const string PATH_SEASON_DATA                        = PATH_DATA_ROOT + "/Seasons/";
    public const string PATH_CHARACTERS_DATA                    = PATH_DATA_ROOT + "/Characters/";
    public const string PATH_CHARACTER_COSTUMES_DATA            = PATH_DATA_ROOT + "/Costumes/";
    public const string PATH_EVENT_MILESTONE_DATA               = PATH_DATA_ROOT + "/EventMilestoneLists/";
    public const string PATH_EVENT_LEADERBOARDS_REWARDS_DATA    = PATH_DATA_ROOT + "/EventLeaderboardRewardsLists/";

    /// <summary>
    /// This resolves to "Assets/AssetBundles/Data/Settings/". PATH_ART_CONFIGURATION_DATA points at
    /// a file in this same folder but repeats the folder text instead of using this constant.
    /// </summary>
    public const string PATH_SETTINGS_ROOT                      = PATH_DATA_ROOT  + "/Settings/";
    public const string PATH_ASSET_ROOT                         = "Assets/AssetBundles";
    /// <summary>
    /// This root lies outside PATH_ASSET_ROOT, so no path built from PATH_DATA_ROOT falls under it.
    /// </summary>
    public const string PATH_CLIENT_ASSET_ROOT                  = "Assets/Media";
   
    /// <summary>
    /// Like the localization names, these are file names only, and none of them includes
    /// PATH_SETTINGS_ROOT.
    /// </summary>
    public const string PATH_CORE_SETTINGS                      = "CoreSettings.asset";
    public const string PATH_BACKEND_SETTINGS                   = "BackendSettings.asset";
    public const string PATH_STORE_SETTINGS                     = "StoreSettings.asset";
    public const string PATH_PURCHASE_SETTINGS                  = "PurchaseSettings.asset";
    public const string PATH_NOTIFICATION_SETTINGS              = "NotificationSettings.asset";
    public const string PATH_BOSS_SETTINGS                      = "BossSettings.asset";
    public const string PATH_AUDIO_SETTINGS                     = "AudioSettings.asset";
    public const string PATH_MAP_SETTINGS                       = "MapSettings.asset";
    public const string PATH_PROMO_SETTINGS                     = "PromoSettings.asset";
    public const string PATH_GLOBAL_PROMO_SETTINGS              = "GlobalPromoConfigurationData.asset";
    public const string PATH_AD_MEDIATION_SETTINGS              = "AdMediationSettings.asset";
    public const string PATH_OFFERWALL_SETTINGS                 = "OfferwallSettings.asset";
    public const string PATH_ADBONUS_DATA                       = "DefaultAdBonus.asset";
    public const string PATH_SHARE_SETTINGS                     = "ShareSettings.asset";
    public const string PATH_FACEBOOK_FRIENDS_SETTINGS          = "FacebookFriendsSettings.asset";
    public const string PATH_LEADERBOARD_SETTINGS               = "LeaderboardConfigurationData.asset";
    /// <summary>
    /// This gives "Assets/AssetBundles/Data/Economy/". The same text is written out again in full
    /// as EDITOR_PATH_ECONOMY, so a change to PATH_DATA_ROOT does not reach that copy.
    /// </summary>
    public const string PATH_ECONOMY                            = PATH_DATA_ROOT + "/Economy/";
    public const string PATH_PURCHASE_DATA                      = PATH_DATA_ROOT + "/Store/PurchaseData/";
    /// <summary>
    /// The folder names here contain spaces, such as "Season Promos", and must match the folders
    /// exactly as written.
    /// </summary>
    public const string PATH_SEASONAL_CRATE_DATA                = PATH_DATA_ROOT + "/Crates/Season Promos/";
    public const string PATH_GLOBAL_CRATE_DATA                  = PATH_DATA_ROOT + "/Crates/Global Promo Crates/";
    /// <summary>
    /// Unlike the folder paths above, this one and PATH_REPEATER_DATA end without a slash, so
    /// appending a file name needs a separator.
    /// </summary>
    public const string PATH_SHARD_DATA                         = PATH_DATA_ROOT + "/Shards";
    public const string PATH_REPEATER_DATA                      = PATH_DATA_ROOT + "/Repeaters";
    /// <summary>
    /// This is a full path to one file,
    /// "Assets/AssetBundles/Data/Settings/ArtConfigurationData.asset", unlike the bare setting file
    /// names above.
    /// </summary>
    public const string PATH_ART_CONFIGURATION_DATA             = PATH_DATA_ROOT + "/Settings/ArtConfigurationData.asset";
    public const string PATH_EVENT_BADGE_DATA	                = "EventBadgeData.asset";

    //asset names
    public const string DEFAULT_ASCENSION_FILE = "DefaultAscension";
    /// <summary>
    /// This is the same name as PATH_ADBONUS_DATA without the .asset extension.
    /// </summary>
    public const string DEFAULT_ADBONUS_FILE = "DefaultAdBonus";
    /// <summary>
    /// Every asset bundle name here is lower case, with no spaces and no extension.
    /// </summary>
    public const string INTRO_ASSET_BUNDLE_NAME                 = "intro";

    public const string DATA_ASSET_BUNDLE_NAME                  = "data";
    public const string EVENT_BADGE_ASSET_BUNDLE_NAME	        = "eventbadge";
    public const string EVENT_ASSET_BUNDLE_NAME                 = "event";
    public const string COSTUMES_ASSET_BUNDLE_NAME              = "costumes";
    public const string EVENT_COSTUMES_ASSET_BUNDLE_NAME        = "eventcostumes";
    public const string PREFABS_ASSET_BUNDLE_NAME               = "prefabs";
    public const string MATERIALS_ASSET_BUNDLE_NAME             = "materials";
    public const string FACEBOOK_BACKGROUD_ASSET_BUNDLE_NAME    = "fbbackground";

    /// <summary>
    /// These relative paths leave out the leading "Assets/", and PATH_LOOT_SETTINGS also leaves out
    /// a file extension, so they are not in the same form as the paths built from PATH_DATA_ROOT.
    /// </summary>
    public const string PATH_DIALOGS_PREFABS                    = "Media/Common/Dialogs/Prefabs/";

    public const string PATH_LOOT_SETTINGS                      = "Data/Settings/LootSettings";
    public const string PATH_BUSINESS_SHARED_COMPONENTS         = "Media/Feature/MapScreen/Prefabs/BusinessSharedComponents/";

    public const string PATH_KOCHAVA                            = "Kochava/KochavaConfiguration";

    /// <summary>
    /// The store page addresses for the two mobile platforms are complete absolute addresses, not
    /// paths relative to any root above.
    /// </summary>
    public const string ANDROID_STORE_URL                       = "https://play.google.com/store/apps/details?id=com.soltavex.ralleto";
    public const string IOS_STORE_URL                           = "https://itunes.apple.com/app/id1087557519";

    //Editor Scripts
    public const string EDITOR_PATH_ECONOMY                     = "Assets/AssetBundles/Data/Economy/";

    //Hard code economy for backup hack. I can't load from asset bundles. This is the default cash value from main economy IN DAEMON
    public const double BACKUP_HACK_ADD_CASH_IF_0_CASH = 550000;

    //Build Settings
    public const string DEV                                     = "DEV";
    /// <summary>
    /// Like DEV, STAGE and PROD hold text equal to their own constant names.
    /// </summary>
    public const string STAGE                                   = "STAGE";
    public const string PROD                                    = "PROD";

    //Feature Toggles
    public const string DEBUG_TOOLS_ENABLED                     = "DEBUG_TOOLS_ENABLED";

    //Used to detail whether it is Cory or not.
    public const string CORY_MAP_SCREEN_KEY                     = "Cory";
}
