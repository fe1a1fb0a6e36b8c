/// <summary>
/// Represents the local player; season index and event summary are read live from the supplied
/// UserData on each access, while identity comes from the Facebook profile.
/// </summary>
public class ActiveFacebookPlayer : AbstractFacebookPlayer
{
    private UserData _userData;

    public ActiveFacebookPlayer(
        UserData userData,
        FacebookProfileData profileData) : base(profileData)
    {
        _userData = userData;
    }

    public override int seasonIndex {
        get {
            return _userData.seasonIndex;
        }
    }

    public override EventSummaryState eventSummaryState {
        get {
            return _userData.eventSummaryState;
        }
    }
}
