// Stand-in for Unity's AssetBundleManifest: the asset "AssetBundleManifest" in a source's manifest bundle,
// listing that source's bundle folders: { "$type": "UnityEngine.AssetBundleManifest", "_bundles": ["data", ...] }.
// A bundle's hash is "_hashes" (parallel to "_bundles") when given, else the MD5 of the bundle folder's files
// (their paths and contents), the folders being the manifest bundle folder's siblings.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class AssetBundleManifest : Object
	{
		[SerializeField] string[] _bundles = new string[0];
		[SerializeField] string[] _hashes = new string[0];
		[NonSerialized] internal string _root;

		public string[] GetAllAssetBundles() => (string[])_bundles.Clone();

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			int i = Array.IndexOf(_bundles, assetBundleName);
			if (i < 0) return default;
			if (_hashes != null && i < _hashes.Length && !string.IsNullOrEmpty(_hashes[i])) return Hash128.Parse(_hashes[i]);
			string folder = _root == null ? null : Path.Combine(_root, assetBundleName);
			if (folder == null || !Directory.Exists(folder)) return default;
			using (var md5 = System.Security.Cryptography.MD5.Create())
			{
				var all = new MemoryStream();
				foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					byte[] p = Encoding.UTF8.GetBytes(f.Substring(folder.Length).Replace('\\', '/'));
					all.Write(p, 0, p.Length);
					byte[] b = File.ReadAllBytes(f);
					all.Write(b, 0, b.Length);
				}
				return Hash128.FromBytes(md5.ComputeHash(all.ToArray()));
			}
		}
	}
}
