/*
 * Extends the leaderboard error so it can also carry the Facebook connect error that caused it.
 * Only the constructor that takes a FacebookConnectServiceError stores one. With the other three,
 * facebookConnectServiceError stays null and HasFacebookConnectError returns false, letting
 * callers tell a login or profile failure apart from backend or exception failures.
 */
using System;

public class FacebookLeaderboardServiceError : LeaderboardServiceError {


    private FacebookConnectServiceError _facebookConnectServiceError;

    public FacebookLeaderboardServiceError(
        LeaderboardServiceError.LeaderboardError leaderboardError,
        string message) : base(leaderboardError, message) {
    }

    public FacebookLeaderboardServiceError(
        BackendError backendError,
        string message) : base(backendError, message) {
    }

    public  FacebookLeaderboardServiceError(
        Exception exception,
        string message) : base(exception, message){
    }

    public FacebookLeaderboardServiceError(
        FacebookConnectServiceError facebookConnectServiceError,
        string message) : base(message) {
        _facebookConnectServiceError = facebookConnectServiceError;
    }

    public FacebookConnectServiceError facebookConnectServiceError {
        get {
            return _facebookConnectServiceError;
        }
    }

    public bool HasFacebookConnectError() {
        return _facebookConnectServiceError != null;
    }
}
