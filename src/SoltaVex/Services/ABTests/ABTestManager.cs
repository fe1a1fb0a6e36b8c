using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using UnityEngine.Networking;

namespace SoltaVex.Services.ABTests
{
	/// <summary>
	/// Holds the A/B test bundles of the player. InitializeRemote takes the tests the backend
	/// names, DoDownloads fetches their bundles into the persistent data folder and loads them,
	/// InitializeLocal loads the ones already on the device. Once initialized it serves the
	/// AssetManager as its IABTestService: an asset a test bundle holds replaces the regular one,
	/// and a TextAsset named "&lt;asset&gt;.diff" in a test bundle is a JSON diff laid over the asset.
	/// </summary>
	public class ABTestManager : IABTestService
	{
		private const string STORED_TESTS_KEY = "ABTestManager.tests";
		private const string DIFF_SUFFIX = ".diff";

		private static ABTestManager _instance;

		private readonly List<ABTestArgs> _tests = new List<ABTestArgs>();
		private readonly List<AssetBundle> _loadedBundles = new List<AssetBundle>();

		public static ABTestManager instance
		{
			get
			{
				if (_instance == null)
					_instance = new ABTestManager();
				return _instance;
			}
		}

		public bool initialized { get; private set; }

		private static string cacheFolder
		{
			get { return Path.Combine(Application.persistentDataPath, "abtests"); }
		}

		private static long nowUnixSeconds
		{
			get { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
		}

		private static string GetBundlePath(ABTestArgs test)
		{
			return Path.Combine(cacheFolder, test.bundleName);
		}

		/// <summary>
		/// Takes the backend's tests, drops the expired ones and remembers the rest on the device.
		/// </summary>
		public IEnumerator InitializeRemote(ABTestArgs[] tests, Action onComplete, Action<Exception> onError)
		{
			try
			{
				_tests.Clear();
				long now = nowUnixSeconds;
				if (tests != null)
					_tests.AddRange(tests.Where(test => test != null && !string.IsNullOrEmpty(test.bundleName) && !test.IsExpired(now)));

				PlayerPrefs.SetString(STORED_TESTS_KEY, string.Join("\n", _tests.Select(test => test.assetBundleUrl + "\t" + test.expires).ToArray()));
				PlayerPrefs.Save();
			}
			catch (Exception e)
			{
				if (onError != null)
					onError(e);
				yield break;
			}

			if (onComplete != null)
				onComplete();
		}

		/// <summary>
		/// Downloads the bundles of the tests not yet on the device, then loads every test.
		/// </summary>
		public IEnumerator DoDownloads(Action<Exception> onError)
		{
			Directory.CreateDirectory(cacheFolder);
			foreach (ABTestArgs test in _tests)
			{
				string path = GetBundlePath(test);
				if (File.Exists(path) || Directory.Exists(path))
					continue;

				UnityWebRequest request = UnityWebRequest.Get(test.assetBundleUrl);
				yield return request.SendWebRequest();
				if (request.isNetworkError || request.isHttpError)
				{
					if (onError != null)
						onError(new Exception("A/B test bundle download failed: " + test.assetBundleUrl + " " + request.error));
					continue;
				}
				File.WriteAllBytes(path, request.downloadHandler.data);
			}

			LoadTests();
		}

		/// <summary>
		/// Loads the tests remembered on the device whose bundles are there.
		/// </summary>
		public IEnumerator InitializeLocal()
		{
			_tests.Clear();
			long now = nowUnixSeconds;
			string stored = PlayerPrefs.GetString(STORED_TESTS_KEY, string.Empty);
			foreach (string line in stored.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = line.Split('\t');
				long expires;
				if (parts.Length == 2 && long.TryParse(parts[1], out expires))
				{
					ABTestArgs test = new ABTestArgs(parts[0], expires);
					if (!test.IsExpired(now))
						_tests.Add(test);
				}
			}

			LoadTests();
			yield break;
		}

		private void LoadTests()
		{
			foreach (AssetBundle bundle in _loadedBundles)
			{
				if (bundle != null)
					bundle.Unload(false);
			}
			_loadedBundles.Clear();

			foreach (ABTestArgs test in _tests)
			{
				string path = GetBundlePath(test);
				if (!File.Exists(path) && !Directory.Exists(path))
					continue;
				AssetBundle bundle = AssetBundle.LoadFromFile(path);
				if (bundle != null)
					_loadedBundles.Add(bundle);
			}

			initialized = true;
			AssetManager.Instance.SetABTestService(this);
		}

		#region IABTestService

		public T LoadFromABTest<T>(string assetName) where T : UnityEngine.Object
		{
			foreach (AssetBundle bundle in _loadedBundles)
			{
				if (bundle != null && bundle.Contains(assetName))
				{
					T asset = bundle.LoadAsset<T>(assetName);
					if (asset != null)
						return asset;
				}
			}
			return null;
		}

		public IEnumerator LoadFromABTestAsync<T>(string assetName, Action<T> onComplete) where T : UnityEngine.Object
		{
			foreach (AssetBundle bundle in _loadedBundles)
			{
				if (bundle != null && bundle.Contains(assetName))
				{
					AssetBundleRequest request = bundle.LoadAssetAsync<T>(assetName);
					yield return request;
					T asset = request.asset as T;
					if (asset != null)
					{
						if (onComplete != null)
							onComplete(asset);
						yield break;
					}
				}
			}
			if (onComplete != null)
				onComplete(null);
		}

		public void ApplyJSONDiff(UnityEngine.Object asset, string assetName)
		{
			if (asset == null || string.IsNullOrEmpty(assetName))
				return;
			foreach (AssetBundle bundle in _loadedBundles)
			{
				if (bundle != null && bundle.Contains(assetName + DIFF_SUFFIX))
				{
					TextAsset diff = bundle.LoadAsset<TextAsset>(assetName + DIFF_SUFFIX);
					if (diff != null && !string.IsNullOrEmpty(diff.text))
						JsonUtility.FromJsonOverwrite(diff.text, asset);
				}
			}
		}

		#endregion
	}
}
