/*
 * A ScriptableObject asset that holds every UI text of the game as a LocalizableString set in the
 * Unity Inspector, plus a few helpers that pick the right text at run time. Callers reach the one
 * shared asset through the static main property, which fetches it from DataManager.instance on
 * first use and caches it. Most members are read-only getters that hand back the serialized
 * LocalizableString for the caller to localize, while a few getters return string through
 * LocalizableString's implicit conversion. RandomLocalizedStringArray picks random entries without
 * repeating the previous pick, and GetCurrencyString chooses between base currency names and
 * event-supplied names by content mode.
 */
using System;
using UnityEngine;
using SoltaVex.Services.Localization;
using Random = System.Random;

/// <summary>
/// Adds a Settings/UI Localization entry to Unity's Assets &gt; Create menu so instances are made
/// in the editor. At run time the game reads only the instance that DataManager exposes as
/// uiLocalizationSettings, through main.
/// </summary>
[CreateAssetMenu(menuName = "Settings/UI Localization")]
public class UILocalizationSettings : ScriptableObject
{
    /// <summary>
    /// Backing cache for main. It starts null and is filled by the first read of main that finds an
    /// asset on DataManager.
    /// </summary>
    private static UILocalizationSettings _main = null;
    /// <summary>
    /// Static entry point read as UILocalizationSettings.main. Its getter is lazy, and it returns
    /// whatever DataManager holds at the moment of the first successful lookup.
    /// </summary>
    public static UILocalizationSettings main
    {
        get
        {
            // The == here is UnityEngine.Object's overloaded equality, so a destroyed asset also
            // counts as null and triggers a fresh lookup. If DataManager has no asset assigned
            // yet, nothing is cached and every read looks it up again. DataManager.instance must
            // already exist when main is first read.
            if(_main == null) _main = DataManager.instance.uiLocalizationSettings;
            // Once the cache is filled, later reads skip DataManager. Assigning a different asset
            // to DataManager.uiLocalizationSettings afterwards is not seen here unless the cached
            // asset is destroyed.
            return _main;
        }
    }

    #region Singles
    /// <summary>
    /// Header only draws a title above the next field in the Inspector and has no run-time effect.
    /// Each text is a private SerializeField, so Unity stores it in the asset while code can only
    /// read it through the matching getter.
    /// </summary>
    [Header("Loading")]
    [SerializeField]
    private LocalizableString _loadingDatas = null;
    /// <summary>
    /// Getters like this one return the serialized LocalizableString object itself, not text.
    /// Callers produce the text, the way the methods at the end of this class call GetLocalized.
    /// </summary>
    public LocalizableString loadingDatas { get { return _loadingDatas; } }

    [SerializeField]
    private LocalizableString _loadingEvents = null;
    public LocalizableString loadingEvents { get { return _loadingEvents; } }

    /// <summary>
    /// Unity matches stored asset values to fields by field name. Renaming a private field such as
    /// _error drops the text already set in the asset unless the old name is mapped with
    /// FormerlySerializedAs. Renaming only the public getter keeps the data but breaks callers.
    /// </summary>
    [Header("Errors")]
    [SerializeField]
    private LocalizableString _error = null;
    /// <summary>
    /// The general error text. The store, server, clock and session-key texts below are separate
    /// fields, so editing this one leaves them unchanged.
    /// </summary>
    public LocalizableString error { get { return _error; } }

    [SerializeField]
    private LocalizableString _cannotLoadPlayer = null;
    public LocalizableString cannotLoadPlayer { get { return _cannotLoadPlayer; } }

    /// <summary>
    /// Some fields have no = null initializer and others do. A reference field starts as null
    /// either way, and Unity fills both kinds from the asset when it loads, so the difference has
    /// no effect.
    /// </summary>
    [SerializeField]
    private LocalizableString _reloadGame;
    public LocalizableString reloadGame { get { return _reloadGame; } }

    [SerializeField]
    private LocalizableString _changedLocalization = null;
    public LocalizableString changedLocalization { get { return _changedLocalization; } }

    [SerializeField]
    private LocalizableString _cannotContactStore = null;
    public LocalizableString cannotContactStore { get { return _cannotContactStore; } }

    [SerializeField]
    private LocalizableString _cannotContactServer = null;
    public LocalizableString cannotContactServer { get { return _cannotContactServer; } }

    [SerializeField]
    private LocalizableString _clockOutOfSync = null;
    public LocalizableString clockOutOfSync { get { return _clockOutOfSync; } }

    [SerializeField]
    private LocalizableString _reloadGameTitle = null;
    public LocalizableString reloadGameTitle { get { return _reloadGameTitle; } }

    [SerializeField]
    private LocalizableString _reloadButton = null;
    public LocalizableString reloadButton { get { return _reloadButton; } }

    [SerializeField]
    private LocalizableString _sessionKeyInvalidReloadGame = null;
    public LocalizableString sessionKeyInvalidReloadGame { get { return _sessionKeyInvalidReloadGame; } }

    [SerializeField]
    private LocalizableString _restartPromptTitle = null;
    public LocalizableString restartPromptTitle { get { return _restartPromptTitle; } }

    [SerializeField]
    private LocalizableString _restartPromptDescription = null;
    public LocalizableString restartPromptDescription { get { return _restartPromptDescription; } }

    [SerializeField]
    private LocalizableString _restartPromptYesLabel = null;
    public LocalizableString restartPromptYesLabel { get { return _restartPromptYesLabel; } }

    [SerializeField]
    private LocalizableString _restartPromptNoLabel = null;
    public LocalizableString restartPromptNoLabel { get { return _restartPromptNoLabel; } }

    [SerializeField]
    private LocalizableString _seasonPromoPriceNotAvailable = null;
    public LocalizableString seasonPromoPriceNotAvailable { get { return _seasonPromoPriceNotAvailable; } }

    /// <summary>
    /// The Common UI entries are shared labels. Dialogs that have their own button or title field
    /// below do not read these, so editing, for example, okButton does not change
    /// creditDialogOkButton or videoAdsSuccessDialogOKButton.
    /// </summary>
    [Header("Common UI")]
    [SerializeField]
    private LocalizableString _collect = null;
    public LocalizableString collect { get { return _collect; } }

    [SerializeField]
    private LocalizableString _done = null;
    public LocalizableString done { get { return _done; } }

    [SerializeField]
    private LocalizableString _okButton = null;
    public LocalizableString okButton { get { return _okButton; } }

    [SerializeField]
    private LocalizableString _cancelButton = null;
    public LocalizableString cancelButton { get { return _cancelButton; } }

    /// <summary>
    /// yes and no are separate from restartPromptYesLabel, restartPromptNoLabel,
    /// endSeasonDialogYesButton and tradeDialogYesButtonText, which each hold their own text in the
    /// asset.
    /// </summary>
    [SerializeField]
    private LocalizableString _yes = null;
    public LocalizableString yes { get { return _yes; } }

    [SerializeField]
    private LocalizableString _no = null;
    public LocalizableString no { get { return _no; } }

    [SerializeField]
    private LocalizableString _doIt = null;
    public LocalizableString doIt { get { return _doIt; } }

    [SerializeField]
    private LocalizableString _gotIt = null;
    /// <summary>
    /// Unlike its neighbours, this getter is typed string. The LocalizableString is converted
    /// through an implicit conversion operator that LocalizableString must define, the conversion
    /// runs on every read, and callers receive text rather than the object.
    /// </summary>
    public string gotIt { get { return _gotIt; } }

    [SerializeField]
    private LocalizableString _buyNow = null;
    public LocalizableString buyNow { get { return _buyNow; } }

    [SerializeField]
    private LocalizableString _fuckOff = null;
    public LocalizableString fuckOff { get { return _fuckOff; } }

    [SerializeField]
    private LocalizableString _complete = null;
    public LocalizableString complete { get { return _complete; } }

    [SerializeField]
    private LocalizableString _unlock = null;
    public LocalizableString unlock { get { return _unlock; } }

    [SerializeField]
    private LocalizableString _locked = null;
    public LocalizableString locked { get { return _locked; } }

    [SerializeField]
    private LocalizableString _upgrade = null;
    public LocalizableString upgrade { get { return _upgrade; } }

    [SerializeField]
    private LocalizableString _view = null;
    public LocalizableString view { get { return _view; } }

    [SerializeField]
    private LocalizableString _season = null;
    public LocalizableString season { get { return _season; } }

    [SerializeField]
    private LocalizableString _event = null;
    /// <summary>
    /// event is a reserved C# keyword, so the getter for _event is named eventString. The
    /// serialized field keeps its own name, so stored asset data is not affected.
    /// </summary>
    public LocalizableString eventString { get { return _event; } }

    [SerializeField]
    private LocalizableString _buyCards = null;
    public LocalizableString buyCards { get { return _buyCards; } }

    [SerializeField]
    private LocalizableString _buyTrunks;
    public LocalizableString buyTrunks { get { return _buyTrunks; } }

    [SerializeField]
    private LocalizableString _decent = null;
    public LocalizableString decent { get { return _decent; } }

    [SerializeField]
    private LocalizableString _availableSoon = null;
    public LocalizableString availableSoon { get { return _availableSoon; } }

    [SerializeField]
    private LocalizableString _notApplicable = null;
    public LocalizableString notApplicable { get { return _notApplicable; } }

    [SerializeField]
    private LocalizableString _unavailable = null;
    public LocalizableString unavailable { get { return _unavailable; } }

    [SerializeField]
    private LocalizableString _itemRandom = null;
    public LocalizableString itemRandom { get { return _itemRandom; } }

    [SerializeField]
    private LocalizableString _itemCard = null;
    public LocalizableString itemCard { get { return _itemCard; } }

    [SerializeField]
    private LocalizableString _itemUnlock = null;
    public LocalizableString itemUnlock { get { return _itemUnlock; } }

    [SerializeField]
    private LocalizableString _itemCharacter = null;
    public LocalizableString itemCharacter { get { return _itemCharacter; } }

    [SerializeField]
    private LocalizableString _itemCostume = null;
    public LocalizableString itemCostume { get { return _itemCostume; } }

    [SerializeField]
    private LocalizableString _itemBusiness = null;
    public LocalizableString itemBusiness { get { return _itemBusiness; } }
    #endregion

    #region Arrays

    #region Leaderboards
    /// <summary>
    /// All three leaderboard getters are typed string, like gotIt. They return converted text on
    /// each read instead of the LocalizableString, so callers cannot call GetLocalized on the
    /// result.
    /// </summary>
    [Header("Leaderboards")]
    [SerializeField]
    private LocalizableString _leaderboardRank;
    public string leaderboardRank { get { return _leaderboardRank; } }

    [SerializeField]
    private LocalizableString _leaderboardSingleRank;
    public string leaderboardSingleRank { get { return _leaderboardSingleRank; } }

    [SerializeField]
    private LocalizableString _leaderboardRewards;
    public string leaderboardRewards { get { return _leaderboardRewards; } }

    #endregion

    #region Coming Soon
    /// <summary>
    /// The Coming Soon getters are also string-typed and convert through LocalizableString's
    /// implicit operator on every read.
    /// </summary>
    [Header("Coming Soon")]
    [SerializeField]
    private LocalizableString _comingSoonButtonTitle;
    public string comingSoonButtonTitle { get { return _comingSoonButtonTitle; } }

    [SerializeField]
    private LocalizableString _comingSoonPopupTitle;
    public string comingSoonPopupTitle { get { return _comingSoonPopupTitle; } }

    [SerializeField]
    [Tooltip("Use {0} to indicate where required season number shall be placed in the text")]
    private LocalizableString _comingSoonSeasonRequirementFormat;
    /// <summary>
    /// The text comes back unformatted, and the caller supplies the season number for {0}. For
    /// example, formatting it with 3 puts "3" where {0} stands. If a caller uses string.Format with
    /// one argument, a translation that contains {1} throws FormatException, and one that leaves
    /// out {0} simply omits the number.
    /// </summary>
    public string comingSoonSeasonRequirementFormat { get { return _comingSoonSeasonRequirementFormat; } }

    #endregion

    #region Link Device Dialog

    /// <summary>
    /// The link-device texts come in separate Android, iOS and other-device variants. Nothing in
    /// this class picks a variant by platform; it only stores the variants for callers to choose
    /// from.
    /// </summary>
    [Header("Link Device Dialog")]
    [SerializeField]
    private LocalizableString _gameServicesMismatchTitle;
    public LocalizableString gameServicesMismatchTitle { get { return _gameServicesMismatchTitle; } }

    [SerializeField]
    private LocalizableString _gameServicesMismatchContent;
    public LocalizableString gameServicesMismatchContent { get { return _gameServicesMismatchContent; } }

    [SerializeField]
    private LocalizableString _gameServicesDisconnectedContent;
    public LocalizableString gameServicesDisconnectedContent { get { return _gameServicesDisconnectedContent; } }

    [SerializeField]
    private LocalizableString _gameServicesDisconnectedTitle;
    public LocalizableString gameServicesDisconnectedTitle { get { return _gameServicesDisconnectedTitle; } }

    [SerializeField]
    private LocalizableString _linkDeviceDialogTitle;
    public LocalizableString linkDeviceDialogTitle { get { return _linkDeviceDialogTitle; } }

    [SerializeField]
    private LocalizableString _linkDeviceDialogChoosePlatformContent;
    public LocalizableString linkDeviceDialogChoosePlatformContent { get { return _linkDeviceDialogChoosePlatformContent; } }

    [SerializeField]
    private LocalizableString _linkDeviceDialogAndroidDeviceType;
    public LocalizableString linkDeviceDialogAndroidDeviceType { get { return _linkDeviceDialogAndroidDeviceType; } }

    [SerializeField]
    private LocalizableString _linkDeviceDialogIOSDeviceType;
    public LocalizableString linkDeviceDialogIOSDeviceType { get { return _linkDeviceDialogIOSDeviceType; } }

    [SerializeField]
    private LocalizableString _linkDeviceDialogOtherDeviceType;
    public LocalizableString linkDeviceDialogOtherDeviceType { get { return _linkDeviceDialogOtherDeviceType; } }

    [SerializeField]
    private LocalizableString _linkDeviceTransferDialogContent;
    public LocalizableString linkDeviceTransferDialogContent { get { return _linkDeviceTransferDialogContent; } }

    [SerializeField]
    private LocalizableString _linkDeviceDialogOldDeviceButton;
    public LocalizableString linkDeviceDialogOldDeviceButton { get { return _linkDeviceDialogOldDeviceButton; } }

    [SerializeField]
    private LocalizableString _linkDeviceDialogNewDeviceButton;
    public LocalizableString linkDeviceDialogNewDeviceButton { get { return _linkDeviceDialogNewDeviceButton; } }

    [SerializeField]
    private LocalizableString _linkNewDeviceDialogInputPrompt;
    public LocalizableString linkNewDeviceDialogInputPrompt { get { return _linkNewDeviceDialogInputPrompt; } }

    [SerializeField]
    private LocalizableString _linkNewDeviceDialogInputPlaceholder;
    public LocalizableString linkNewDeviceDialogInputPlaceholder { get { return _linkNewDeviceDialogInputPlaceholder; } }

    /// <summary>
    /// The same-platform messages exist per platform, like the confirmation and game-services texts
    /// below. Each variant is edited on its own in the asset.
    /// </summary>
    [SerializeField]
    private LocalizableString _linkSamePlatformAndroidContent;
    public LocalizableString linkSamePlatformAndroidContent { get { return _linkSamePlatformAndroidContent; } }

    [SerializeField]
    private LocalizableString _linkSamePlatformIOSContent;
    public LocalizableString linkSamePlatformIOSContent { get { return _linkSamePlatformIOSContent; } }

    [SerializeField]
    private LocalizableString _linkOldDeviceDialogContent;
    public LocalizableString linkOldDeviceDialogContent { get { return _linkOldDeviceDialogContent; } }

    [SerializeField]
    private LocalizableString _linkOldDeviceDialogCodeLabel;
    public LocalizableString linkOldDeviceDialogCodeLabel { get { return _linkOldDeviceDialogCodeLabel; } }

    [SerializeField]
    private LocalizableString _linkOldDeviceDialogValidityTitle;
    public LocalizableString linkOldDeviceDialogValidityTitle { get { return _linkOldDeviceDialogValidityTitle; } }

    [SerializeField]
    private LocalizableString _linkDeviceWithCodeConfirmationDialogContent;
    public LocalizableString linkDeviceWithCodeConfirmationDialogContent { get { return _linkDeviceWithCodeConfirmationDialogContent; } }

    [SerializeField]
    private LocalizableString _linkDeviceWithCodeOkButtonLabel;
    public LocalizableString linkDeviceWithCodeOkButtonLabel { get { return _linkDeviceWithCodeOkButtonLabel; } }

    [SerializeField]
    private LocalizableString _linkDeviceConfirmationAndroidDialogContent;
    public LocalizableString linkDeviceConfirmationAndroidDialogContent { get { return _linkDeviceConfirmationAndroidDialogContent; } }

    [SerializeField]
    private LocalizableString _linkDeviceConfirmationIOSDialogContent;
    public LocalizableString linkDeviceConfirmationIOSDialogContent { get { return _linkDeviceConfirmationIOSDialogContent; } }

    [SerializeField]
    private LocalizableString _savedDataSelectionNewGameLabel;
    public LocalizableString savedDataSelectionNewGameLabel { get { return _savedDataSelectionNewGameLabel; } }

    [SerializeField]
    [Tooltip("Will be formatted with {0} minutes and {1} seconds")]
    private LocalizableString _linkOldDeviceDialogExpiryTimer;
    /// <summary>
    /// The placeholder numbers are fixed: {0} receives minutes and {1} receives seconds. With 125
    /// seconds left, the values would be 2 and 5. A translation may move the placeholders within
    /// the sentence but must keep their numbers.
    /// </summary>
    public LocalizableString linkOldDeviceDialogExpiryTimer { get { return _linkOldDeviceDialogExpiryTimer; } }

    [SerializeField]
    private LocalizableString _linkOldDeviceDialogNotes;
    public LocalizableString linkOldDeviceDialogNotes { get { return _linkOldDeviceDialogNotes; } }

    [SerializeField]
    private LocalizableString _linkCodeExpiredDialogContent;
    public LocalizableString linkCodeExpiredDialogContent { get { return _linkCodeExpiredDialogContent; } }

    [SerializeField]
    private LocalizableString _linkCodeAlreadyUsed;
    public LocalizableString linkCodeAlreadyUsed { get { return _linkCodeAlreadyUsed; } }

    [SerializeField]
    private LocalizableString _linkCodeGenerationFailed;
    public LocalizableString linkCodeGenerationFailed { get { return _linkCodeGenerationFailed; } }

    [SerializeField]
    private LocalizableString _linkCodeRejectedByServer;
    public LocalizableString linkCodeRejectedByServer { get { return _linkCodeRejectedByServer; } }

    [SerializeField]
    private LocalizableString _linkCodeRejectedIncorrectSourceByServer;
    public LocalizableString linkCodeRejectedIncorrectSourceByServer { get { return _linkCodeRejectedIncorrectSourceByServer; } }

    [SerializeField]
    private LocalizableString _linkAlreadyExistForThisDevice;
    public LocalizableString linkAlreadyExistForThisDevice { get { return _linkAlreadyExistForThisDevice; } }

    [SerializeField]
    private LocalizableString _linkFailedToUpdateExistingLink;
    public LocalizableString linkFailedToUpdateExistingLink { get { return _linkFailedToUpdateExistingLink; } }

    [SerializeField]
    private LocalizableString _linkDeviceSuccessfulContent;
    public LocalizableString linkDeviceSuccessfulContent { get { return _linkDeviceSuccessfulContent; } }

    [SerializeField]
    private LocalizableString _linkGameServicesPromptTitle;
    public LocalizableString linkGameServicesPromptTitle { get { return _linkGameServicesPromptTitle; } }

    [SerializeField]
    private LocalizableString _linkGameServicesPromptAndroidContent;
    public LocalizableString linkGameServicesPromptAndroidContent { get { return _linkGameServicesPromptAndroidContent; } }

    [SerializeField]
    private LocalizableString _linkGameServicesPromptIOSContent;
    public LocalizableString linkGameServicesPromptIOSContent { get { return _linkGameServicesPromptIOSContent; } }

    [SerializeField]
    private LocalizableString _linkGameServicesHowToTitle;
    public LocalizableString linkGameServicesHowToTitle { get { return _linkGameServicesHowToTitle; } }

    [SerializeField]
    private LocalizableString _linkGameServicesHowToAndroidContent;
    public LocalizableString linkGameServicesHowToAndroidContent { get { return _linkGameServicesHowToAndroidContent; } }

    [SerializeField]
    private LocalizableString _linkGameServicesHowToIOSContent;
    public LocalizableString linkGameServicesHowToIOSContent { get { return _linkGameServicesHowToIOSContent; } }

    [SerializeField]
    private LocalizableString _linkFailedTitle;
    public LocalizableString linkFailedTitle { get { return _linkFailedTitle; } }

    #endregion
    #region Currencies
    /// <summary>
    /// These names are separate from the Currency group further down, which is the group
    /// GetMainContentCurrencyString reads. Changing cashName or hashcoinsName does not change what
    /// GetCurrencyString returns.
    /// </summary>
    [Header("Currencies")]
    [SerializeField]
    private LocalizableString _cashName;
    public LocalizableString cashName { get { return _cashName; } }

    [SerializeField]
    private LocalizableString _hashcoinsName;
    public LocalizableString hashcoinsName { get { return _hashcoinsName; } }

    [SerializeField]
    private LocalizableString _hashcoinsNameSingular;
    /// <summary>
    /// A separate singular form is stored for hash coins only. Choosing between hashcoinsName and
    /// this one by amount is left to the caller.
    /// </summary>
    public LocalizableString hashcoinsNameSingular { get { return _hashcoinsNameSingular; } }

    #endregion

    #region Map Screen 
    /// <summary>
    /// goalDisplaySeasonTitle is a separate field from season in Common UI. Each holds its own text
    /// in the asset.
    /// </summary>
    [Header("Map Screen")]
    [SerializeField]
    private LocalizableString _goalDisplaySeasonTitle;
    public LocalizableString goalDisplaySeasonTitle { get { return _goalDisplaySeasonTitle; } }

    [SerializeField]
    private LocalizableString _hudButtonUnlockMessage;
    public LocalizableString hudButtonUnlockMessage { get { return _hudButtonUnlockMessage; } }
    #endregion

    #region Upgrade Character Card Dialog
    /// <summary>
    /// The upgrade-character dialog keeps its own labels, apart from the Common UI entries such as
    /// upgrade, locked and view.
    /// </summary>
    [Header("Upgrade Character Card Dialog")]
    [SerializeField]
    private LocalizableString _upgradeCharacterCardRarity = null;
    public LocalizableString upgradeCharacterCardRarity { get { return _upgradeCharacterCardRarity; } }

    [SerializeField]
    private LocalizableString _upgradeCharacterCardLevel = null;
    public LocalizableString upgradeCharacterCardLevel { get { return _upgradeCharacterCardLevel; } }

    [SerializeField]
    private LocalizableString _upgradeCharacterCardAllBusinesses = null;
    public LocalizableString upgradeCharacterCardAllBusinesses { get { return _upgradeCharacterCardAllBusinesses; } }

    [SerializeField]
    private LocalizableString _upgradeCharacterCardFuckOffPower = null;
    public LocalizableString upgradeCharacterCardFuckOffPower { get { return _upgradeCharacterCardFuckOffPower; } }

    [SerializeField]
    private LocalizableString _upgradeCharacterUnlockSeason;
    public LocalizableString upgradeCharacterUnlockSeason { get { return _upgradeCharacterUnlockSeason; } }

    [SerializeField]
    private LocalizableString _upgradeCharacterViewCostumeBonuses = null;
    public LocalizableString upgradeCharacterViewCostumeBonuses { get { return _upgradeCharacterViewCostumeBonuses; } }

    [SerializeField]
    private LocalizableString _upgradeCharacterNoCostumes;
    public LocalizableString upgradeCharacterNoCostumes { get { return _upgradeCharacterNoCostumes; } }

    [SerializeField]
    private LocalizableString _upgradeCharacterNoEventCostumes;
    public LocalizableString upgradeCharacterNoEventCostumes { get { return _upgradeCharacterNoEventCostumes; } }
    #endregion
    
    #region Costumes
    /// <summary>
    /// defaultCostumeDisplayName is stored here rather than on each costume. Every caller that
    /// reads it gets the same text for any character's default costume.
    /// </summary>
    [Header("Costumes")]
    [SerializeField]
    private LocalizableString _defaultCostumeDisplayName;
    public LocalizableString defaultCostumeDisplayName { get { return _defaultCostumeDisplayName; } }

    [SerializeField]
    private LocalizableString _newCostumeDialogTitle = null;
    public LocalizableString newCostumeDialogTitle { get { return _newCostumeDialogTitle; } }

    [SerializeField]
    private LocalizableString _noCostumeBonusDescription;
    public LocalizableString noCostumeBonusDescription { get { return _noCostumeBonusDescription; } }

    [SerializeField]
    private LocalizableString _characterLockedCostumeDescription = null;
    public LocalizableString characterLockedCostumeDescription { get { return _characterLockedCostumeDescription; } }
    #endregion

    #region Shards
    [Header("Shards")]
    [SerializeField]
    private LocalizableString _characterLockedShardDescription = null;
    public LocalizableString characterLockedShardDescription { get { return _characterLockedShardDescription; } }

    [SerializeField]
    private LocalizableString _shardInfoDialogDescription = null;
    public LocalizableString shardInfoDialogDescription { get { return _shardInfoDialogDescription; } }
    #endregion

    #region Upgrade Business Dialog
    [Header("Upgrade Business Dialog")]
    [SerializeField]
    private LocalizableString _upgradeBusinessStats = null;
    public LocalizableString upgradeBusinessStats { get { return _upgradeBusinessStats; } }

    [SerializeField]
    private LocalizableString _upgradeBusinessPayout = null;
    public LocalizableString upgradeBusinessPayout { get { return _upgradeBusinessPayout; } }

    [SerializeField]
    private LocalizableString _upgradeBusinessPayoutPerSec = null;
    public LocalizableString upgradeBusinessPayoutPerSec { get { return _upgradeBusinessPayoutPerSec; } }
    #endregion

    #region Upgrade Button
    /// <summary>
    /// Both upgrade-button texts are separate from upgrade and free elsewhere in this asset. For
    /// example, upgradeButtonFree and the Purchases group's free can hold different wording.
    /// </summary>
    [Header("Upgrade Button")]
    [SerializeField]
    private LocalizableString _upgradeButtonMaxLevelReached;
    public LocalizableString upgradeButtonMaxLevelReached { get { return _upgradeButtonMaxLevelReached; } }

    [SerializeField]
    private LocalizableString _upgradeButtonFree;
    public LocalizableString upgradeButtonFree { get { return _upgradeButtonFree; } }
	#endregion

    #region All Stats Listing Dialog
    [Header("All Stats Listing Dialog")]
    [SerializeField]
    private LocalizableString _allStatsTitle = null;
    public LocalizableString allStatsTitle { get { return _allStatsTitle; } }

    [SerializeField]
    private LocalizableString _allStatsCashPerSec = null;
    public LocalizableString allStatsCashPerSec { get { return _allStatsCashPerSec; } }
    #endregion

    #region Welcome Back Dialog
    [Header("Welcome Back Dialog")]
    [SerializeField]
    private LocalizableString _welcomeBackTitle = null;
    public LocalizableString welcomeBackTitle { get { return _welcomeBackTitle; } }

    [SerializeField]
    private LocalizableString _welcomeBackYouWereGone = null;
    public LocalizableString welcomeBackYouWereGone { get { return _welcomeBackYouWereGone; } }

    [SerializeField]
    private LocalizableString _welcomeBackYouEarned = null;
    public LocalizableString welcomeBackYouEarned { get { return _welcomeBackYouEarned; } }

    [SerializeField]
    private LocalizableString _welcomeBackWhileYouWereAway = null;
    public LocalizableString welcomeBackWhileYouWereAway { get { return _welcomeBackWhileYouWereAway; } }
    #endregion

    #region Trunk Card Dialog
    [Header("Trunk Card Dialog")]
    [SerializeField]
    private LocalizableString _trunkCardCashReceived = null;
    public LocalizableString trunkCardCashReceived { get { return _trunkCardCashReceived; } }

    [SerializeField]
    private LocalizableString _trunkCardCrateItemCount = null;
    public LocalizableString trunkCardCrateItemCount { get { return _trunkCardCrateItemCount; } }

    [SerializeField]
    private LocalizableString _trunkCardGuaranteedItem = null;
    public LocalizableString trunkCardGuaranteedItem { get { return _trunkCardGuaranteedItem; } }
    #endregion

    #region New Goal Dialog
    [Header("New Goal Dialog")]
    [SerializeField]
    private LocalizableString _newGoalDialogTitle = null;
    public LocalizableString newGoalDialogTitle { get { return _newGoalDialogTitle; } }

    [SerializeField]
    private LocalizableString _newGoalDialogAmountNotMetFormatting = null;
    public LocalizableString newGoalDialogAmountNotMetFormatting { get { return _newGoalDialogAmountNotMetFormatting; } }

    [SerializeField]
    private LocalizableString _newGoalDialogAmountFormatting = null;
    public LocalizableString newGoalDialogAmountFormatting { get { return _newGoalDialogAmountFormatting; } }
    #endregion

    #region Goal Claimed Dialog
    [Header("Goal Claimed Dialog")]
    [SerializeField]
    private LocalizableString _goalClaimedTitle = null;
    public LocalizableString goalClaimedTitle { get { return _goalClaimedTitle; } }

    [SerializeField]
    private LocalizableString _goalClaimedNewCharacter = null;
    public LocalizableString goalClaimedNewCharacter { get { return _goalClaimedNewCharacter; } }

    [SerializeField]
    private LocalizableString _goalClaimedCrate = null;
    public LocalizableString goalClaimedCrate { get { return _goalClaimedCrate; } }

    [SerializeField]
    private LocalizableString _goalClaimedCardsSingle = null;
    public LocalizableString goalClaimedCardsSingle { get { return _goalClaimedCardsSingle; } }

    [SerializeField]
    private LocalizableString _goalClaimedCardsMultiple = null;
    public LocalizableString goalClaimedCardsMultiple { get { return _goalClaimedCardsMultiple; } }

    [SerializeField]
    private LocalizableString _goalClaimedCurrencySingle = null;
    public LocalizableString goalClaimedCurrencySingle { get { return _goalClaimedCurrencySingle; } }

    [SerializeField]
    private LocalizableString _goalClaimedCurrencyMultiple = null;
    public LocalizableString goalClaimedCurrencyMultiple { get { return _goalClaimedCurrencyMultiple; } }
    #endregion

    #region Boss Fight Dialogue
    [Header("Boss Fight Dialog")]
    [SerializeField]
    private LocalizableString _bossFightDialogFight = null;
    public LocalizableString bossFightDialogFight { get { return _bossFightDialogFight; } }

    [SerializeField]
    private LocalizableString _bossFightDialogTimeUp = null;
    public LocalizableString bossFightDialogTimeUp { get { return _bossFightDialogTimeUp; } }

    [SerializeField]
    private LocalizableString _bossFightDialogWin = null;
    public LocalizableString bossFightDialogWin { get { return _bossFightDialogWin; } }
    #endregion

    #region End Season Dialog
    [Header("End Season Dialog")]
    [SerializeField]
    private LocalizableString _endSeasonDialogTitle = null;
    public LocalizableString endSeasonDialogTitle { get { return _endSeasonDialogTitle; } }

    [SerializeField]
    private LocalizableString _endSeasonDialogNoButton = null;
    public LocalizableString endSeasonDialogNoButton { get { return _endSeasonDialogNoButton; } }

    [SerializeField]
    private LocalizableString _endSeasonDialogYesButton = null;
    public LocalizableString endSeasonDialogYesButton { get { return _endSeasonDialogYesButton; } }

    [SerializeField]
    private LocalizableString _endSeasonDialogTip = null;
    public LocalizableString endSeasonDialogTip { get { return _endSeasonDialogTip; } }
    #endregion

    #region Settings Dialog
    /// <summary>
    /// The settings dialog texts are all read-only LocalizableString getters. The version, ID and
    /// clipboard labels are stored without values filled in; any number or ID shown next to them
    /// comes from the caller.
    /// </summary>
    [Header("Settings Dialog")]
    [SerializeField]
    private LocalizableString _settingsDialogTitle = null;
    public LocalizableString settingsDialogTitle { get { return _settingsDialogTitle; } }

    [SerializeField]
    private LocalizableString _settingsDialogOnLabel = null;
    public LocalizableString settingsDialogOnLabel { get { return _settingsDialogOnLabel; } }

    [SerializeField]
    private LocalizableString _settingsDialogOffLabel = null;
    public LocalizableString settingsDialogOffLabel { get { return _settingsDialogOffLabel; } }

    [SerializeField]
    private LocalizableString _settingsDialogHelpButton = null;
    public LocalizableString settingsDialogHelpButton { get { return _settingsDialogHelpButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogRateUsButton = null;
    public LocalizableString settingsDialogRateUsButton { get { return _settingsDialogRateUsButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogMoreGamesButton = null;
    public LocalizableString settingsDialogMoreGamesButton { get { return _settingsDialogMoreGamesButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogRewardsButton = null;
    public LocalizableString settingsDialogRewardsButton { get { return _settingsDialogRewardsButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogCreditsButton = null;
    public LocalizableString settingsDialogCreditsButton { get { return _settingsDialogCreditsButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogPrivacyPolicyButton = null;
    public LocalizableString settingsDialogPrivacyPolicyButton { get { return _settingsDialogPrivacyPolicyButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogTermsOfServiceButton = null;
    public LocalizableString settingsDialogTermsOfServiceButton { get { return _settingsDialogTermsOfServiceButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogCopyIDToClipboardButton = null;
    public LocalizableString settingsDialogCopyIDToClipboardButton { get { return _settingsDialogCopyIDToClipboardButton; } }

    [SerializeField]
    private LocalizableString _settingsDialogCopyIDToClipboardSuccessFeedback = null;
    public LocalizableString settingsDialogCopyIDToClipboardSuccessFeedback { get { return _settingsDialogCopyIDToClipboardSuccessFeedback; } }

    [SerializeField]
    private LocalizableString _settingsDialogUserIDLabel = null;
    public LocalizableString settingsDialogUserIDLabel { get { return _settingsDialogUserIDLabel; } }

    [SerializeField]
    private LocalizableString _settingsDialogGameServicesIDLabel = null;
    public LocalizableString settingsDialogGameServicesIDLabel { get { return _settingsDialogGameServicesIDLabel; } }

    [SerializeField]
    private LocalizableString _settingsDialogVersionLabel = null;
    public LocalizableString settingsDialogVersionLabel { get { return _settingsDialogVersionLabel; } }

    [SerializeField]
    private LocalizableString _settingsDialogAssetVersionLabel = null;
    public LocalizableString settingsDialogAssetVersionLabel { get { return _settingsDialogAssetVersionLabel; } }
    #endregion

    #region Crate Drop Rates Dialog
    [Header("Crate Drop Rates Dialog")]
    [SerializeField]
    private LocalizableString _crateDropRatesTitle = null;
    public LocalizableString crateDropRatesTitle { get { return _crateDropRatesTitle; } }

    [SerializeField]
    private LocalizableString _crateDropRatesMessage = null;
    public LocalizableString crateDropRatesMessage { get { return _crateDropRatesMessage; } }
    #endregion

    #region Help Dialog
    [Header("Help Dialog")]
    [SerializeField]
    private LocalizableString _helpDialogTitle = null;
    public LocalizableString helpDialogTitle { get { return _helpDialogTitle; } }

    [SerializeField]
    private LocalizableString _helpDialogSupportButton = null;
    public LocalizableString helpDialogSupportButton { get { return _helpDialogSupportButton; } }

    [SerializeField]
    private LocalizableString _helpDialogRestorePurchasesButton = null;
    public LocalizableString helpDialogRestorePurchasesButton { get { return _helpDialogRestorePurchasesButton; } }

    [SerializeField]
    private LocalizableString _helpDialogAdTrackingLabel = null;
    public LocalizableString helpDialogAdTrackingLabel { get { return _helpDialogAdTrackingLabel; } }

    [SerializeField]
    private LocalizableString _helpDialogAdTrackingButtonOptInText = null;
    public LocalizableString helpDialogAdTrackingButtonOptInText { get { return _helpDialogAdTrackingButtonOptInText; } }

    [SerializeField]
    private LocalizableString _helpDialogAdTrackingButtonOptOutText = null;
    public LocalizableString helpDialogAdTrackingButtonOptOutText { get { return _helpDialogAdTrackingButtonOptOutText; } }
    #endregion

    #region Notification Dialog
    [Header("Notifications Dialog")]
    [SerializeField]
    private LocalizableString _notificationDialogTitle = null;
    public LocalizableString notificationDialogTitle { get { return _notificationDialogTitle; } }
    #endregion

    #region Credit Dialog (Awarding Users)
    /// <summary>
    /// The Credit Dialog (Awarding Users) group and the Credits Dialog (Game credits) group below
    /// are separate groups whose getters differ only by creditDialog versus creditsDialog. Callers
    /// must pick the prefix of the dialog they mean.
    /// </summary>
    [Header("Credit Dialog (Awarding Users)")]
    [SerializeField]
    private LocalizableString _creditDialogTitle = null;
    public LocalizableString creditDialogTitle { get { return _creditDialogTitle; } }

    [SerializeField]
    private LocalizableString _creditDialogOkButton = null;
    public LocalizableString creditDialogOkButton { get { return _creditDialogOkButton; } }

    [SerializeField]
    private LocalizableString _creditDialogCharacter = null;
    public LocalizableString creditDialogCharacter { get { return _creditDialogCharacter; } }

    [SerializeField]
    private LocalizableString _creditDialogCardAmount = null;
    public LocalizableString creditDialogCardAmount { get { return _creditDialogCardAmount; } }

    [SerializeField]
    private LocalizableString _creditDialogShardAmount = null;
    public LocalizableString creditDialogShardAmount { get { return _creditDialogShardAmount; } }

    [SerializeField]
    private LocalizableString _creditDialogGoalText = null;
    public LocalizableString creditDialogGoalText { get { return _creditDialogGoalText; } }

    [SerializeField]
    private LocalizableString _creditDialogCostume = null;
    public LocalizableString creditDialogCostume { get { return _creditDialogCostume; } }
    #endregion

    #region Credits Dialog (Game credits)
    [Header("Credits Dialog (Game credits)")]
    [SerializeField]
    private LocalizableString _creditsDialogTitle = null;
    public LocalizableString creditsDialogTitle { get { return _creditsDialogTitle; } }

    [SerializeField]
    private LocalizableString _creditsDialogDeveloper = null;
    public LocalizableString creditsDialogDeveloper { get { return _creditsDialogDeveloper; } }

    [SerializeField]
    private LocalizableString _creditsDialogAudio = null;
    public LocalizableString creditsDialogAudio { get { return _creditsDialogAudio; } }

    [SerializeField]
    private LocalizableString _creditsDialogWriting = null;
    public LocalizableString creditsDialogWriting { get { return _creditsDialogWriting; } }

    [SerializeField]
    private LocalizableString _creditsDialogFontTitle = null;
    public LocalizableString creditsDialogFontTitle { get { return _creditsDialogFontTitle; } }

    [SerializeField]
    private LocalizableString _creditsDialogFontContent = null;
    public LocalizableString creditsDialogFontContent { get { return _creditsDialogFontContent; } }
    #endregion

    #region Offerwall
    [Header("Offerwall")]
    [SerializeField]
    private LocalizableString _offerwallThanksDialogTitle;
    public LocalizableString offerwallThanksDialogTitle { get { return _offerwallThanksDialogTitle; } }

    [SerializeField]
    private LocalizableString _offerwallThanksDialogContent;
    /// <summary>
    /// These two getters are spelled offerwal while their fields and the other offerwall getters
    /// use offerwall. Callers must use the getter names exactly as declared.
    /// </summary>
    public LocalizableString offerwalThanksDialogContent { get { return _offerwallThanksDialogContent; } }

    [SerializeField]
    private LocalizableString _offerwallThanksDialogOkButton;
    public LocalizableString offerwalThanksDialogOkButton { get { return _offerwallThanksDialogOkButton; } }

    [SerializeField]
    private LocalizableString _offerwallCompleteDialogTitle;
    public LocalizableString offerwallCompleteDialogTitle { get { return _offerwallCompleteDialogTitle; } }

    [SerializeField]
    private LocalizableString _offerwallCompleteDialogContentFormat;
    public LocalizableString offerwallCompleteDialogContentFormat { get { return _offerwallCompleteDialogContentFormat; } }
    #endregion

    #region Free Offers Dialog
    [Header("Free Offers Dialog")]
    [SerializeField]
    private LocalizableString _freeOffersDialogTitle = null;
    public LocalizableString freeOffersDialogTitle { get { return _freeOffersDialogTitle; } }

    [SerializeField]
    private LocalizableString _freeOffersDialogFacebookDescription = null;
    public LocalizableString freeOffersDialogFacebookDescription { get { return _freeOffersDialogFacebookDescription; } }

    [SerializeField]
    private LocalizableString _freeOffersDialogTwitterDescription = null;
    public LocalizableString freeOffersDialogTwitterDescription { get { return _freeOffersDialogTwitterDescription; } }

    [SerializeField]
    private LocalizableString _freeOffersDialogInstagramDescription = null;
    public LocalizableString freeOffersDialogInstagramDescription { get { return _freeOffersDialogInstagramDescription; } }

    [SerializeField]
    private LocalizableString _freeOffersDialogEmailSignupDescription = null;
    public LocalizableString freeOffersDialogEmailSignupDescription { get { return _freeOffersDialogEmailSignupDescription; } }

    [SerializeField]
    private LocalizableString _freeOffersDialogOfferWallDescription = null;
    public LocalizableString freeOffersDialogOfferWallDescription { get { return _freeOffersDialogOfferWallDescription; } }

    [SerializeField]
    private LocalizableString _freeOffersDialogCreditMessage = null;
    public LocalizableString freeOffersDialogCreditMessage { get { return _freeOffersDialogCreditMessage; } }
    #endregion

    #region Restore Purchases Dialog
    [Header("Restore Purchases Dialog")]
    [SerializeField]
    private LocalizableString _restorePurchasesErrorDialogTitle = null;
    public LocalizableString restorePurchasesErrorDialogTitle { get { return _restorePurchasesErrorDialogTitle; } }

    [SerializeField]
    private LocalizableString _restorePurchasesSuccessDialogTitle = null;
    public LocalizableString restorePurchasesSuccessDialogTitle { get { return _restorePurchasesSuccessDialogTitle; } }

    [SerializeField]
    private LocalizableString _restorePurchasesSuccessDialogContent = null;
    public LocalizableString restorePurchasesSuccessDialogContent { get { return _restorePurchasesSuccessDialogContent; } }
    #endregion

    #region Boss Event Dialog

    /// <summary>
    /// bossEventDialogTip and bossLoseDialogTip here are different fields from
    /// bossFinaleLoseDialogTip in the Season Finale Boss group.
    /// </summary>
    [Header("Boss Event Dialog")]
    
    [SerializeField]
    private LocalizableString _bossEventDialogTitle;
    public LocalizableString bossEventDialogTitle { get { return _bossEventDialogTitle; } }

    [SerializeField]
    private LocalizableString _bossEventDialogStealingText;
    public LocalizableString bossEventDialogStealingText { get { return _bossEventDialogStealingText; } }

    [SerializeField]
    private LocalizableString _bossEventDialogTip;
    public LocalizableString bossEventDialogTip { get { return _bossEventDialogTip; } }

    [SerializeField]
    private LocalizableString _bossLoseDialogTip = null;
    public LocalizableString bossLoseDialogTip { get { return _bossLoseDialogTip; } }
    #endregion

    #region Time Skip Dialogs
    [Header("Time Skip Dialogs")]
    [SerializeField]
    private LocalizableString _timeSkipConfirmDialogText = null;
    public LocalizableString timeSkipConfirmDialogText { get { return _timeSkipConfirmDialogText; } }

    [SerializeField]
    private LocalizableString _timeSkipConfirmButtonText = null;
    public LocalizableString timeSkipConfirmButtonText { get { return _timeSkipConfirmButtonText; } }

    [SerializeField]
    private LocalizableString _timeSkipHoursLaterDialogText = null;
    public LocalizableString timeSkipHoursLaterDialogText { get { return _timeSkipHoursLaterDialogText; } }

    [SerializeField]
    private LocalizableString _timeSkipDaysLaterDialogText = null;
    public LocalizableString timeSkipDaysLaterDialogText { get { return _timeSkipDaysLaterDialogText; } }

    [SerializeField]
    private LocalizableString _timeSkipCompleteHoursDialogText = null;
    public LocalizableString timeSkipCompleteHoursDialogText { get { return _timeSkipCompleteHoursDialogText; } }

    [SerializeField]
    private LocalizableString _timeSkipCompleteDaysDialogText = null;
    public LocalizableString timeSkipCompleteDaysDialogText { get { return _timeSkipCompleteDaysDialogText; } }

    [SerializeField]
    private LocalizableString _timeSkipCompleteButtonText = null;
    public LocalizableString timeSkipCompleteButtonText { get { return _timeSkipCompleteButtonText; } }
    #endregion

    #region Rate Game Dialogs
    [Header("Rate Game Dialogs")]
    [SerializeField]
    private LocalizableString _likeGameDialogTitle = null;
    public LocalizableString likeGameDialogTitle { get { return _likeGameDialogTitle; } }

    [SerializeField]
    private LocalizableString _likeGameButton = null;
    public LocalizableString likeGameButton { get { return _likeGameButton; } }

    [SerializeField]
    private LocalizableString _hateGameButton = null;
    public LocalizableString hateGameButton { get { return _hateGameButton; } }

    [SerializeField]
    private LocalizableString _likeGameContent = null;
    public LocalizableString likeGameContent { get { return _likeGameContent; } }

    [SerializeField]
    private LocalizableString _rateGameDialogTitle = null;
    public LocalizableString rateGameDialogTitle { get { return _rateGameDialogTitle; } }

    [SerializeField]
    private LocalizableString _rateGameTapToRate = null;
    public LocalizableString rateGameTapToRate { get { return _rateGameTapToRate; } }

    [SerializeField]
    private LocalizableString _rateGameButton = null;
    public LocalizableString rateGameButton { get { return _rateGameButton; } }

    [SerializeField]
    private LocalizableString _leaveFeedbackDialogTitle = null;
    public LocalizableString leaveFeedbackDialogTitle { get { return _leaveFeedbackDialogTitle; } }

    [SerializeField]
    private LocalizableString _leaveFeedbackButton = null;
    public LocalizableString leaveFeedbackButton { get { return _leaveFeedbackButton; } }

    [SerializeField]
    private LocalizableString _dontLeaveFeedbackButton = null;
    public LocalizableString dontLeaveFeedbackButton { get { return _dontLeaveFeedbackButton; } }

    [SerializeField]
    private LocalizableString _leaveFeedbackContent = null;
    public LocalizableString leaveFeedbackContent { get { return _leaveFeedbackContent; } }

    [SerializeField]
    private LocalizableString _rateLaterDialogTitle = null;
    public LocalizableString rateLaterDialogTitle { get { return _rateLaterDialogTitle; } }

    [SerializeField]
    private LocalizableString _rateLaterButtonNever = null;
    public LocalizableString rateLaterButtonNever { get { return _rateLaterButtonNever; } }

    [SerializeField]
    private LocalizableString _rateLaterButtonLater = null;
    public LocalizableString rateLaterButtonLater { get { return _rateLaterButtonLater; } }

    [SerializeField]
    private LocalizableString _rateLaterContent = null;
    public LocalizableString rateLaterContent { get { return _rateLaterContent; } }

    [SerializeField]
    private LocalizableString _nativeRateGameTitle;
    public LocalizableString nativeRateGameTitle { get { return _nativeRateGameTitle; } }

    [SerializeField]
    private LocalizableString _nativeRateGameContent;
    public LocalizableString nativeRateGameContent { get { return _nativeRateGameContent; } }

    [SerializeField]
    private LocalizableString _nativeRateGameYesButton;
    public LocalizableString nativeRateGameYesButton { get { return _nativeRateGameYesButton; } }

    [SerializeField]
    private LocalizableString _nativeRateGameNoButton;
    public LocalizableString nativeRateGameNoButton { get { return _nativeRateGameNoButton; } }

    #endregion

    #region Rarity
    /// <summary>
    /// GetRarityString reads these four fields directly. A tier added to ItemRarity shows the
    /// common label until it gets both a field here and a case in that method.
    /// </summary>
    [Header("Rarity")]
    [SerializeField]
    private LocalizableString _rarityCommon;
    public LocalizableString rarityCommon { get { return _rarityCommon; } }

    [SerializeField]
    private LocalizableString _rarityRare;
    public LocalizableString rarityRare { get { return _rarityRare; } }

    [SerializeField]
    private LocalizableString _rarityEpic;
    public LocalizableString rarityEpic { get { return _rarityEpic; } }

    [SerializeField]
    private LocalizableString _rarityLegendary;
    public LocalizableString rarityLegendary { get { return _rarityLegendary; } }
    #endregion

    #region Currency
    /// <summary>
    /// GetMainContentCurrencyString maps Cash, HashCoins and Liquor to the first three fields here.
    /// Any other Currency value is labelled with _currencyCash.
    /// </summary>
    [Header("Currency")]
    [SerializeField]
    private LocalizableString _currencyCash;
    public LocalizableString currencyCash { get { return _currencyCash; } }

    [SerializeField]
    private LocalizableString _currencyHashCoins;
    public LocalizableString currencyHashCoins { get { return _currencyHashCoins; } }

    [SerializeField]
    private LocalizableString _currencyLiquors;
    public LocalizableString currencyLiquors { get { return _currencyLiquors; } }

    [SerializeField]
    private LocalizableString _currencyShards;
    public LocalizableString currencyShards { get { return _currencyShards; } }

    
    #endregion

    #region Video Ads
    /// <summary>
    /// Rewarded and non-rewarded ads have their own no-ads title and content fields, so the two
    /// cases can carry different wording. The getter names use both videoAds and videoAd prefixes
    /// as declared.
    /// </summary>
    [Header("Video Ads")]
    [SerializeField]
    private LocalizableString _videoAdsNoAdsAvailableTitle = null;
    public LocalizableString videoAdsNoAdsAvailableTitle { get { return _videoAdsNoAdsAvailableTitle; } }

    [SerializeField]
    private LocalizableString _videoAdsNoAdsAvailableContent = null;
    public LocalizableString videoAdsNoAdsAvailableContent { get { return _videoAdsNoAdsAvailableContent; } }

    [SerializeField]
    private LocalizableString _videoAdsNoAdsAvailableTitleRewarded = null;
    public LocalizableString videoAdsNoAdsAvailableTitleRewarded { get { return _videoAdsNoAdsAvailableTitleRewarded; } }

    [SerializeField]
    private LocalizableString _videoAdsNoAdsAvailableRewardedContent = null;
    public LocalizableString videoAdsNoAdsAvailableRewardedContent { get { return _videoAdsNoAdsAvailableRewardedContent; } }

    [SerializeField]
    private LocalizableString _videoAdsErrorTitle = null;
    public LocalizableString videoAdsErrorTitle { get { return _videoAdsErrorTitle; } }

    [SerializeField]
    private LocalizableString _videoAdsErrorContent = null;
    public LocalizableString videoAdsErrorContent { get { return _videoAdsErrorContent; } }

    [SerializeField]
    private LocalizableString _videoAdsUserSkippedTitle = null;
    public LocalizableString videoAdsUserSkippedTitle { get { return _videoAdsUserSkippedTitle; } }

    [SerializeField]
    private LocalizableString _videoAdsUserSkippedContent = null;
    public LocalizableString videoAdsUserSkippedContent { get { return _videoAdsUserSkippedContent; } }

    [SerializeField]
    private LocalizableString _videoAdsSuccessDialogTitle = null;
    public LocalizableString videoAdsSuccessDialogTitle { get { return _videoAdsSuccessDialogTitle; } }

    [SerializeField]
    private LocalizableString _videoAdSuccessDialogMaximumBonus = null;
    public LocalizableString videoAdSuccessDialogMaximumBonus { get { return _videoAdSuccessDialogMaximumBonus; } }

    [SerializeField]
    private LocalizableString _videoAdsSuccessDialogOKButton = null;
    public LocalizableString videoAdsSuccessDialogOKButton { get { return _videoAdsSuccessDialogOKButton; } }

    [SerializeField]
    private LocalizableString _videoAdConfirmDialogTitle;
    public LocalizableString videoAdConfirmDialogTitle { get { return _videoAdConfirmDialogTitle; } }

    [SerializeField]
    private LocalizableString _videoAdConfirmDialogContentHeading;
    public LocalizableString videoAdConfirmDialogContentHeading { get { return _videoAdConfirmDialogContentHeading; } }

    [SerializeField]
    private LocalizableString _videoAdConfirmDialogFor;
    public LocalizableString videoAdConfirmDialogFor { get { return _videoAdConfirmDialogFor; } }

    [SerializeField]
    private LocalizableString _videoAdConfirmDialogProfitsDoubled;
    public LocalizableString videoAdConfirmDialogProfitsDoubled { get { return _videoAdConfirmDialogProfitsDoubled; } }

    [SerializeField]
    private LocalizableString _videoAdConfirmDialogWatchAnother;
    public LocalizableString videoAdConfirmDialogWatchAnother { get { return _videoAdConfirmDialogWatchAnother; } }

    [SerializeField]
    private LocalizableString _videoAdConfirmDialogOKButton;
    public LocalizableString videoAdConfirmDialogOKButton { get { return _videoAdConfirmDialogOKButton; } }

    [SerializeField]
    private LocalizableString _videoAdConfirmDialogAddHours;
    public LocalizableString videoAdConfirmDialogAddHours { get { return _videoAdConfirmDialogAddHours; } }

    #endregion

    #region Season Finale Boss
    /// <summary>
    /// The add-time texts sit in this group, separate from the Time Skip Dialogs group, and each is
    /// read only through its own getter.
    /// </summary>
    [Header("Season Finale Boss")]
    [SerializeField]
    private LocalizableString _bossFinaleWinDialogTitle = null;
    public LocalizableString bossFinaleWinDialogTitle { get { return _bossFinaleWinDialogTitle; } }

    [SerializeField]
    private LocalizableString _bossFinaleWinDialogContent = null;
    public LocalizableString bossFinaleWinDialogContent { get { return _bossFinaleWinDialogContent; } }

    [SerializeField]
    private LocalizableString _bossFinaleLoseDialogTitle = null;
    public LocalizableString bossFinaleLoseDialogTitle { get { return _bossFinaleLoseDialogTitle; } }

    [SerializeField]
    private LocalizableString _bossFinaleLoseDialogContent = null;
    public LocalizableString bossFinaleLoseDialogContent { get { return _bossFinaleLoseDialogContent; } }

    [SerializeField]
    private LocalizableString _bossFinaleLoseDialogTip = null;
    public LocalizableString bossFinaleLoseDialogTip { get { return _bossFinaleLoseDialogTip; } }

    [SerializeField]
    private LocalizableString _addTimeDialogTitle = null;
    public LocalizableString addTimeDialogTitle { get { return _addTimeDialogTitle; } }

    [SerializeField]
    private LocalizableString _addTimeDialogDescriptionText = null;
    public LocalizableString addTimeDialogDescriptionText { get { return _addTimeDialogDescriptionText; } }

    [SerializeField]
    private LocalizableString _addTimeDialogNoButtonText = null;
    public LocalizableString addTimeDialogNoButtonText { get { return _addTimeDialogNoButtonText; } }
    #endregion

    #region Trading
    [Header("Trading")]
    [SerializeField]
    private LocalizableString _tradeDialogGotItText;
    public LocalizableString tradeDialogGotItText { get { return _tradeDialogGotItText; } }

    [SerializeField]
    private LocalizableString _tradeDialogNeedItText;
    public LocalizableString tradeDialogNeedItText { get { return _tradeDialogNeedItText; } }

    [SerializeField]
    private LocalizableString _tradeDialogYouHaveText;
    public LocalizableString tradeDialogYouHaveText { get { return _tradeDialogYouHaveText; } }

    [SerializeField]
    private LocalizableString _tradeDialogYesButtonText;
    public LocalizableString tradeDialogYesButtonText { get { return _tradeDialogYesButtonText; } }

    [SerializeField]
    private LocalizableString _tradeDialogNoButtonText;
    public LocalizableString tradeDialogNoButtonText { get { return _tradeDialogNoButtonText; } }

    [SerializeField]
    private LocalizableString _tradeDialogWaitButtonText;
    public LocalizableString tradeDialogWaitButtonText { get { return _tradeDialogWaitButtonText; } }

    [SerializeField]
    private LocalizableString _tradeCompleteDialogTitleText;
    public LocalizableString tradeCompleteDialogTitleText { get { return _tradeCompleteDialogTitleText; } }

    [SerializeField]
    private LocalizableString _tradeCompleteDialogOKButtonText;
    public LocalizableString tradeCompleteDialogOKButtonText { get { return _tradeCompleteDialogOKButtonText; } }
    #endregion

    #region Purchases
    /// <summary>
    /// free is a separate field from upgradeButtonFree, and purchaseErrorReloadMessage is separate
    /// from reloadGame and purchaseErrorMessage. Each text is edited on its own.
    /// </summary>
    [Header("Purchases")]
    [SerializeField]
    private LocalizableString _purchaseSuccessful;
    public LocalizableString purchaseSuccessful { get { return _purchaseSuccessful; } }

    [SerializeField]
    private LocalizableString _purchaseSuccessfulMessage;
    public LocalizableString purchaseSuccessfulMessage { get { return _purchaseSuccessfulMessage; } }

    [SerializeField]
    private LocalizableString _purchaseErrorMessage;
    public LocalizableString purchaseErrorMessage { get { return _purchaseErrorMessage; } }

    [SerializeField]
    private LocalizableString _purchaseErrorReloadMessage;
    public LocalizableString purchaseErrorReloadMessage { get { return _purchaseErrorReloadMessage; } }

    [SerializeField]
    private LocalizableString _free;
    public LocalizableString free { get { return _free; } }

    [SerializeField]
    private LocalizableString _bestDeal;
    public LocalizableString bestDeal { get { return _bestDeal; } }
    #endregion

    #region ZenDesk
    [Header("ZenDesk")]
    [SerializeField]
    private LocalizableString _zenDeskTitle;
    public LocalizableString zenDeskTitle { get { return _zenDeskTitle; } }

    [SerializeField]
    private LocalizableString _zenDeskContent;
    public LocalizableString zenDeskContent { get { return _zenDeskContent; } }

    [SerializeField]
    private LocalizableString _zenDeskGetHelp;
    public LocalizableString zenDeskGetHelp { get { return _zenDeskGetHelp; } }

    [SerializeField]
    private LocalizableString _zenDeskHelpCenter;
    public LocalizableString zenDeskHelpCenter { get { return _zenDeskHelpCenter; } }

    [SerializeField]
    private LocalizableString _zenDeskCreateTicket;
    public LocalizableString zenDeskCreateTicket { get { return _zenDeskCreateTicket; } }

    [SerializeField]
    private LocalizableString _zenDeskViewTickets;
    public LocalizableString zenDeskViewTickets { get { return _zenDeskViewTickets; } }
    #endregion

    #region New Goals
    /// <summary>
    /// Goal texts are one field per goal requirement. Nothing in this class chooses among them; the
    /// caller picks the getter that matches a goal.
    /// </summary>
    [Header("Goals")]
    [SerializeField]
    private LocalizableString _goalCashRequired = null;
    public LocalizableString goalCashRequired { get { return _goalCashRequired; } }

    [SerializeField]
    private LocalizableString _goalCashCollectRequired = null;
    public LocalizableString goalCashCollectRequired { get { return _goalCashCollectRequired; } }

    [SerializeField]
    private LocalizableString _goalLiquorCollectRequired = null;
    public LocalizableString goalLiquorCollectRequired { get { return _goalLiquorCollectRequired; } }

    [SerializeField]
    private LocalizableString _goalSpendLiquorRequired = null;
    public LocalizableString goalSpendLiquorRequired { get { return _goalSpendLiquorRequired; } }

    [SerializeField]
    private LocalizableString _goalSpendHashCoinsRequired = null;
    public LocalizableString goalSpendHashCoinsRequired { get { return _goalSpendHashCoinsRequired; } }

    [SerializeField]
    private LocalizableString _goalCardsCollectRequired = null;
    public LocalizableString goalCardsCollectRequired { get { return _goalCardsCollectRequired; } }

    [SerializeField]
    private LocalizableString _goalBusinessLevelRequired = null;
    public LocalizableString goalBusinessLevelRequired { get { return _goalBusinessLevelRequired; } }

    [SerializeField]
    private LocalizableString _goalNumberOfBusinessLevelRequired = null;
    public LocalizableString goalNumberOfBusinessLevelRequired { get { return _goalNumberOfBusinessLevelRequired; } }

    [SerializeField]
    private LocalizableString _goalCharacterToUpgrade = null;
    public LocalizableString goalCharacterToUpgrade { get { return _goalCharacterToUpgrade; } }

    [SerializeField]
    private LocalizableString _goalBusinessToUpgrade = null;
    public LocalizableString goalBusinessToUpgrade { get { return _goalBusinessToUpgrade; } }

    [SerializeField]
    private LocalizableString _goalNumberOfBusinessesToUpgrade = null;
    public LocalizableString goalNumberOfBusinessesToUpgrade { get { return _goalNumberOfBusinessesToUpgrade; } }

    [SerializeField]
    private LocalizableString _goalNumberOfCharactersToUpgrade = null;
    public LocalizableString goalNumberOfCharactersToUpgrade { get { return _goalNumberOfCharactersToUpgrade; } }

    [SerializeField]
    private LocalizableString _goalNumberOfBusinessUpgradesRequired = null;
    public LocalizableString goalNumberOfBusinessUpgradesRequired{ get { return _goalNumberOfBusinessUpgradesRequired; } }

    [SerializeField]
    private LocalizableString _goalNumberOfCharacterUpgradesRequired = null;
    public LocalizableString goalNumberOfCharacterUpgradesRequired { get { return _goalNumberOfCharacterUpgradesRequired; } }

    [SerializeField]
    private LocalizableString _goalBusinessToPurchaseAutoCollect = null;
    public LocalizableString goalBusinessToPurchaseAutoCollect { get { return _goalBusinessToPurchaseAutoCollect; } }

    [SerializeField]
    private LocalizableString _goalTotalCustomersRequired = null;
    public LocalizableString goalTotalCustomersRequired { get { return _goalTotalCustomersRequired; } }

    [SerializeField]
    private LocalizableString _goalCustomersToPurchase = null;
    public LocalizableString goalCustomersToPurchase { get { return _goalCustomersToPurchase; } }

    [SerializeField]
    private LocalizableString _goalBusinessToCollectFrom = null;
    public LocalizableString goalBusinessToCollectFrom { get { return _goalBusinessToCollectFrom; } }

    [SerializeField]
    private LocalizableString _goalBusinessToOwn = null;
    public LocalizableString goalBusinessToOwn { get { return _goalBusinessToOwn; } }

    [SerializeField]
    private LocalizableString _goalLowCratesToOpen = null;
    public LocalizableString goalLowCratesToOpen { get { return _goalLowCratesToOpen; } }

    [SerializeField]
    private LocalizableString _goalMidCratesToOpen = null;
    public LocalizableString goalMidCratesToOpen { get { return _goalMidCratesToOpen; } }

    [SerializeField]
    private LocalizableString _goalHighCratesToOpen = null;
    public LocalizableString goalHighCratesToOpen { get { return _goalHighCratesToOpen; } }
    
    [SerializeField]
    private LocalizableString _goalTimerCratesToOpen = null;
    public LocalizableString goalTimerCratesToOpen { get { return _goalTimerCratesToOpen; } }

    [SerializeField]
    private LocalizableString _goalBreakpointCratesToOpen = null;
    public LocalizableString goalBreakpointCratesToOpen { get { return _goalBreakpointCratesToOpen; } }

    [SerializeField]
    private LocalizableString _goalNumberOfTradesRequired = null;
    public LocalizableString goalNumberOfTradesRequired { get { return _goalNumberOfTradesRequired; } }

    #endregion
    #endregion

    #region Arrays
    /// <summary>
    /// Wraps one LocalizableString so that RandomLocalizedStringArray can store an array of them as
    /// serialized elements. The wrapper is private to this class, and its value is read only by
    /// GetRandomString.
    /// </summary>
    [Serializable]
    private class LocalizableStringWrapper
    {
        /// <summary>
        /// The wrapped text, set per array element in the Inspector.
        /// </summary>
        [SerializeField]
        private LocalizableString _value = null;
        public LocalizableString value { get { return _value; } }
    }

    #region Loading Screen
    /// <summary>
    /// The pool behind GetRandomTip. It has no public getter, so random picks are the only way to
    /// read it, and its no-repeat state is its own, separate from the liquor dialog pools.
    /// </summary>
    [Header("Loading Screen")]
    [SerializeField]
    private RandomLocalizedStringArray _tips;
    #endregion

    #region Liquor Video Ads
    [Header("Liquor Video Ads")]
    [SerializeField]
    private LocalizableString _liquorVideoAdsDialogTitle = null;
    public LocalizableString liquorVideoAdsDialogTitle { get { return _liquorVideoAdsDialogTitle; } }

    [SerializeField]
    private LocalizableString _liquorVideoAdsWatchVideo = null;
    public LocalizableString liquorVideoAdsWatchVideo { get { return _liquorVideoAdsWatchVideo; } }

    [SerializeField]
    private LocalizableString _liquorVideoAdsWatchNow = null;
    public LocalizableString liquorVideoAdsWatchNow { get { return _liquorVideoAdsWatchNow; } }

    [SerializeField]
    private LocalizableString _liquorVideoAdsCancel = null;
    public LocalizableString liquorVideoAdsCancel { get { return _liquorVideoAdsCancel; } }

    [SerializeField]
    private LocalizableString _liquorVideoAdsHeresLiquor = null;
    public LocalizableString liquorVideoAdsHeresLiquor { get { return _liquorVideoAdsHeresLiquor; } }

    /// <summary>
    /// A serialized list of localizable strings that returns one at random per call. When it has
    /// two or more entries, it does not return the same index twice in a row. The only state is
    /// _lastIndex in memory, which is shared by every caller of the same instance; because main
    /// hands out one asset, that means every caller in the game.
    /// </summary>
    [Serializable]
    public class RandomLocalizedStringArray
    {
        /// <summary>
        /// _lastIndex stores a position in this array, not a text. Two entries with identical text
        /// can therefore still appear back to back.
        /// </summary>
        [SerializeField]
        private LocalizableStringWrapper[] _strings;

        /// <summary>
        /// NonSerialized keeps _lastIndex out of the asset, so the previous pick is not saved with
        /// it. The starting value of -1 matches no real index, so the first roll is accepted as it
        /// is.
        /// </summary>
        [NonSerialized]
        private int _lastIndex = -1;

        /// <summary>
        /// Returns the localized text of one entry, or an empty string for an empty pool. Only the
        /// many-entry path updates _lastIndex.
        /// </summary>
        public string GetRandomString()
        {
            // An empty pool gives string.Empty instead of a roll. _strings must not be null,
            // because Length is read without a check.
            if (_strings.Length == 0)
            {
                return string.Empty;
            }

            // With a single entry and _lastIndex at 0, the re-roll loop below could never finish.
            // The single entry is therefore returned directly, and _lastIndex is left as it was.
            if (_strings.Length == 1)
            {
                return _strings[0].value.GetLocalized();
            }

            // -1 is only a start value; the do-while always assigns at least one roll before the
            // comparison.
            int index = -1;
            do
            {
                // Range with int arguments excludes the upper bound, so index runs from 0 to
                // Length - 1. The loop throws away a roll equal to the last pick: with three
                // entries and _lastIndex 1, a roll of 1 is re-rolled and a roll of 2 is kept. With
                // exactly two entries, the results strictly alternate after the first call.
                index = UnityEngine.Random.Range(0, _strings.Length);
            }
            while (index == _lastIndex);

            // Recording the pick is what lets the next call avoid it.
            _lastIndex = index;

            return _strings[index].value.GetLocalized();
        }
    }

    /// <summary>
    /// The pool behind GetRandomLiquorDialog. It has no public getter and keeps its own no-repeat
    /// state, separate from the other pools.
    /// </summary>
    [SerializeField]
    private RandomLocalizedStringArray _mapScreenVideoAdsGetLiquorDialog;

    /// <summary>
    /// The pool behind GetRandomAwardedLiquorDialog. Its _lastIndex is independent of
    /// _mapScreenVideoAdsGetLiquorDialog, so the two dialogs can land on the same position in their
    /// own arrays.
    /// </summary>
    [SerializeField]
    private RandomLocalizedStringArray _mapScreenVideoAdsAwardedLiquorDialog;
    #endregion

    #region Promos
    [Header("Promos")]
    [SerializeField]
    private LocalizableString _promoLastChance = null;
    public LocalizableString promoLastChance { get { return _promoLastChance; } }

    [SerializeField]
    private LocalizableString _promoNewCharacter = null;
    public LocalizableString promoNewCharacter { get { return _promoNewCharacter; } }

    [SerializeField]
    private LocalizableString _promoCardCountFormat = null;
    public LocalizableString promoCardCountFormat { get { return _promoCardCountFormat; } }

    [SerializeField]
    private LocalizableString _promoValueFormat = null;
    public LocalizableString promoValueFormat { get { return _promoValueFormat; } }

    [SerializeField]
    private LocalizableString _promoBuyButton = null;
    public LocalizableString promoBuyButton { get { return _promoBuyButton; } }

    [SerializeField]
    private LocalizableString _promoDontBuyButton = null;
    public LocalizableString promoDontBuyButton { get { return _promoDontBuyButton; } }
    #endregion

    #region Trunk Confirm Dialog
    [Header("Trunk Confirm Dialog")]
    [SerializeField]
    private LocalizableString _crateConfirmDialogMessage = null;
    public LocalizableString crateConfirmDialogMessage { get { return _crateConfirmDialogMessage; } }

    [SerializeField]
    private LocalizableString _crateConfirmLiquorAmount= null;
    public LocalizableString crateConfirmLiquorAmount { get { return _crateConfirmLiquorAmount; } }

    [SerializeField]
    private LocalizableString _crateConfirmCardAmount = null;
    public LocalizableString crateConfirmCardAmount { get { return _crateConfirmCardAmount; } }

    [SerializeField]
    private LocalizableString _crateConfirmCashAmount = null;
    public LocalizableString crateConfirmCashAmount { get { return _crateConfirmCashAmount; } }
    #endregion

    #region Hashcoin Upsell Dialog
    [Header("Hashcoin Upsell Dialog")]
    [SerializeField]
    private LocalizableString _hashcoinUpsellTitle = null;
    public LocalizableString hashcoinUpsellTitle { get { return _hashcoinUpsellTitle; } }

    [SerializeField]
    private LocalizableString _hashcoinUpsellGetHashcoins = null;
    public LocalizableString hashcoinUpsellGetHashcoins { get { return _hashcoinUpsellGetHashcoins; } }

    [SerializeField]
    private LocalizableString _hashcoinUpsellFreeHashcoins = null;
    public LocalizableString hashcoinUpsellFreeHashcoins { get { return _hashcoinUpsellFreeHashcoins; } }
    #endregion

    #region Purchase Business Renovation Dialog
    [Header("Purchase Business Renovation Dialog")]
    [SerializeField]
    private LocalizableString _renovationPurchaseNoWay = null;
    public LocalizableString renovationPurchaseNoWay { get { return _renovationPurchaseNoWay; } }

    [SerializeField]
    private LocalizableString _renovationPurchaseMissing = null;
    public LocalizableString renovationPurchaseMissing { get { return _renovationPurchaseMissing; } }
    #endregion

    #region Confirm Exit Dialog
    [Header("Confirm Exit Dialog")]
    [SerializeField]
    private LocalizableString _confirmExitYup = null;
    public LocalizableString confirmExitYup { get { return _confirmExitYup; } }

    [SerializeField]
    private LocalizableString _confirmExitContentText = null;
    public LocalizableString confirmExitContentText { get { return _confirmExitContentText; } }

    [SerializeField]
    private LocalizableString _confirmExitTitle = null;
    public LocalizableString confirmExitTitle { get { return _confirmExitTitle; } }
    #endregion

    #region Connection Lost Dialog
    [Header("Connection Lost Dialog")]
    [SerializeField]
    private LocalizableString _connectionLostTitle = null;
    /// <summary>
    /// The getters in this group start with a capital letter, unlike the rest of the class. Callers
    /// must write ConnectionLostTitle and ConnectionLostMessage as declared.
    /// </summary>
    public LocalizableString ConnectionLostTitle { get { return _connectionLostTitle; } }

    [SerializeField]
    private LocalizableString _connectionLostMessage = null;
    public LocalizableString ConnectionLostMessage { get { return _connectionLostMessage; } }
    #endregion

    #region ToS/PP Dialog
    [Header("ToS/PP Dialog")]
    [SerializeField]
    private LocalizableString _tosTitle = null;
    public LocalizableString tosTitle { get { return _tosTitle; } }

    [SerializeField]
    private LocalizableString _tosDescription = null;
    public LocalizableString tosDescription { get { return _tosDescription; } }

    [SerializeField]
    private LocalizableString _tosTermsButton;
    public LocalizableString tosTermsButton { get { return _tosTermsButton; } }

    [SerializeField]
    private LocalizableString _tosPrivacyButton;
    public LocalizableString tosPrivacyButton { get { return _tosPrivacyButton; } }

    [SerializeField]
    private LocalizableString _tosAcceptButton;
    public LocalizableString tosAcceptButton { get { return _tosAcceptButton; } }
    #endregion

    #region Previous Event Rewards
    [Header("Previous Event Rewards")]
    [SerializeField]
    private LocalizableString _collectPreviousRewardsButton = null;
    public LocalizableString collectPreviousRewardsButton { get { return _collectPreviousRewardsButton; } }

    [SerializeField]
    private LocalizableString _collectPreviousRewardsDialogTitle = null;
    public LocalizableString collectPreviousRewardsDialogTitle { get { return _collectPreviousRewardsDialogTitle; } }

    [SerializeField]
    private LocalizableString _collectPreviousRewardsDialogLiquorBonusTitle = null;
    public LocalizableString collectPreviousRewardsDialogLiquorBonusTitle { get { return _collectPreviousRewardsDialogLiquorBonusTitle; } }

    [SerializeField]
    private LocalizableString _collectPreviousRewardsDialogButton = null;
    public LocalizableString collectPreviousRewardsDialogButton { get { return _collectPreviousRewardsDialogButton; } }
    #endregion

    #region News
    [Header("News")]
    [SerializeField]
    private LocalizableString _newsButtonText = null;
    public LocalizableString newsButtonText { get { return _newsButtonText; } }
    #endregion

    #endregion

    #region Public Methods
    /// <summary>
    /// Reads the content mode from UserData.current on every call. The same currency can therefore
    /// get a different name once the player switches between permanent content and a time-limited
    /// event. UserData.current must be set before this is called.
    /// </summary>
    public string GetCurrencyString(UserData.Currency currency)
    {
        return GetCurrencyString(currency, UserData.current.contentMode);
    }
    /// <summary>
    /// Lets a caller ask for the name under a specific content mode, for example the permanent name
    /// while an event is active, without changing UserData.
    /// </summary>
    public string GetCurrencyString(UserData.Currency currency, UserData.Content contentMode)
    {
        // Permanent content uses this asset's own currency names, and a time-limited event may
        // supply its own names.
        switch (contentMode)
        {
            case UserData.Content.Permanent:
                return GetMainContentCurrencyString(currency);
            case UserData.Content.TimeLimitedEvent:
                // Event names can override the base names, with a fallback to them when the event
                // provides none.
                return GetAltCurrencyString(currency);
            default:
                // Any other content mode gives an empty string rather than a fallback name, so a
                // mode added to UserData.Content shows blank text until it gets a case here.
                return string.Empty;
        }
    }
    /// <summary>
    /// Maps each ItemRarity value to its localized label with one GetLocalized call.
    /// </summary>
    public string GetRarityString(ItemRarity rarity)
    {
        switch (rarity)
        {
            case ItemRarity.Common:
                return _rarityCommon.GetLocalized();
            case ItemRarity.Rare:
                return _rarityRare.GetLocalized();
            case ItemRarity.Epic:
                return _rarityEpic.GetLocalized();
            case ItemRarity.Legendary:
                return _rarityLegendary.GetLocalized();

            // Values outside the four cases, such as a tier added later or an integer cast to
            // ItemRarity, get the common label. It is read through the rarityCommon getter, which
            // returns the same field as the Common case.
            default:
                return rarityCommon.GetLocalized();
        }
    }
    /// <summary>
    /// Each call may return a different tip; the no-repeat rule and the empty-pool result come from
    /// RandomLocalizedStringArray.GetRandomString.
    /// </summary>
    public string GetRandomTip()
    {
        return _tips.GetRandomString();
    }
    /// <summary>
    /// A random line from the get-liquor pool, with the same no-repeat rule as tips.
    /// </summary>
    public string GetRandomLiquorDialog()
    {
        return _mapScreenVideoAdsGetLiquorDialog.GetRandomString();
    }
    /// <summary>
    /// A random line from the awarded-liquor pool, tracked separately from the get-liquor pool.
    /// </summary>
    public string GetRandomAwardedLiquorDialog()
    {
        return _mapScreenVideoAdsAwardedLiquorDialog.GetRandomString();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Base currency names, used for permanent content and as the fallback for events. Each of the
    /// three cases reads a field from the Currency group, not the Currencies group.
    /// </summary>
    private string GetMainContentCurrencyString(UserData.Currency currency)
    {
        switch (currency)
        {
            case UserData.Currency.Cash:
                return _currencyCash.GetLocalized();
            case UserData.Currency.HashCoins:
                return _currencyHashCoins.GetLocalized();
            case UserData.Currency.Liquor:
                return _currencyLiquors.GetLocalized();
            default:
                // Any Currency value without its own case is shown with the cash label instead of
                // failing.
                return _currencyCash.GetLocalized();
        }
    }
    /// <summary>
    /// Event-mode currency names: the event's override when it has one, otherwise the base name.
    /// </summary>
    private string GetAltCurrencyString(UserData.Currency currency)
    {
        // Asks the current event data for a localized override for this currency.
        // DataManager.instance.eventData must be available whenever this path runs, that is,
        // whenever content mode is TimeLimitedEvent.
        string result = DataManager.instance.eventData.GetLocalizaedAltCurrencyName(currency);
        // A null or empty answer means the event does not rename this currency. For example, an
        // event that renames only Cash still gets the normal liquor label for Liquor from
        // GetMainContentCurrencyString.
        if(string.IsNullOrEmpty(result))
        {
            result = GetMainContentCurrencyString(currency);
        }
        // The result is either the event name or the base name. It is empty only if both lookups
        // produce empty text.
        return result;
    }
    #endregion
}
