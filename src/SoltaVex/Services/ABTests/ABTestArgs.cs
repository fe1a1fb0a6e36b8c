namespace SoltaVex.Services.ABTests
{
	/// <summary>
	/// One A/B test the backend put the player in: where its asset bundle is, and when the test
	/// ends (Unix seconds; 0 never, 1 already over).
	/// </summary>
	public class ABTestArgs
	{
		public ABTestArgs(string assetBundleUrl, long expires)
		{
			this.assetBundleUrl = assetBundleUrl;
			this.expires = expires;
		}

		public string assetBundleUrl { get; private set; }

		public long expires { get; private set; }

		public string bundleName
		{
			get
			{
				if (string.IsNullOrEmpty(assetBundleUrl))
					return string.Empty;
				string name = assetBundleUrl.TrimEnd('/');
				int slash = name.LastIndexOf('/');
				return slash >= 0 ? name.Substring(slash + 1) : name;
			}
		}

		public bool IsExpired(long nowUnixSeconds)
		{
			if (expires == 0)
				return false;
			if (expires == 1)
				return true;
			return expires <= nowUnixSeconds;
		}
	}
}
