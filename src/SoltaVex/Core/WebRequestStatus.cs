namespace SoltaVex.Core
{
	/// <summary>
	/// The class of answer a web request got: none yet (Incomplete), a 2xx Success, a 3xx
	/// Redirect, a 4xx ClientError, a 5xx ServerError, or no answer at all (NetworkError).
	/// </summary>
	public enum WebRequestStatus
	{
		Incomplete,
		Success,
		Redirect,
		ClientError,
		ServerError,
		NetworkError
	}
}
