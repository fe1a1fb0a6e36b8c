// Stand-in for Unity's PlayerPrefs: string and int values by key, kept in PlayerPrefs.json under
// Application.persistentDataPath (written on every change).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object _lock = new object();
		static Dictionary<string, object> _values;
		static string _file;

		// the values of the current persistentDataPath (read again when the host points it elsewhere)
		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (_values != null && file == _file) return _values;
				_file = file;
				_values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					JsonData data = JsonMapper.ToObject(File.ReadAllText(file));
					foreach (string key in data.Keys)
					{
						JsonData entry = data[key];
						string kind = (string)entry[0], text = (string)entry[1];
						_values[key] = kind == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
							: kind == "f" ? float.Parse(text, CultureInfo.InvariantCulture)
							: (object)text;
					}
				}
				return _values;
			}
		}

		static void Write()
		{
			var sb = new System.Text.StringBuilder();
			var writer = new JsonWriter(sb) { PrettyPrint = true };
			writer.WriteObjectStart();
			foreach (KeyValuePair<string, object> pair in _values)
			{
				writer.WritePropertyName(pair.Key);
				writer.WriteArrayStart();
				writer.Write(pair.Value is int ? "i" : "s");
				writer.Write(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
				writer.WriteArrayEnd();
			}
			writer.WriteObjectEnd();
			File.WriteAllText(_file, sb.ToString());
		}

		static void Set(string key, object value)
		{
			lock (_lock)
			{
				Values[key] = value;
				// Each change rewrites the whole file under the lock, whereas Unity keeps changes
				// in memory until Save or a normal quit.
				Write();
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (_lock) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void SetInt(string key, int value) => Set(key, value);
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static int GetInt(string key) => Get(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);

		public static bool HasKey(string key)
		{
			lock (_lock) return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (_lock)
			{
				if (Values.Remove(key)) Write();
			}
		}

		// values are written as they change; Save has nothing left to do
		public static void Save() { }
	}
}
