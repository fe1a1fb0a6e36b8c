namespace SoltaVex.Core
{
	/// <summary>
	/// What a RALROVOWebRequest sends and how hard it tries: the address, the HTTP verb, how many
	/// times a failed attempt is repeated, the pause before each repeat and the time one attempt
	/// may take (both in seconds).
	/// </summary>
	public class RALROVOWebRequestParams
	{
		public string url { get; private set; }
		public string verb { get; private set; }
		public int maxRetries { get; private set; }
		public float retryDelay { get; private set; }
		public float timeout { get; private set; }

		public RALROVOWebRequestParams(string url, string verb, int maxRetries, float retryDelay, float timeout)
		{
			this.url = url;
			this.verb = verb;
			this.maxRetries = maxRetries;
			this.retryDelay = retryDelay;
			this.timeout = timeout;
		}
	}
}
