/// <summary>
/// Global (bucket) leaderboard of a finished event's results, backed by the global results service.
/// An empty list shows the leaderboard-empty description.
/// </summary>
public class GlobalResultsLeaderboard : AbstractLeaderboard<GlobalResultsLeaderboardService, LatestGlobalLeaderboardPlayerProvider, AbstractPlayer, LeaderboardServiceError> {

    #region Methods

    protected override GlobalResultsLeaderboardService GetLeaderboardService() {
        return GlobalResultsLeaderboardService.instance;
    }

    protected override LeaderboardType GetLeaderboardType() {
        return LeaderboardType.GlobalEvent;
    }

    protected override UserData.Content GetContentMode() {
        return UserData.Content.TimeLimitedEvent;
    }

    protected override bool CanSetupLeaderboardScroller() {
        return true;
    }

    protected override LeaderboardScroller.LocalizationParameters GetLocalizationParameters() {
        return new LeaderboardScroller.LocalizationParameters(DataManager.instance.leaderboardConfigurationData.leaderboardListEmptyDescription);
    }
    #endregion
}
