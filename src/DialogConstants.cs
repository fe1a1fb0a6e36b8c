/// <summary>
/// Names the game's dialogs with string keys, one const per dialog, 82 in all. Each value ends with
/// "Dialog" and no two values are the same, so each key picks out one dialog; keep it that way when
/// adding one. Because they are consts, the strings are copied into calling code at compile time.
/// Comparing keys with == or string.Equals is exact and case-sensitive, so a value must be typed
/// exactly as it is stored here.
/// </summary>
public static class DialogConstants
{
    /// <summary>
    /// CreditDialog and GameCreditsDialog, further down, are two separate keys.
    /// </summary>
    public const string CREDIT_DIALOG                               = "CreditDialog";
    public const string NEW_SEASON_DIALOG                           = "NewSeasonDialog";
    public const string TRADE_COMPLETE_DIALOG                       = "TradeCompleteDialog";
    public const string PLOT_POINT_DIALOG                           = "PlotPointDialog";
    /// <summary>
    /// VideoAdSuccessDialog ends in Success, while the liquor and purchase keys end in Successful.
    /// The suffix is not uniform, so copy the value rather than guessing it.
    /// </summary>
    public const string VIDEO_AD_CONFIRM_DIALOG                     = "VideoAdConfirmDialog";
    public const string BASIC_DIALOG                                = "BasicDialog";
    public const string VIDEO_AD_SUCCESS_DIALOG                     = "VideoAdSuccessDialog";
    public const string TEMP_SETTINGS_DIALOG                        = "TempSettingsDialog";
    public const string UPGRADE_CARD_ITEM_DIALOG                    = "UpgradeCardItemDialog";
    public const string CRATE_DIALOG                                = "CrateDialog";
    public const string GOAL_CLAIMED_DIALOG                         = "GoalClaimedDialog";
    public const string UPGRADE_BUSINESS_DIALOG                     = "UpgradeBusinessDialog";
    public const string SMALL_CARD_DIALOG                           = "SmallCardDialog";
    /// <summary>
    /// For acronyms, the constant name puts an underscore between the letters while the value keeps
    /// them joined: "TOSDialog" becomes T_O_S_DIALOG, and the same holds for F_T_U_E_DIALOG and
    /// I_O_S_RATE_GAME_DIALOG.
    /// </summary>
    public const string T_O_S_DIALOG                                = "TOSDialog";
    public const string TRADING_DIALOG                              = "TradingDialog";
    public const string ADD_TIME_DIALOG                             = "AddTimeDialog";
    /// <summary>
    /// The three finale boss keys share a prefix and differ only in their last word: Fight, Lose
    /// and Win.
    /// </summary>
    public const string FINALE_BOSS_FIGHT_DIALOG                    = "FinaleBossFightDialog";
    public const string FINALE_BOSS_LOSE_DIALOG                     = "FinaleBossLoseDialog";
    public const string FINALE_BOSS_WIN_DIALOG                      = "FinaleBossWinDialog";
    public const string BUY_AUTO_COLLECT_DIALOG                     = "BuyAutoCollectDialog";
    public const string UPGRADE_CHARACTER_CARD_DIALOG               = "UpgradeCharacterCardDialog";
    public const string TRUNK_CARD_DIALOG                           = "TrunkCardDialog";
    /// <summary>
    /// This is the only value with spaces between its words; "StoreCardDialog" would be a different
    /// key.
    /// </summary>
    public const string STORE_CARD_DIALOG                           = "Store Card Dialog";
    public const string F_T_U_E_DIALOG                              = "FTUEDialog";
    public const string WELCOME_BACK_DIALOG                         = "WelcomeBackDialog";
    public const string PURCHASE_SUCCESSFUL_DIALOG                  = "PurchaseSuccessfulDialog";
    public const string ACTIVITY_INDICATOR_DIALOG                   = "ActivityIndicatorDialog";
    public const string FINALE_CRATE_DIALOG                         = "FinaleCrateDialog";
    public const string END_SEASON_DIALOG                           = "EndSeasonDialog";
    public const string NEW_GOAL_DIALOG                             = "NewGoalDialog";
    public const string SETTINGS_DIALOG                             = "SettingsDialog";
    public const string HELP_DIALOG                                 = "HelpDialog";
    public const string GAME_CREDITS_DIALOG                         = "GameCreditsDialog";
    public const string NOTIFICATION_PERMISSIONS_DIALOG             = "NotificationPermissionsDialog";
    public const string LIQUOR_AD_CONFIRM_DIALOG                    = "LiquorAdConfirmDialog";
    public const string LIQUOR_AD_SUCCESSFUL_DIALOG                 = "LiquorAdSuccessfulDialog";
    public const string OFF_SEASON_UPGRADE_DIALOG                   = "OffSeasonUpgradeDialog";
    /// <summary>
    /// The time skip keys share a prefix and differ only in Confirm, Later and Complete.
    /// </summary>
    public const string TIME_SKIP_CONFIRM_DIALOG                    = "TimeSkipConfirmDialog";
    public const string TIME_SKIP_LATER_DIALOG                      = "TimeSkipLaterDialog";
    public const string TIME_SKIP_COMPLETE_DIALOG                   = "TimeSkipCompleteDialog";
    public const string NEW_BUSINESS_DIALOG                         = "NewBusinessDialog";
    public const string NEW_CHARACTER_DIALOG                        = "NewCharacterDialog";
    /// <summary>
    /// "RateGameDialog" and "iOS_RateGameDialog" are distinct keys. The second is the only value
    /// that contains an underscore or starts with a lower-case letter.
    /// </summary>
    public const string RATE_GAME_DIALOG                            = "RateGameDialog";
    public const string RATE_LATER_DIALOG                           = "RateLaterDialog";
    public const string OFFERWALL_THANKS_DIALOG                     = "OfferwallThanksDialog";
    /// <summary>
    /// The value spells Hashcoin with a lower-case c.
    /// </summary>
    public const string HASHCOIN_UPSELL_DIALOG                      = "HashcoinUpsellDialog";
    /// <summary>
    /// Putting Buy in front makes this a separate key from UpgradeBusinessDialog.
    /// BuyCharacterUpgradeDialog orders its words differently again from
    /// UpgradeCharacterCardDialog.
    /// </summary>
    public const string BUY_UPGRADE_BUSINESS_DIALOG                 = "BuyUpgradeBusinessDialog";
    /// <summary>
    /// VideoAdWithBonusConfirmDialog is a different key from VideoAdConfirmDialog.
    /// </summary>
    public const string VIDEO_AD_WITH_BONUS_CONFIRM_DIALOG          = "VideoAdWithBonusConfirmDialog";
    public const string BUY_CHARACTER_UPGRADE_DIALOG                = "BuyCharacterUpgradeDialog";
    public const string TRUNK_CONFIRM_DIALOG                        = "TrunkConfirmDialog";
    public const string EXIT_CONFIRM_DIALOG                         = "ExitConfirmDialog";
    public const string BUILD_INFO_DIALOG                           = "BuildInfoDialog";
    public const string YES_NO_DIALOG                               = "YesNoDialog";
    public const string SHARE_DIALOG                                = "ShareDialog";
    public const string FREE_OFFERS_DIALOG                          = "FreeOffersDialog";
    public const string FACEBOOK_FRIENDS_DIALOG                     = "FacebookFriendsDialog";
    public const string FACEBOOK_LIQUOR_BONUS_DIALOG                = "FacebookLiquorBonusDialog";
    /// <summary>
    /// The link keys are close in spelling. LinkSamePlatformDialog,
    /// LinkDeviceSamePlatformConfirmationDialog, LinkDeviceGeneralDialog, LinkDeviceSuccessDialog
    /// and LinkDevicePlatformDialog are five different values.
    /// </summary>
    public const string LINK_SAME_PLATFORM_DIALOG                   = "LinkSamePlatformDialog";
    public const string LINK_DEVICE_SAME_PLATFORM_CONFIRMATION_DIALOG = "LinkDeviceSamePlatformConfirmationDialog";
    public const string LINK_DEVICE_GENERAL_DIALOG                  = "LinkDeviceGeneralDialog";
    /// <summary>
    /// EventResultsLeaderboardDialog, EventLeaderboardDialog and LeaderboardRewardsDialog, further
    /// down, are three different keys.
    /// </summary>
    public const string EVENT_RESULTS_LEADERBOARD_DIALOG            = "EventResultsLeaderboardDialog";
    public const string EVENT_LEADERBOARD_DIALOG                    = "EventLeaderboardDialog";
    public const string TIMER_SERVICE_DEBUG_DIALOG                  = "TimerServiceDebugDialog";
    public const string LINK_DEVICE_SUCCESS_DIALOG                  = "LinkDeviceSuccessDialog";
    public const string STARTER_PACK_CRATE_DIALOG                   = "StarterPackCrateDialog";
    public const string CHARACTER_INFO_DIALOG                       = "CharacterInfoDialog";
    public const string GAME_SAVE_SELECTION_DIALOG                  = "GameSaveSelectionDialog";
    public const string I_O_S_RATE_GAME_DIALOG                      = "iOS_RateGameDialog";
    public const string UPGRADE_COSTUME_DIALOG                      = "UpgradeCostumeDialog";
    public const string BONUS_LISTING_DIALOG                        = "BonusListingDialog";
    public const string NEW_COSTUME_DIALOG                          = "NewCostumeDialog";
    public const string FACEBOOK_PROMPT_DIALOG                      = "FacebookPromptDialog";
    public const string BAN_DIALOG                                  = "BanDialog";
    public const string SEASONAL_PROMO_DIALOG                       = "SeasonalPromoDialog";
    public const string COMING_SOON_DIALOG                          = "ComingSoonDialog";
    public const string LINK_DEVICE_PLATFORM_DIALOG                 = "LinkDevicePlatformDialog";
    public const string SHARD_INFO_DIALOG                           = "ShardInfoDialog";
    /// <summary>
    /// NewRepeaterCharacterDialog differs from NewCharacterDialog only by the word Repeater.
    /// </summary>
    public const string NEW_REPEATER_CHARACTER_DIALOG               = "NewRepeaterCharacterDialog";
    public const string NEWS_DIALOG                                 = "NewsDialog";
    public const string EVENT_START_DIALOG                          = "EventStartDialog";
    public const string LEADERBOARD_REWARDS_DIALOG                  = "LeaderboardRewardsDialog";
    /// <summary>
    /// A new key should follow the same pattern: a PascalCase value ending in Dialog, under an
    /// upper snake case name.
    /// </summary>
    public const string REWARD_TIER_DIALOG                          = "RewardTierDialog";
}
