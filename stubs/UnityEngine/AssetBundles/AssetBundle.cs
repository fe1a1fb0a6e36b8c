// Stand-in for Unity's AssetBundle: a bundle is a FOLDER of JSON asset files (see StandIn/AssetJson for the
// format; a file may carry a ".json" suffix after the asset's own name, e.g. "CoreSettings.asset.json"). An asset
// is found by its path inside the folder, by a full project path ending in it, by its file name with extension
// and by its file name without it, all case-insensitively. References inside an asset name other assets of the
// same bundle, else of any loaded bundle. A loaded asset stays the same object until the bundle is unloaded.
// In memory (LoadFromMemory, WWW.bytes of a folder) a bundle is packed as a JSON object {"<file path>": "<text>"}.
// As in Unity, a bundle cannot be loaded twice while loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		sealed class Entry
		{
			public string path;      // inside the bundle, '/'-separated, lower case, without a trailing ".json"
			public string file;      // its file name (path's last part)
			public string bare;      // file name without extension
			public string assetName; // the asset's name: the file name without extension, in its own case
			public Func<string> read;
			public Object asset;
		}

		static readonly List<AssetBundle> _loaded = new List<AssetBundle>();

		[NonSerialized] List<Entry> _entries = new List<Entry>();
		[NonSerialized] string _source;
		[NonSerialized] internal string _folder;

		AssetBundle() { }

		static Entry MakeEntry(string relativePath, Func<string> read)
		{
			string original = relativePath.Replace('\\', '/').Trim('/');
			if (original.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && Path.GetFileName(original).Length > ".json".Length) original = original.Substring(0, original.Length - ".json".Length);
			string p = original.ToLowerInvariant();
			string file = p.Substring(p.LastIndexOf('/') + 1);
			return new Entry { path = p, file = file, bare = Path.GetFileNameWithoutExtension(file), assetName = Path.GetFileNameWithoutExtension(original), read = read };
		}

		static AssetBundle Open(string source, string name, List<Entry> entries, string folder)
		{
			lock (_loaded)
			{
				if (_loaded.Any(b => b._source == source))
				{
					Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
					return null;
				}
				var bundle = new AssetBundle { _source = source, _entries = entries, _folder = folder, name = name };
				_loaded.Add(bundle);
				return bundle;
			}
		}

		// a folder is read as a bundle; a file holds a packed bundle
		public static AssetBundle LoadFromFile(string path)
		{
			string full = Path.GetFullPath(path).TrimEnd('/', '\\');
			if (File.Exists(full)) return LoadFromMemory(File.ReadAllBytes(full), full);
			if (!Directory.Exists(full))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			var entries = Directory.GetFiles(full, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => MakeEntry(f.Substring(full.Length), () => File.ReadAllText(f))).ToList();
			return Open(full, Path.GetFileName(full), entries, full);
		}

		public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, null);

		static AssetBundle LoadFromMemory(byte[] binary, string source)
		{
			Dictionary<string, string> files;
			try { files = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(Encoding.UTF8.GetString(binary)); }
			catch (Exception) { files = null; }
			if (files == null)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
				return null;
			}
			var entries = files.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => { string text = p.Value; return MakeEntry(p.Key, () => text); }).ToList();
			return Open(source ?? "memory:" + Hash(binary), "", entries, null);
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => AssetBundleCreateRequest.Done(LoadFromMemory(binary));

		// the packed form of a bundle folder
		internal static byte[] Pack(string folder)
		{
			string full = Path.GetFullPath(folder).TrimEnd('/', '\\');
			var files = new Dictionary<string, string>();
			foreach (string f in Directory.GetFiles(full, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				files[f.Substring(full.Length + 1).Replace('\\', '/')] = File.ReadAllText(f);
			return Encoding.UTF8.GetBytes(LitJson.JsonMapper.ToJson(files));
		}

		static string Hash(byte[] data)
		{
			using (var md5 = System.Security.Cryptography.MD5.Create()) return Hash128.FromBytes(md5.ComputeHash(data)).ToString();
		}

		internal static AssetBundle[] GetAllLoadedAssetBundles() { lock (_loaded) return _loaded.ToArray(); }

		Entry Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string n = name.Replace('\\', '/').Trim('/').ToLowerInvariant();
			return _entries.FirstOrDefault(e => e.path == n) ?? _entries.FirstOrDefault(e => n.EndsWith("/" + e.path))
				?? _entries.FirstOrDefault(e => e.file == n) ?? _entries.FirstOrDefault(e => e.bare == n)
				?? (n.Contains("/") ? _entries.FirstOrDefault(e => e.file == n.Substring(n.LastIndexOf('/') + 1)) : null);
		}

		public bool Contains(string name) => Find(name) != null;

		public string[] GetAllAssetNames() => _entries.Select(e => e.path).ToArray();

		Object Load(Entry e, Type type)
		{
			if (type == typeof(TextAsset)) return new TextAsset(e.read()) { name = e.assetName };
			if (e.asset == null)
			{
				try
				{
					e.asset = AssetJson.Load(AssetJson.Parse(e.read()), e.assetName, null, Resolve, o => e.asset = o);
				}
				catch (Exception ex)
				{
					Debug.LogError("AssetBundle '" + name + "': asset " + e.path + " could not be read: " + ex.Message);
					return null;
				}
				if (e.asset is AssetBundleManifest m && _folder != null) m._root = Path.GetDirectoryName(_folder);
			}
			return e.asset != null && (type == null || type.IsInstanceOfType(e.asset)) ? e.asset : null;
		}

		// another asset named inside an asset: from this bundle, else from any loaded bundle
		Object Resolve(string reference, Type type)
		{
			Entry own = Find(reference);
			if (own != null) return Load(own, type);
			foreach (AssetBundle b in GetAllLoadedAssetBundles())
				if (b != this && b.Find(reference) is Entry e) return b.Load(e, type);
			return null;
		}

		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

		public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

		public Object LoadAsset(string name, Type type)
		{
			Entry e = Find(name);
			return e == null ? null : Load(e, type);
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));

		public AssetBundleRequest LoadAssetAsync(string name, Type type) => AssetBundleRequest.Done(LoadAsset(name, type), null);

		public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();

		public Object[] LoadAllAssets(Type type) => _entries.Select(e => Load(e, type)).Where(o => o != null).ToArray();

		public AssetBundleRequest LoadAllAssetsAsync<T>() => LoadAllAssetsAsync(typeof(T));

		public AssetBundleRequest LoadAllAssetsAsync(Type type)
		{
			Object[] all = LoadAllAssets(type);
			return AssetBundleRequest.Done(all.FirstOrDefault(), all);
		}

		// an asset file holds no sub-assets: the asset alone
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray();

		public Object[] LoadAssetWithSubAssets(string name, Type type)
		{
			Object o = LoadAsset(name, type);
			return o == null ? new Object[0] : new[] { o };
		}

		// frees the bundle; with true, the assets loaded from it are destroyed too
		public void Unload(bool unloadAllLoadedObjects)
		{
			lock (_loaded) _loaded.Remove(this);
			if (unloadAllLoadedObjects)
				foreach (Entry e in _entries)
					if (e.asset != null) DestroyImmediate(e.asset, true);
			_entries = new List<Entry>();
			DestroyImmediate(this);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; private set; }

		internal static AssetBundleCreateRequest Done(AssetBundle bundle)
		{
			var r = new AssetBundleCreateRequest { assetBundle = bundle };
			r.SetDone();
			return r;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; private set; }
		public Object[] allAssets { get; private set; }

		internal static AssetBundleRequest Done(Object asset, Object[] all)
		{
			var r = new AssetBundleRequest { asset = asset, allAssets = all ?? (asset != null ? new[] { asset } : new Object[0]) };
			r.SetDone();
			return r;
		}
	}
}
