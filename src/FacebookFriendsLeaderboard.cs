/// <summary>
/// Friends leaderboard of the main game, backed by the Facebook friends service. An empty list
/// shows the friends-empty description.
/// </summary>
public class FacebookFriendsLeaderboard : AbstractLeaderboard<FacebookLeaderboardService, FacebookLeaderboardPlayerProvider, AbstractFacebookPlayer, FacebookLeaderboardServiceError> {

    #region Methods

    protected override FacebookLeaderboardService GetLeaderboardService() {
        return FacebookLeaderboardService.instance;
    }

    protected override LeaderboardType GetLeaderboardType() {
        return LeaderboardType.FriendsMainGame;
    }

    protected override UserData.Content GetContentMode() {
        return UserData.Content.Permanent;
    }

    protected override bool CanSetupLeaderboardScroller() {
        return true;
    }

    protected override LeaderboardScroller.LocalizationParameters GetLocalizationParameters() {
        return new LeaderboardScroller.LocalizationParameters(DataManager.instance.facebookFriendsConfigurationData.friendsListEmptyDescription);
    }
    #endregion
}
