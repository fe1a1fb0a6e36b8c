// Stand-in for Unity's Caching and Hash128: downloaded bundles kept on disk under
// persistentDataPath/UnityCache/<bundle name>/<hash>, the name being the last segment of the URL.
using System;
using System.IO;

namespace UnityEngine
{
	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		[SerializeField] uint u0, u1, u2, u3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }

		public bool isValid => (u0 | u1 | u2 | u3) != 0;

		public static Hash128 Parse(string hashString)
		{
			string h = (hashString ?? "").PadRight(32, '0');
			uint Part(int i) => Convert.ToUInt32(h.Substring(i * 8, 8), 16);
			return new Hash128(Part(0), Part(1), Part(2), Part(3));
		}

		internal static Hash128 FromBytes(byte[] b) =>
			new Hash128(BitConverter.ToUInt32(b, 0), BitConverter.ToUInt32(b, 4), BitConverter.ToUInt32(b, 8), BitConverter.ToUInt32(b, 12));

		public override string ToString() => u0.ToString("x8") + u1.ToString("x8") + u2.ToString("x8") + u3.ToString("x8");
		public bool Equals(Hash128 o) => u0 == o.u0 && u1 == o.u1 && u2 == o.u2 && u3 == o.u3;
		public override bool Equals(object o) => o is Hash128 h && Equals(h);
		public override int GetHashCode() => (int)(u0 ^ u1 ^ u2 ^ u3);
		public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
		public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
	}

	public static class Caching
	{
		static string Root => Path.Combine(Application.persistentDataPath, "UnityCache");

		static string NameOf(string urlOrName)
		{
			string s = urlOrName.Split('?')[0].TrimEnd('/');
			return s.Substring(s.LastIndexOf('/') + 1);
		}

		internal static string PathFor(string url, Hash128 hash) => Path.Combine(Path.Combine(Root, NameOf(url)), hash.ToString());

		public static bool IsVersionCached(string url, Hash128 hash) => File.Exists(PathFor(url, hash));

		public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
		{
			string dir = Path.Combine(Root, NameOf(assetBundleName));
			if (!Directory.Exists(dir)) return true;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileName(f) != hash.ToString()) File.Delete(f);
			return true;
		}

		/// <summary>
		/// Deletes the whole cache folder and always returns true. Unity keeps bundles that are
		/// still in use and then returns false.
		/// </summary>
		public static bool ClearCache()
		{
			if (Directory.Exists(Root)) Directory.Delete(Root, true);
			return true;
		}
	}
}
