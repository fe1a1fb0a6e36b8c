using System;
using UnityEngine;

namespace SoltaVex.Services.PlayerID
{
	/// <summary>
	/// The ids the backend and analytics know this device by: the player id is the device's unique
	/// id, the advertising id is asked of the platform once and kept for the rest of the run.
	/// </summary>
	public static class PlayerID
	{
		private static string _advertisingID = string.Empty;
		private static bool _isAdvertisingIDCached;

		public static string GetPlayerID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		/// <summary>
		/// Empty until CacheAdvertisingID has got an id from the platform.
		/// </summary>
		public static string GetAdvertisingID()
		{
			return _advertisingID;
		}

		/// <summary>
		/// Asks the platform for the advertising id. onComplete always runs: with true once an id
		/// is kept, with false when the platform has none to give.
		/// </summary>
		public static void CacheAdvertisingID(Action<bool> onComplete)
		{
			if (_isAdvertisingIDCached)
			{
				onComplete(true);
				return;
			}

			bool requested = Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
			{
				bool cached = string.IsNullOrEmpty(error) && !string.IsNullOrEmpty(advertisingId);
				if (cached)
				{
					_advertisingID = advertisingId;
					_isAdvertisingIDCached = true;
				}
				onComplete(cached);
			});

			if (!requested)
			{
				onComplete(false);
			}
		}
	}
}
