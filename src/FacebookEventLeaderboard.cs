
/// <summary>
/// Friends leaderboard for the time-limited event. It takes its data from the Facebook event
/// leaderboard service, tags entries as FriendsEvent, always allows the scroller to be set up, and
/// gives the scroller the configured empty-friends-list text.
/// </summary>
public class FacebookEventLeaderboard : AbstractLeaderboard<FacebookEventLeaderboardService, FacebookEventLeaderboardPlayerProvider, AbstractFacebookPlayer, FacebookLeaderboardServiceError> {

    #region Methods

    protected override FacebookEventLeaderboardService GetLeaderboardService() {
        return FacebookEventLeaderboardService.instance;
    }

    protected override LeaderboardType GetLeaderboardType() {
        return LeaderboardType.FriendsEvent;
    }

    protected override UserData.Content GetContentMode() {
        return UserData.Content.TimeLimitedEvent;
    }

    protected override bool CanSetupLeaderboardScroller() {
        return true;
    }

    protected override LeaderboardScroller.LocalizationParameters GetLocalizationParameters() {
        LeaderboardScroller.LocalizationParameters localizationParameters = new LeaderboardScroller.LocalizationParameters(DataManager.instance.facebookFriendsConfigurationData.friendsListEmptyDescription);
               
        return localizationParameters;
    }
    #endregion
}
