// Stand-in for Unity's Resources: assets are JSON files under a folder the host sets (Resources.root), one file a
// path ("Data/Settings/X" is <root>/Data/Settings/X.json); see StandIn/AssetJson for the file format. A loaded
// asset stays loaded (the same object on every load) until UnloadAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		// setting of the host: the folder that stands for the project's Resources folders (by default src/Resources under the working folder)
		public static string root { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");

		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		static string Key(string path) => path.Replace('\\', '/').Trim('/');

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Key(path);
			if (_loaded.TryGetValue(key, out Object cached) && cached != null)
				return systemTypeInstance.IsInstanceOfType(cached) ? cached : null;
			string file = Path.Combine(root, key + ".json");
			if (systemTypeInstance == typeof(TextAsset))
				file = AssetJson.TextExtensions.Select(e => Path.Combine(root, key + e)).FirstOrDefault(File.Exists);
			if (file == null || !File.Exists(file)) return null;
			return AssetJson.LoadFile(file, systemTypeInstance, Resolve, o => _loaded[key] = o);
		}

		// a reference inside an asset file names another asset by its Resources path
		static Object Resolve(string reference, Type type) => Load(reference, type);

		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { _asset = Load(path, type) };
			request.SetDone();
			return request;
		}

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

		// every asset of the type in the folder and its subfolders
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(root, Key(path));
			if (!Directory.Exists(dir)) return new Object[0];
			var found = new List<Object>();
			foreach (string file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string key = Key(file.Substring(root.Length).Replace('\\', '/'));
				key = key.Substring(0, key.Length - ".json".Length);
				Type t;
				try
				{
					t = AssetJson.TypeOf(AssetJson.Parse(File.ReadAllText(file)), null);
				}
				catch (Exception e)
				{
					Debug.LogWarning("Unreadable asset " + file + ": " + e.Message);
					continue;
				}
				if (t != null && systemTypeInstance.IsAssignableFrom(t)) found.Add(Load(key, systemTypeInstance));
			}
			return found.Where(o => o != null).ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in _loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
				_loaded.Remove(key);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.SetDone();
			return op;
		}
	}
}
