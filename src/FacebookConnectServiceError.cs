/// <summary>
/// Service error for the social login flow that can carry a FacebookConnectError code. Only the
/// constructor taking a message and a code sets one; the backend-error and exception constructors
/// leave it at None. HasFacebookConnectError tells callers whether a specific code is present.
/// GetErrorString returns the enum name when there is a code and an empty string otherwise.
/// </summary>
public class FacebookConnectServiceError : AbstractServiceError {

	#region enums

	public enum FacebookConnectError {
		None,
		MissingPublicProfilePermission,
		MissingUserFriendsPermission,
		FailedLogin,
		PagingError,
		FacebookNotInitialized,
		LoginCanceled,
		FailedToRetrieveProfile
	}

	#endregion

	#region constructor

	public FacebookConnectServiceError(BackendError backendError, string message) : base(backendError, message) {
	}

	public FacebookConnectServiceError(System.Exception exception, string message) : base(exception, message) {
	}

    public FacebookConnectServiceError(string message, FacebookConnectError connectError) : base(message) {
        _facebookConnectError = connectError;
    }

    #endregion

    #region properties

    public FacebookConnectError facebookConnectError {
        get { return _facebookConnectError; }
    }

    #endregion

    #region public methods

    public bool HasFacebookConnectError() {
        return _facebookConnectError != FacebookConnectError.None;
    }

	#endregion

	#region protected methods

	protected override string GetErrorString() {
		string errorString = string.Empty;
        if (HasFacebookConnectError()) {
            errorString = _facebookConnectError.ToString();
        }
		return errorString;
	}

    #endregion

    #region private variables

    private FacebookConnectError _facebookConnectError = FacebookConnectError.None;

    #endregion

}
