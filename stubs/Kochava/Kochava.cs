// Stand-in for the Kochava attribution SDK for Unity (namespace Kochava: Tracker, Json): this install has a device
// id of its own, and attribution answers that there is none (the SDK's "no attribution" reply).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kochava
{
	public static class Tracker
	{
		const string DEVICE_ID_KEY = "kochava_device_id";

		// Made at the first ask and kept with the player's settings, like the SDK's id for an install.
		public static string GetDeviceId()
		{
			string deviceId = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
			if (deviceId == string.Empty)
			{
				deviceId = "KA" + System.Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(DEVICE_ID_KEY, deviceId);
				PlayerPrefs.Save();
			}
			return deviceId;
		}

		public static string GetAttribution()
		{
			return "{\"attribution\":false}";
		}
	}

	public static class Json
	{
		// JSON objects become Dictionary<string, object>, arrays List<object>; the text is read by the served
		// LitJson package.
		public static T ToObj<T>(string json)
		{
			return (T)ToPlain(global::LitJson.JsonMapper.ToObject(json));
		}

		static object ToPlain(global::LitJson.JsonData data)
		{
			if (data == null)
			{
				return null;
			}
			switch (data.GetJsonType())
			{
				case global::LitJson.JsonType.Object:
					return data.Keys.ToDictionary(key => key, key => ToPlain(data[key]));
				case global::LitJson.JsonType.Array:
					var list = new List<object>();
					for (int i = 0; i < data.Count; i++)
					{
						list.Add(ToPlain(data[i]));
					}
					return list;
				case global::LitJson.JsonType.String:
					return (string)data;
				case global::LitJson.JsonType.Int:
					return (int)data;
				case global::LitJson.JsonType.Long:
					return (long)data;
				case global::LitJson.JsonType.Double:
					return (double)data;
				case global::LitJson.JsonType.Boolean:
					return (bool)data;
				default:
					return null;
			}
		}
	}
}
