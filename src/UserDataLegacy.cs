/*
 * Reads an old-format save record through typed getters over a GSObject store and converts it into
 * the current user and progress structures. Each getter looks up one stored key with GetProperty,
 * passing either a default value or a factory for when the key is absent. List-shaped keys are
 * exposed as enumerables. GenerateUser copies account-wide settings, hash coins and claimed credit
 * IDs into a new User. GeneratePermanentProgressData copies game progress, businesses and
 * characters into a new UserProgressData, and each converter returns a freshly built object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Core;
using SoltaVex.GenericStore;

/// <summary>
/// This class must really never change! This represents the format of the legacy user save data.
/// This is currently only used to convert the old user save data to the current new format.
/// DO NOT CHANGE!.
/// </summary>
public class UserDataLegacy : GSObject {
  /// <summary>
  /// Plain auto-property rather than a stored key, so it keeps DateTime's default unless the caller
  /// sets it before conversion; GeneratePermanentProgressData copies it into lastActiveTime.
  /// </summary>
  public DateTime lastModifiedTime { get; set; }
  /// <summary>
  /// When the key is missing, the version of the running bundle is returned instead.
  /// </summary>
  public string clientVersion { get { return GetProperty<string>(TrackedBundleVersion.Current.version, "clientVersion"); } }
  public bool isSignedIntoNativeGameServices { get { return GetProperty<bool>("signedIn"); } }
  public int seasonIndex { get { return GetProperty<int>(0, "season"); } }
  public int cashCrateLevel { get { return GetProperty<int>(1, "cashCrateLevel"); } }
  public DateTime lastCrateCollectTime { get { return GetProperty<DateTime>(DateTime.MinValue, "lastCrateCollectTime"); } }
  public double secondsSinceLastTimerTrunk { get { return GetProperty<double>(0d, "secondsSinceLastTimerTrunk"); } }
  /// <summary>
  /// The factory form supplies a new GoalState when the key is absent; the medium and hard goals
  /// and the other state objects below follow the same pattern.
  /// </summary>
  public GoalState easyGoalState { get { return GetProperty<GoalState>(() => { return new GoalState(); }, "easyGoalState"); } }
  public GoalState mediumGoalState { get { return GetProperty<GoalState>(() => { return new GoalState(); }, "mediumGoalState"); } }
  public GoalState hardGoalState { get { return GetProperty<GoalState>(() => { return new GoalState(); }, "hardGoalState"); } }
  public bool musicOn { get { return GetProperty<bool>(true, "musicOn"); } }
  public bool sfxOn { get { return GetProperty<bool>(true, "sfxOn"); } }
  /// <summary>
  /// Public constant holding the storage key that cashEarnedSinceAscension reads.
  /// </summary>
  public const string CASH_EARNED_SINCE_ASCENSION = "cashEarnedSinceAscension";
  public double cashEarnedSinceAscension { get { return GetProperty<double>(CASH_EARNED_SINCE_ASCENSION); } }
  public double lifeTimeCashEarned { get { return GetProperty<double>("lifeTimeCashEarned"); } }
  public double cash { get { return GetProperty<double>("cash"); } }
  public double liquors { get { return GetProperty<double>("liquors"); } }
  /// <summary>
  /// Enumerates the stored characters list on every read and returns the count as a double.
  /// </summary>
  public double characterCount { get { return characters.Count(); } }
  public bool isFirstStart { get { return GetProperty<bool>(true, "isFirstStart"); } }
  public bool didPurchaseFirstTimeBuyerPack { get { return GetProperty<bool>(false, "didPurchaseFirstTimeBuyerPack"); } }
  public double hashCoins { get { return GetProperty<double>("hashCoins"); } }
  /// <summary>
  /// Stored as an int and cast to ScreenID; a missing key yields the enum value 1.
  /// </summary>
  public ScreenID lastScreenID { get { return (ScreenID)GetProperty<int>(1, "lastScreenID"); } }
  public DateTime adBonusEndTime { get { return GetProperty<DateTime>(DateTime.MinValue, "adBonusEndTime"); } }
  public DateTime liquorAdAvailableTime { get { return GetProperty<DateTime>(DateTime.MinValue, "liquorAdAvailableTime"); } }
  public double cashWhileAway { get { return GetProperty<double>(0d, "cashWhileAway"); } }
  public TradeState tradeState { get { return GetProperty<TradeState>(() => { return new TradeState(); }, "tradeState"); } }
  public BossState bossState { get { return GetProperty<BossState>(() => { return new BossState(); }, "bossState"); } }
  public FinaleBossState finaleBossState { get { return GetProperty<FinaleBossState>(() => { return new FinaleBossState(); }, "finaleBossState"); } }
  public StoreState storeState { get { return GetProperty<StoreState>(() => { return new StoreState(); }, "storeState"); } }
  public NotificationState notificationState { get { return GetProperty<NotificationState>(() => { return new NotificationState(); }, "notificationState"); } }
  public PromoState promoState { get { return GetProperty<PromoState>(() => { return new PromoState(); }, "promoState"); } }
  public int highestCharacterLevel { get { return GetProperty<int>(1, "highestCharacterLevel"); } }
  public int highestBusinessLevel { get { return GetProperty<int>(0, "highestBusinessLevel"); } }
  /// <summary>
  /// Exposed as an enumerable over the stored list, as are claimedCreditIDs and characters below.
  /// </summary>
  public IEnumerable<Business> businesses { get { return GetEnumerableForListProperty<Business>("businesses"); } }
  public bool limitAppEventUsage { get { return GetProperty<bool>(false, "limitAppEventUsage"); } }
  public bool rateGameReminder { get { return GetProperty<bool>(true, "rateGameReminder"); } }
  public Cards cards { get { return GetProperty<Cards>(() => { return new Cards(); }, "cards"); } }
  public string hashCoinsTestGroup { get { return GetProperty<string>(string.Empty, "hashCoinsTestGroup"); } }
  public string hashCoinsTestName { get { return GetProperty<string>(string.Empty, "hashCoinsTestName"); } }
  public IEnumerable<string> claimedCreditIDs { get { return GetEnumerableForListProperty<string>("claimedCreditIDs"); } }
  public IEnumerable<Character> characters { get { return GetEnumerableForListProperty<Character>("characters"); } }

  /// <summary>
  /// Builds a User marked as not new, so the converted account is treated as existing, and fills in
  /// only account-wide settings; progress goes through GeneratePermanentProgressData.
  /// </summary>
  public User GenerateUser() {
    var convertedToUser = new User();
    convertedToUser.isNew = false;

    convertedToUser.userData.musicOn = musicOn;
    convertedToUser.userData.sfxOn = sfxOn;
    // Hash coins are credited through AddCurrency rather than assigned directly, with false, empty
    // strings, zeros and Content.None passed for the remaining arguments.
    convertedToUser.userData.AddCurrency(UserData.Currency.HashCoins, hashCoins, false, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None);
    convertedToUser.userData.hashCoinsTestGroup = hashCoinsTestGroup;
    convertedToUser.userData.hashCoinsTestName = hashCoinsTestName;
    convertedToUser.userData.lastScreenID = lastScreenID;
    convertedToUser.userData.limitAppEventUsage = limitAppEventUsage;
    convertedToUser.userData.rateGameReminder = rateGameReminder;
    // Claimed credit IDs are added one at a time through AddClaimedCreditID instead of replacing a
    // collection.
    foreach (string claimedCreditID in claimedCreditIDs) {
      convertedToUser.userData.AddClaimedCreditID(claimedCreditID);
    }

    return convertedToUser;
  }

  /// <summary>
  /// Creates a fresh UserProgressData and copies the stored progress fields into it one by one,
  /// then adds businesses and characters through the progress object's own add methods.
  /// </summary>
  public UserProgressData GeneratePermanentProgressData() {
    var convertedPermanentProgress = new UserProgressData();

    // The legacy modification time becomes the last active time, so lastModifiedTime must be set
    // before this call.
    convertedPermanentProgress.lastActiveTime = this.lastModifiedTime;

    convertedPermanentProgress.isFirstStart = this.isFirstStart;

    convertedPermanentProgress.cash = this.cash;
    convertedPermanentProgress.liquors = this.liquors;
    convertedPermanentProgress.seasonIndex = this.seasonIndex;
    convertedPermanentProgress.cashCrateLevel = this.cashCrateLevel;
    // Only this field is read and assigned inside a callback handed to
    // ThreadUtility.RunOnMainThread; every other field is copied directly on the calling thread.
    ThreadUtility.RunOnMainThread(() => {
      convertedPermanentProgress.lastCrateCollectTime = this.lastCrateCollectTime;
    });
    convertedPermanentProgress.secondsSinceLastTimerTrunk = this.secondsSinceLastTimerTrunk;
    convertedPermanentProgress.easyGoalState = this.easyGoalState;
    convertedPermanentProgress.mediumGoalState = this.mediumGoalState;
    convertedPermanentProgress.hardGoalState = this.hardGoalState;
    convertedPermanentProgress.cashEarnedSinceAscension = this.cashEarnedSinceAscension;
    convertedPermanentProgress.lifeTimeCashEarned = this.lifeTimeCashEarned;
    // ToUniversalTime converts Local and Unspecified kinds from local time and leaves Utc
    // unchanged; for example 12:00 local on a UTC+2 device is stored as 10:00 UTC. The other times
    // are copied as they are.
    convertedPermanentProgress.adBonusEndTimeUtc = this.adBonusEndTime.ToUniversalTime();
    convertedPermanentProgress.liquorAdAvailableTime = this.liquorAdAvailableTime;
    convertedPermanentProgress.cashWhileAway = this.cashWhileAway;
    convertedPermanentProgress.tradeState = this.tradeState;
    convertedPermanentProgress.finaleBossState = this.finaleBossState;
    convertedPermanentProgress.storeState = this.storeState;
    convertedPermanentProgress.notificationState = this.notificationState;
    convertedPermanentProgress.highestCharacterLevel = this.highestCharacterLevel;
    convertedPermanentProgress.cards = this.cards;
    convertedPermanentProgress.didPurchaseFirstTimeBuyerPack = this.didPurchaseFirstTimeBuyerPack;

    // Each legacy business is passed to AddBusiness in stored order.
    foreach (Business business in this.businesses) {
      convertedPermanentProgress.AddBusiness(business);
    }

    foreach (Character character in this.characters) {
      // Each character is added with false, the label "Legacy save data conversion" and an empty
      // string as the remaining arguments.
      convertedPermanentProgress.AddCharacter(character, false, "Legacy save data conversion", string.Empty);
    }

    return convertedPermanentProgress;
  }
}
