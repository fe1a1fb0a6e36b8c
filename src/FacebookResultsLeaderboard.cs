/// <summary>
/// Friends leaderboard of a finished event's results, backed by the Facebook results service. An
/// empty list shows the friends-empty description.
/// </summary>
public class FacebookResultsLeaderboard : AbstractLeaderboard<FacebookResultsLeaderboardService, FacebookResultsLeaderboardPlayerProvider, AbstractFacebookPlayer, FacebookLeaderboardServiceError> {

    #region Methods

    protected override FacebookResultsLeaderboardService GetLeaderboardService() {
        return FacebookResultsLeaderboardService.instance;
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
        return new LeaderboardScroller.LocalizationParameters(DataManager.instance.facebookFriendsConfigurationData.friendsListEmptyDescription);
    }
    #endregion
}
