/// <summary>
/// Represents a friend on the Facebook leaderboard; season index and event summary come from the
/// leaderboard data struct captured at construction, and identity from the profile.
/// </summary>
public class FacebookPlayer : AbstractFacebookPlayer
{
    private TPBFacebookLeadeboardUserData _tpbFacebookLeaderboardUserData;

    public FacebookPlayer(
        TPBFacebookLeadeboardUserData tpbFacebookLeaderboardUserData,
        FacebookProfileData profileData) : base(profileData)
    {
        _tpbFacebookLeaderboardUserData = tpbFacebookLeaderboardUserData;
    }

    public override int seasonIndex
    {
        get { return _tpbFacebookLeaderboardUserData.seasonIndex; }
    }

    public override EventSummaryState eventSummaryState
    {
        get { return _tpbFacebookLeaderboardUserData.eventSummaryState; }
    }
}
