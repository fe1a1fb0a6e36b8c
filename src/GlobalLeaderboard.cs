/// <summary>
/// Global (bucket) leaderboard of the running event, backed by the global leaderboard service. An
/// empty list shows the leaderboard-empty description.
/// </summary>
public class GlobalLeaderboard : AbstractLeaderboard<GlobalLeaderboardService, GlobalLeaderboardPlayerProvider, AbstractPlayer, LeaderboardServiceError> {

    #region Methods

    protected override GlobalLeaderboardService GetLeaderboardService() {
        return GlobalLeaderboardService.instance;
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
