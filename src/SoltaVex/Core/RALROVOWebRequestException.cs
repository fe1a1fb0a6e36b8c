using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// A RALROVOWebRequest that ended in an error or a timeout, raised as an exception.
	/// </summary>
	public class RALROVOWebRequestException : Exception
	{
		public RALROVOWebRequest request { get; private set; }

		public RALROVOWebRequestException(RALROVOWebRequest request)
			: base(request.didTimeOut ? "Request timed out" : request.error)
		{
			this.request = request;
		}
	}
}
