using System;
using SoltaVex.GenericStore;

/// <summary>
/// Saved Facebook state of the player: whether the one-time connect reward was granted, the
/// player's Facebook app-scoped id and the number of friends who play (which drives the friends
/// liquor bonus). Friend pairs a friend's Facebook profile with their leaderboard record.
/// </summary>
public class FacebookConnectState : GSObject
{
    /// <summary>
    /// A friend who plays: the Facebook profile and the leaderboard record read for them.
    /// </summary>
    public class Friend
    {
        public readonly FacebookProfileData facebookProfile;
        public readonly TPBFacebookLeadeboardUserData userData;

        public Friend(FacebookProfileData facebookProfile, TPBFacebookLeadeboardUserData userData)
        {
            this.facebookProfile = facebookProfile;
            this.userData = userData;
        }
    }

    /// <summary>
    /// Raised with the new count whenever friendsCount changes.
    /// </summary>
    public event Action<int> onFriendsCountChanged;

    public bool creditReceived
    {
        get { return GetProperty(false, "creditReceived"); }
        set { SetProperty(value, "creditReceived"); }
    }

    public string facebookAppId
    {
        get { return GetProperty(string.Empty, "facebookAppId"); }
        set { SetProperty(value, "facebookAppId"); }
    }

    public int friendsCount
    {
        get { return GetProperty(0, "friendsCount"); }
        set
        {
            if (SetProperty(value, "friendsCount") && onFriendsCountChanged != null)
            {
                onFriendsCountChanged(value);
            }
        }
    }

    /// <summary>
    /// The connect button (which grants the connect reward) is offered until the reward has been
    /// received; after that the friends button logs in.
    /// </summary>
    public bool canShowFacebookConnectButton
    {
        get { return !creditReceived; }
    }
}
