using System;

namespace SoltaVex.Core
{
	public static class TimeUtils
	{
		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Whole milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long GetUnixTimeStampInMilliseconds()
		{
			return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalMilliseconds;
		}

		/// <summary>
		/// Whole seconds since 1970-01-01 UTC.
		/// </summary>
		public static long GetUnixTimeStampInSeconds()
		{
			return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
		}
	}
}
