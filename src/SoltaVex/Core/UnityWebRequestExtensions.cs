using UnityEngine.Networking;

namespace SoltaVex.Core
{
	public static class UnityWebRequestExtensions
	{
		/// <summary>
		/// Sorts the request's outcome by its response code, for example 200 to Success and 503 to
		/// ServerError.
		/// </summary>
		public static WebRequestStatus GetResponseCategory(this UnityWebRequest request)
		{
			if (!request.isDone)
			{
				return WebRequestStatus.Incomplete;
			}
			if (request.isNetworkError)
			{
				return WebRequestStatus.NetworkError;
			}

			long code = request.responseCode;
			if (code >= 200 && code < 300)
			{
				return WebRequestStatus.Success;
			}
			if (code >= 300 && code < 400)
			{
				return WebRequestStatus.Redirect;
			}
			if (code >= 400 && code < 500)
			{
				return WebRequestStatus.ClientError;
			}
			if (code >= 500)
			{
				return WebRequestStatus.ServerError;
			}
			return WebRequestStatus.Incomplete;
		}
	}
}
