// Stand-in for Unity's WWW: a GET through UnityWebRequest, waited on by yielding it.
// For a path to an asset-bundle folder, assetBundle is that bundle; bytes of a folder are its packed form
// (see AssetBundle). LoadFromCacheOrDownload keeps http downloads in Caching's folder by name and hash.
using System;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest _request;
		AssetBundle _assetBundle;
		bool _bundleRead;
		string _cacheFile;

		public WWW(string url) : this(url, new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null)) { }

		WWW(string url, UnityWebRequest request)
		{
			this.url = url;
			_request = request;
			_request.SendWebRequest();
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			if (!UnityWebRequest.IsHttp(url)) return new WWW(url);
			string cached = Caching.PathFor(url, hash);
			if (File.Exists(cached)) return new WWW(cached);
			return new WWW(url) { _cacheFile = cached };
		}

		public string url { get; }

		public bool isDone
		{
			get
			{
				if (!_request.isDone) return false;
				if (_cacheFile != null && string.IsNullOrEmpty(error))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
					File.WriteAllBytes(_cacheFile, _request.downloadHandler.data);
				}
				_cacheFile = null;
				return true;
			}
		}

		public override bool keepWaiting => !isDone;

		public float progress => _request.downloadProgress;

		public string error => _request.isDone ? _request.error : null;

		string LocalFolder => !UnityWebRequest.IsHttp(url) && Directory.Exists(UnityWebRequest.LocalPath(url)) ? UnityWebRequest.LocalPath(url) : null;

		public byte[] bytes
		{
			get
			{
				if (!isDone || error != null) return new byte[0];
				string folder = LocalFolder;
				return folder != null ? AssetBundle.Pack(folder) : _request.downloadHandler.data;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundleRead || !isDone || !string.IsNullOrEmpty(error)) return _assetBundle;
				_bundleRead = true;
				string folder = LocalFolder;
				return _assetBundle = folder != null ? AssetBundle.LoadFromFile(folder) : AssetBundle.LoadFromMemory(bytes);
			}
		}

		public void Dispose() => _request.Dispose();

		// escapes all but letters, digits and -_.!~*'(); space becomes '+', other bytes %xx (lower-case hex)
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!~*'()".IndexOf(c) >= 0) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
