/*
 * Keeps track of asset bundles across several configured asset sources through one shared
 * instance. Initialize reads the build config, sets up each source and loads their manifests, and
 * it must finish before the other bundle methods, which mostly index `_assetSources` without a
 * null check. Download methods add bundle names to `_downloadedBundles`, and load methods add
 * bundles to `_loadedBundles` under `AssetBundle.name`. The GetAsset family searches only
 * `_loadedBundles`, after first asking the optional A/B test service for an override. Long-running
 * work runs as TaskManager tasks, and three group keys let each phase be stopped as a whole.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using SoltaVex.Core;
using UnityEngine.Networking;

namespace SoltaVex.Services.AssetManagement
{
	public class AssetManager : IAssetManager
	{

		#region Singleton
		/// <summary>
		/// Created on the first read of Instance, with no locking around the null check. The
		/// constructor is private, so Instance is the only way to get an object.
		/// </summary>
		private static AssetManager _instance;
		public static AssetManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new AssetManager();
				}
				return _instance;
			}
		}
		#endregion Singleton

		#region Fields
		/// <summary>
		/// These are group keys for TaskManager. The Kill methods stop every task in one group, so
		/// a task started without a key is not reached by them. Examples are the outer tasks of
		/// LoadAllAssetBundles and GetAssetAsync.
		/// </summary>
		private const String INIT_POOL_KEY = "AssetManager_Init";
		private const String LOAD_POOL_KEY = "AssetManager_Load";
		private const String DOWNLOAD_POOL_KEY = "AssetManager_Download";
		
		/// <summary>
		/// This is static and set once through SetABTestService. While it is set, every GetAsset
		/// variant asks it first for a replacement asset and passes the asset it returns to
		/// ApplyJSONDiff.
		/// </summary>
		private static IABTestService _ABTestService = null;

		/// <summary>
		/// Filled by Initialize from the checklist values, and stays null until then.
		/// </summary>
		private AssetSourceBase[] _assetSources;
		/// <summary>
		/// Holds the names of bundles present locally. Names are added when manifests load, when
		/// each download finishes, and by handlers from CreateDownloadHandler. Lookups use the
		/// HashSet default comparer, so case must match.
		/// </summary>
		private HashSet<String> _downloadedBundles;
		/// <summary>
		/// Keyed by the name Unity reports on the loaded bundle. LoadBundleCoroutine and
		/// UnloadBundleAssets lowercase the requested name before looking it up.
		/// </summary>
		private Dictionary<String, AssetBundle> _loadedBundles;
		#endregion Fields

		#region Properties
		/// <summary>
		/// False until Initialize has set the sources. After that it is true only when no source
		/// reports not ready, which includes the case of zero sources, where the loop never runs.
		/// </summary>
		public Boolean isReady
		{
			get
			{
				if (_assetSources != null)
				{
					for (Int32 i = 0; i < _assetSources.Length; i++)
					{
						if (!_assetSources[i].isReady)
						{
							return false;
						}
					}
					return true;
				}
				return false;
			}
		}
		#endregion Properties


		#region Methods
		private AssetManager()
		{
		}

		/// <summary>
		/// A second non-null set throws. Passing null leaves the field empty, so a later call can
		/// still set it.
		/// </summary>
		public void SetABTestService(IABTestService service)
		{
			if (_ABTestService != null)
			{
				throw new System.InvalidOperationException("[AssetManager] Cannot set ABTestService Twice.");
			}
			_ABTestService = service;
		}

		/// <summary>
		/// This is static and needs no Initialize. It clears Unity's cache. Then, for every
		/// BuildConfig found in Resources, it deletes each listed source's "&lt;source
		/// name&gt;Manifest.dat" file under persistentDataPath and asks the source to clear its own
		/// cache. The in-memory bundle sets are left untouched.
		/// </summary>
		public static void ClearCache()
		{
			Caching.ClearCache();

			// An empty path makes Resources.LoadAll return every BuildConfig in all Resources
			// folders, not just the one named by CONFIG_NAME.
			BuildConfig[] configs = Resources.LoadAll<BuildConfig>(string.Empty);
			foreach (BuildConfig config in configs)
			{
				if (config != null)
				{
					AssetManagerData data = Resources.Load<AssetManagerData>(config.AssetManagerDataPath);
					foreach (AssetSourceBase source in data.sources)
					{
						if (File.Exists(Application.persistentDataPath + "/" + source.name + "Manifest.dat"))
						{
							File.Delete(Application.persistentDataPath + "/" + source.name + "Manifest.dat");
						}
						source.ClearCache();
					}
				}
			}
		}

		/// <summary>
		/// Both tracking collections are replaced, so calling this again forgets what was loaded or
		/// downloaded without unloading any bundle. If any source throws during Initialize, the
		/// error is reported and the manifests are never loaded. assetVersionOverride is passed
		/// unchanged to every source.
		/// </summary>
		public IEnumerator Initialize(Action onComplete, Action<System.Exception> onError, String assetVersionOverride = "")
		{
			BuildConfig config = Resources.Load<BuildConfig>(BuildConfig.CONFIG_NAME);
			AssetManagerData data = Resources.Load<AssetManagerData>(config.AssetManagerDataPath);
			if (data == null)
			{
				if (onError != null)
				{
					onError(new System.NullReferenceException("[AssetManager] AssetManagerData file could not be found"));
				}
				yield break;
			}

			// A source referenced by several checklist entries is kept once. Distinct uses default
			// equality, so this means the same object.
			_assetSources = data.checklist.dictionary.Values.Distinct().ToArray();

			_loadedBundles = new Dictionary<String, AssetBundle>();
			_downloadedBundles = new HashSet<String>();

			for (Int32 i = 0; i < _assetSources.Length; i++)
			{
				try
				{
					_assetSources[i].Initialize(assetVersionOverride);
				}
				catch(System.Exception e)
				{
					if (onError != null)
					{
						onError(e);
					}
					yield break;
				}
			}

			// Waiting on the Coroutine makes Initialize end only after every manifest has loaded.
			// onComplete is raised inside that coroutine, not here.
			yield return LoadManifests(onComplete, onError);
		}

		public Coroutine LoadManifests(Action onComplete, Action<System.Exception> onError)
		{
			return TaskManager.CreateTask(LoadManifestsCoroutine(onComplete, onError), INIT_POOL_KEY).Start();
		}

		/// <summary>
		/// Loads manifests one source at a time and skips sources that already report ready. On the
		/// first error it calls onError and stops, so onComplete is not raised.
		/// </summary>
		private IEnumerator LoadManifestsCoroutine(Action onComplete, Action<System.Exception> onError)
		{
			for (Int32 i = 0; i < _assetSources.Length; i++)
			{
				if (!_assetSources[i].isReady)
				{
					Boolean failed = false;
					// The success callback reads `_assetSources[i]` through the captured loop
					// variable. It must therefore run before this wait ends and i advances. Each
					// name that source reports as local is then counted as downloaded.
					yield return TaskManager.CreateTask(_assetSources[i].LoadManifest(
						delegate
						{
							//Add any bundles already on local to the downloaded list
							foreach (String bundle in _assetSources[i].GetLocallyAvailableBundles())
							{
								_downloadedBundles.Add(bundle);
							}
						},
						delegate (System.Exception error)
						{
							if (onError != null)
							{
								onError(error);
							}
							failed = true;
						}
						), INIT_POOL_KEY).Start();

					// The error callback sets failed during the awaited task, and the flag is
					// checked only once the wait is over.
					if (failed) yield break;
				}
			}

			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Stops LoadManifests and every per-source manifest task, since all of them are started in
		/// the INIT_POOL_KEY group.
		/// </summary>
		public void KillInitializationTask()
		{
			TaskManager.StopAllTasksInGroup(INIT_POOL_KEY);
		}

		/// <summary>
		/// Reaches the DownloadAllAssets tasks and each per-bundle download task started in the
		/// DOWNLOAD_POOL_KEY group.
		/// </summary>
		public void KillDownloadTasks()
		{
			TaskManager.StopAllTasksInGroup(DOWNLOAD_POOL_KEY);
		}

		/// <summary>
		/// Reaches LoadAllDownloadedBundles and each LoadBundle task. It does not reach the
		/// ungrouped outer task of LoadAllAssetBundles.
		/// </summary>
		public void KillLoadTasks()
		{
			TaskManager.StopAllTasksInGroup(LOAD_POOL_KEY);
		}

		[System.Obsolete("Use LoadAllAssetBundles")]
		public IEnumerator LoadAllAssets(Action onComplete, Action<System.Exception> onError)
		{
			// Waits on the Coroutine started by the newer method, so onComplete and onError behave
			// the same.
			yield return LoadAllAssetBundles(onComplete, onError);
		}

		public Coroutine LoadAllAssetBundles(Action onComplete, Action<System.Exception> onError)
		{
			return TaskManager.CreateTask(LoadAllAssetBundlesCoroutine(onComplete, onError, null)).Start();
		}

		public Coroutine LoadAllAssetBundles(Action onComplete, Action<System.Exception> onError, Action<Single> onProgress)
		{
			return TaskManager.CreateTask(LoadAllAssetBundlesCoroutine(onComplete, onError, onProgress)).Start();
		}

		/// <summary>
		/// Makes two passes over every manifest. The first counts bundles not yet loaded, and the
		/// second loads them one at a time. This includes bundles of online sources that were never
		/// downloaded, and the source's own LoadBundle handles those. For progress, with 4 to load,
		/// 1 done and the current one at 0.5, the reported value is 0.375.
		/// </summary>
		public IEnumerator LoadAllAssetBundlesCoroutine(Action onComplete, Action<System.Exception> onError, Action<Single> onProgress)
		{
			Int32 totalToLoad = 0;
			Int32 numLoaded = 0;

			//count how many bundle we have to load
			for (Int32 i = 0; i < _assetSources.Length; i++)
			{
				foreach (String bundle in _assetSources[i].manifest.GetAllAssetBundles())
				{
					if (!IsBundleLoaded(bundle))
					{
						++totalToLoad;
					}
				}
			}

			for (Int32 i = 0; i < _assetSources.Length; i++)
			{
				foreach (String bundle in _assetSources[i].manifest.GetAllAssetBundles())
				{
					if (!IsBundleLoaded(bundle))
					{
						Boolean failed = false;
						yield return LoadBundle(bundle,
							delegate
							{
								numLoaded++;
							},
							delegate (System.Exception error)
							{
								if (onError != null)
								{
									onError(error);
								}
								failed = true;
							},
							delegate (Single percent)
							{
								HandleAllProgress(totalToLoad, numLoaded, percent, onProgress);
							}
						);

						// Stops at the first failed bundle. Bundles loaded before it stay loaded,
						// and onComplete is not raised.
						if (failed) yield break;
					}
				}
			}

			if (onComplete != null)
			{
				onComplete();
			}
		}

		public Coroutine DownloadAllAssets(Action onDownloadComplete, Action<System.Exception> onError)
		{
			return TaskManager.CreateTask(DownloadAllAssetsCoroutine(onDownloadComplete, onError, null), DOWNLOAD_POOL_KEY).Start();
		}

		public Coroutine DownloadAllAssets(Action onDownloadComplete, Action<System.Exception> onError, Action<Single> onProgress)
		{
			return TaskManager.CreateTask(DownloadAllAssetsCoroutine(onDownloadComplete, onError, onProgress), DOWNLOAD_POOL_KEY).Start();
		}

		/// <summary>
		/// Only OnlineAssetSource entries are counted or downloaded. For example, 10 bundles in a
		/// manifest with 3 already local adds 7 to the total. Each missing bundle is then
		/// downloaded in turn as its own DOWNLOAD_POOL_KEY task, and the loop stops at the first
		/// error.
		/// </summary>
		public IEnumerator DownloadAllAssetsCoroutine(Action onDownloadComplete, Action<System.Exception> onError, Action<Single> onProgress)
		{
			Int32 totalToDownload = 0;
			Int32 completedDownloads = 0;

			//count how many bundle we have to download
			for (Int32 i = 0; i < _assetSources.Length; i++)
			{
				AssetSourceBase assetSource = _assetSources[i];
				if (assetSource is OnlineAssetSource)
				{
					totalToDownload += assetSource.manifest.GetAllAssetBundles().Length - assetSource.GetLocallyAvailableBundles().Count;
				}
			}

			for (Int32 i = 0; i < _assetSources.Length; i++)
			{
				if (_assetSources[i] is OnlineAssetSource)
				{
					foreach (String bundle in _assetSources[i].manifest.GetAllAssetBundles())
					{
						// This skip checks `_downloadedBundles`, while the total above used each
						// source's own local list.
						if (!IsBundleDownloaded(bundle))
						{
							Boolean failed = false;
							yield return TaskManager.CreateTask(DownloadBundleCoroutine(bundle,
								delegate
								{
									completedDownloads++;
								},
								delegate (System.Exception error)
								{
									if (onError != null)
									{
										onError(error);
									}
									failed = true;
								},
								delegate (Single percent)
								{
									HandleAllProgress(totalToDownload, completedDownloads, percent, onProgress);
								}), DOWNLOAD_POOL_KEY
							).Start();

							if (failed) yield break;
						}
					}
				}
			}

			if (onDownloadComplete != null)
			{
				onDownloadComplete();
			}
		}

		/// <summary>
		/// Returns a snapshot copy of the names, so later downloads do not change an array already
		/// returned.
		/// </summary>
		public String[] GetAllDownloadedBundles()
		{
			return _downloadedBundles.ToArray();
		}

		/// <summary>
		/// Collects the manifest names of every online source that are missing from
		/// `_downloadedBundles`, compared with exact case. A name listed by two online sources
		/// appears twice.
		/// </summary>
		public String[] GetBundlesReqiringDownload()
		{
			List<String> missingList = new List<String>();
			foreach(AssetSourceBase source in _assetSources)
			{
				OnlineAssetSource online = source as OnlineAssetSource;

				if(online != null)
				{
					missingList.AddRange(online.manifest.GetAllAssetBundles().Where(x => !_downloadedBundles.Contains(x)));
				}
			}

			return missingList.ToArray();
		}

		/// <summary>
		/// Returns false before Initialize instead of throwing.
		/// </summary>
		public Boolean IsBundleDownloaded(String bundleName)
		{
			return (_downloadedBundles != null && _downloadedBundles.Contains(bundleName));
		}

		/// <summary>
		/// Returns false before Initialize. The name must match the stored key exactly.
		/// </summary>
		public Boolean IsBundleLoaded(String bundleName)
		{
			return(_loadedBundles != null && _loadedBundles.ContainsKey(bundleName));
		}

		/// <summary>
		/// Never returns null. A bundle that is not loaded gives an empty array after onError.
		/// </summary>
		public String[] GetAllAssetNames(String bundleName, Action<System.Exception> onError)
		{
			if(IsBundleLoaded(bundleName))
			{
				return _loadedBundles[bundleName].GetAllAssetNames();
			}
			else
			{
				if (onError != null)
				{
					onError(new System.NullReferenceException("[AssetManager] Attempted to get asset names of a bundle: " + bundleName + " that is not loaded"));
				}
			}
			return new String[0];
		}

		/// <summary>
		/// True if any loaded bundle's Contains accepts the name. Blank names and calls before
		/// Initialize give false.
		/// </summary>
		public Boolean HasAsset(String assetName)
		{
			if (!String.IsNullOrEmpty(assetName) && _loadedBundles != null)
			{
				foreach (AssetBundle assetBundle in _loadedBundles.Values)
				{
					if (assetBundle.Contains(assetName))
					{
						return true;
					}
				}
			}
			return false;
		}

		public Boolean HasAsset(String bundleName, String assetName)
		{
			if (!String.IsNullOrEmpty(assetName) && IsBundleLoaded(bundleName))
			{
				return _loadedBundles[bundleName].Contains(assetName);
			}
			return false;
		}

		/// <summary>
		/// Looks first for an A/B override and then for the first loaded bundle whose LoadAsset
		/// returns something. Dictionary order is not defined, so if several bundles hold the name,
		/// which one wins is not fixed. Any asset found by either route goes through ApplyJSONDiff.
		/// Failures report through onError and return null.
		/// </summary>
		public UnityEngine.Object GetAsset(String assetName, Action<System.Exception> onError)
		{
			UnityEngine.Object asset = null;

			if (!String.IsNullOrEmpty(assetName))
			{
				if (_ABTestService != null)
				{
					asset = _ABTestService.LoadFromABTest<UnityEngine.Object>(assetName);
				}

				if (asset == null)
				{
					if (_loadedBundles != null)
					{
						foreach (AssetBundle assetBundle in _loadedBundles.Values)
						{
							asset = assetBundle.LoadAsset(assetName);
							if (asset != null) break; // Found the asset, break.
						}
					}
					else
					{
						if (onError != null)
						{
							onError(new System.Exception("[AssetManager] Asset Manager Not Initialized"));
						}
						// asset is null here. Before Initialize the caller gets the "Not
						// Initialized" error and null, without the not-found error.
						return asset;
					}
				}
				
				if (asset != null)
				{
					if (_ABTestService != null)
					{
						_ABTestService.ApplyJSONDiff(asset, assetName);
					}
					return asset;
				}
				else
				{
					if (onError != null)
					{
						onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager]" + assetName + " could not be found in any loaded bundles"));
					}
				}
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assetName was blank"));
				}
			}

			return null;
		}

		/// <summary>
		/// `LoadAsset&lt;T&gt;` only matches assets of type T, so a same-named asset of another
		/// type counts as not found. The diff and not-found steps sit inside the `asset == null`
		/// block. An asset supplied by the A/B service is therefore returned at the end as it came
		/// back.
		/// </summary>
		public T GetAsset<T>(String assetName, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			T asset = null;

			if (!String.IsNullOrEmpty(assetName))
			{
				if (_ABTestService != null)
				{
					asset = _ABTestService.LoadFromABTest<T>(assetName);
				}

				if (asset == null)
				{
					if (_loadedBundles != null)
					{
						foreach (AssetBundle assetBundle in _loadedBundles.Values)
						{
							asset = assetBundle.LoadAsset<T>(assetName);
							if (asset != null) break; // Found the asset, break.
						}
					}
					else
					{
						if (onError != null)
						{
							onError(new System.Exception("[AssetManager] Asset Manager Not Initialized"));
						}
						return asset;
					}

					if (asset != null)
					{
						if (_ABTestService != null)
						{
							_ABTestService.ApplyJSONDiff(asset, assetName);
						}
						return asset;
					}
					else
					{
						if (onError != null)
						{
							onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager]" + assetName + " could not be found in any loaded bundles"));
						}
					}
				}
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assetName was blank"));
				}
			}

			return asset;
		}

		public Coroutine GetAssetAsync<T>(String assetName, Action<T> onComplete, Action<System.Exception> onError = null) where T : UnityEngine.Object
		{
			return TaskManager.CreateTask(GetAssetAsyncCoroutine<T>(assetName, onComplete, onError)).Start();
		}

		/// <summary>
		/// The A/B override is awaited first. Otherwise only the first loaded bundle whose Contains
		/// accepts the name is tried. If that bundle holds the name under a different type, `as T`
		/// gives null and the not-found error follows, and other bundles are not tried.
		/// </summary>
		public IEnumerator GetAssetAsyncCoroutine<T>(String assetName, Action<T> onComplete, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			if (!String.IsNullOrEmpty(assetName))
			{
				T results = null;

				if (_ABTestService != null)
				{
					yield return _ABTestService.LoadFromABTestAsync<T>(assetName, delegate (T abAsset)
					{
						results = abAsset;
					});
				}

				if (results == null)
				{
					String assetNameToLower = assetName.ToLower();

					AssetBundleRequest req = null;
					foreach (AssetBundle assetBundle in _loadedBundles.Values)
					{
						if (assetBundle.Contains(assetName))
						{
							req = assetBundle.LoadAssetAsync<T>(assetName);
							break; // Found the asset, break.
						}
					}

					if (req != null)
					{
						yield return req;

						if (req.asset != null)
						{
							results = req.asset as T;
						}
					}
				}

				if (results != null)
				{
					if (_ABTestService != null)
					{
						_ABTestService.ApplyJSONDiff(results, assetName);
					}
					if (onComplete != null)
					{
						onComplete(results);
					}
				}
				else
				{
					if (onError != null)
					{
						onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager]" + assetName + "could not be found in any loaded bundles"));
					}
				}
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assetName was blank"));
				}
			}
		}

		/// <summary>
		/// Loads every asset of type T from every loaded bundle at once and merges them into one
		/// list. With no matches the list is empty, not null. Null is returned only before
		/// Initialize.
		/// </summary>
		public List<T> GetAssets<T>(Action<System.Exception> onError) where T : UnityEngine.Object
		{
			List<T> assets = null;
			if (_loadedBundles != null)
			{
				assets = new List<T>();
				foreach (AssetBundle assetBundle in _loadedBundles.Values)
				{
					assets.AddRange(assetBundle.LoadAllAssets<T>());
				}
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Exception("[AssetManager] Asset Manager Not Initialized"));
				}
				return assets;
			}

			if (assets != null)
			{
				return assets;
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assets of type " + typeof(T) + " could not be found in any loaded bundles"));
				}
			}

			return assets;
		}

		public Coroutine GetAssetsAsync<T>(Action<List<T>> onComplete, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			return TaskManager.CreateTask(GetAssetsAsyncCoroutine<T>(onComplete, onError)).Start();
		}

		/// <summary>
		/// Loads from each bundle one after another, waiting a frame-based request per bundle.
		/// Before Initialize the list stays null, so onComplete is not raised.
		/// </summary>
		public IEnumerator GetAssetsAsyncCoroutine<T>(Action<List<T>> onComplete, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			List<T> results = null;

			if (_loadedBundles != null)
			{
				results = new List<T>();
				T[] assets;

				foreach (AssetBundle bundle in _loadedBundles.Values)
				{
					AssetBundleRequest req = bundle.LoadAllAssetsAsync<T>();
					yield return req;

					if (req.allAssets.Length > 0)
					{
						// `LoadAllAssetsAsync<T>` returns only assets of type T, so the cast here
						// succeeds for each item.
						assets = req.allAssets.Select(item => (T)item).ToArray(); // cast all the assets to the type and add them to the results
						results.AddRange(assets);
					}
				}
			}
			else if (onError != null)
			{
				onError(new System.Exception("[AssetManager] Asset Manager Not Initialized"));
			}

			if (results != null)
			{
				onComplete(results);
			}
			else
			{
				if (onError != null)
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assets of type " + typeof(T) + " could not be found in any loaded bundles"));
			}
		}

		/// <summary>
		/// Works like GetAsset but searches only the named bundle, whose name must match the stored
		/// key exactly. The diff runs only on assets found in the bundle. An A/B override is
		/// returned without it.
		/// </summary>
		public UnityEngine.Object GetAssetFromBundle(String bundleName, String assetName, Action<System.Exception> onError)
		{
			UnityEngine.Object asset = null;

			if (!String.IsNullOrEmpty(assetName))
			{
				if (_ABTestService != null)
				{
					asset = _ABTestService.LoadFromABTest<UnityEngine.Object>(assetName);
				}

				if (asset == null)
				{

					if (!IsBundleLoaded(bundleName))
					{
						if (onError != null)
						{
							onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] An attempt to get asset: " + assetName + " from a bundle " + bundleName + " was made while the bundle was not loaded"));
						}

						// Returns before any load is tried, so a missing bundle gives one error
						// and null.
						return null;
					}
					asset = _loadedBundles[bundleName].LoadAsset(assetName);

					if (asset != null)
					{
						if (_ABTestService != null)
						{
							_ABTestService.ApplyJSONDiff(asset, assetName);
						}
					}
					else
					{
						if (onError != null)
						{
							onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] Bundle " + bundleName + " could not find: " + assetName));
						}
					}
				}
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assetName was blank"));
				}
			}

			return asset;
		}

		/// <summary>
		/// The typed form of the method above: an asset of another type under this name gives the
		/// not-found error.
		/// </summary>
		public T GetAssetFromBundle<T>(String bundleName, String assetName, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			T asset = null;

			if (!String.IsNullOrEmpty(assetName))
			{

				if (_ABTestService != null)
				{
					asset = _ABTestService.LoadFromABTest<T>(assetName);
				}

				if (asset == null)
				{
					if (!IsBundleLoaded(bundleName))
					{
						if (onError != null)
						{
							onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] An attempt to get asset: " + assetName + " from a bundle " + bundleName + " was made while the bundle was not loaded"));
						}
						return null;
					}
					asset = _loadedBundles[bundleName].LoadAsset<T>(assetName);

					if (asset != null)
					{
						if (_ABTestService != null)
						{
							_ABTestService.ApplyJSONDiff(asset, assetName);
						}
					}
					else
					{
						if (onError != null)
						{
							onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] Bundle " + bundleName + " could not find: " + assetName));
						}
					}
				}
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assetName was blank"));
				}
			}
			return asset;
		}

		public Coroutine GetAssetFromBundleAsync<T>(String bundleName, String assetName, Action<T> onComplete, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			return TaskManager.CreateTask(GetAssetFromBundleAsyncCoroutine<T>(bundleName, assetName, onComplete, onError)).Start();
		}

		/// <summary>
		/// Awaits the A/B override first and otherwise loads from the named bundle. A missing asset
		/// or one of another type leaves results null, which produces a TypeLoadException naming T.
		/// A bundle that is not loaded instead produces KeyNotFoundException.
		/// </summary>
		public IEnumerator GetAssetFromBundleAsyncCoroutine<T>(String bundleName, String assetName, Action<T> onComplete, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			if (!String.IsNullOrEmpty(assetName))
			{
				T results = null;
				if (_ABTestService != null)
				{
					yield return _ABTestService.LoadFromABTestAsync<T>(assetName, delegate (T abAsset)
					{
						results = abAsset;
					});
				}

				if (results == null)
				{
					if (IsBundleLoaded(bundleName))
					{
						AssetBundleRequest req = _loadedBundles[bundleName].LoadAssetAsync<T>(assetName);
						if (req != null)
						{
							yield return req;
							results = req.asset as T;
						}
						else
						{
							if (onError != null)
							{
								onError(new System.NullReferenceException("[AssetManager] Bundle " + bundleName + " could not find: " + assetName));
							}
							yield break;
						}
					}
					else
					{
						if (onError != null)
						{
							onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] An attempt to get asset: " + assetName + " from a bundle " + bundleName + " was made while the bundle was not loaded"));
						}
						yield break;
					}
				}

				if (results != null)
				{
					if (_ABTestService != null)
					{
						_ABTestService.ApplyJSONDiff(results, assetName);
					}
					if (onComplete != null)
					{
						onComplete(results);
					}
				}
				else
				{
					if (onError != null)
					{
						onError(new System.TypeLoadException("[AssetManager] An attempt to get asset: " + assetName + " from a bundle " + bundleName + " was made but no asset of the same type " + typeof(T).Name + " was found"));
					}
					yield break;
				}
			}
			else
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] assetName was blank"));
				}
			}
		}

		/// <summary>
		/// Goes straight to the bundle with no A/B lookup and no diff. It returns the named asset
		/// together with its sub-assets of type T, or null when the bundle is not loaded.
		/// </summary>
		public T[] GetAssetWithSubAssetsFromBundle<T>(String bundleName, String assetName, Action<System.Exception> onError) where T : UnityEngine.Object
		{
			if (!IsBundleLoaded(bundleName))
			{
				if (onError != null)
				{
					onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] An attempt to get asset: " + assetName + " from a bundle " + bundleName + " was made while the bundle was not loaded"));
				}
				return null;
			}

			return _loadedBundles[bundleName].LoadAssetWithSubAssets<T>(assetName);
		}

		public Coroutine DownloadBundleFromURL(String url, Action<AssetBundle> onDownloadFinished, Action<System.Exception> onError)
		{
			return TaskManager.CreateTask(DownloadBundleFromURLCoroutine(url, onDownloadFinished, onError, null)).Start();
		}

		public Coroutine DownloadBundleFromURL(String url, Action<AssetBundle> onDownloadFinished, Action<System.Exception> onError, Action<Single> onProgress)
		{
			return TaskManager.CreateTask(DownloadBundleFromURLCoroutine(url, onDownloadFinished, onError, onProgress)).Start();
		}

		/// <summary>
		/// Polls the request once per frame, reporting its 0 to 1 progress. On success it passes
		/// the bundle straight to the caller. This bundle is not added to `_loadedBundles` or
		/// `_downloadedBundles`, so the lookup methods above cannot see it.
		/// </summary>
		public IEnumerator DownloadBundleFromURLCoroutine(String url, Action<AssetBundle> onDownloadFinished, Action<System.Exception> onError, Action<Single> onProgress)
		{
			// The using block disposes the request only after onDownloadFinished has returned.
			using (WWW www = new WWW(url))
			{
				while (!www.isDone)
				{
					if (onProgress != null)
					{
						onProgress(www.progress);
					}
					yield return null;
				}

				if (!String.IsNullOrEmpty(www.error))
				{
					if (onError != null)
					{
						onError(new System.Net.WebException("OnlineAssetSource] Error: " + www.error + " at URL: " + url));
					}
				}
				else
				{
					onDownloadFinished(www.assetBundle);
				}
			}
		}

		public Coroutine GetBundleDownloadSize(String bundleName, Action<Int64> onComplete, Action<System.Exception> onError)
		{
			return TaskManager.CreateTask(GetBundleDownloadSizeCoroutine(bundleName, onComplete, onError)).Start();
		}
		
		/// <summary>
		/// The name is lowercased and then matched exactly against each manifest. The first source
		/// that lists it answers the size query through its own GetDownloadSize.
		/// </summary>
		private IEnumerator GetBundleDownloadSizeCoroutine(String bundleName, Action<Int64> onComplete, Action<System.Exception> onError)
		{
			bundleName = bundleName.ToLower();

			AssetSourceBase source = Array.Find(_assetSources, delegate (AssetSourceBase assetSource)
			{
				return (Array.IndexOf(assetSource.manifest.GetAllAssetBundles(), bundleName) > -1);
			});

			if (source != null)
			{
				yield return TaskManager.CreateTask(source.GetDownloadSize(bundleName, onComplete, onError)).Start();
			}
			else
			{
				onError(new System.Collections.Generic.KeyNotFoundException("[AssetManager] Bundle name: " + bundleName + " not found in any sources"));
			}
		}
		
		/// <summary>
		/// Each name the handler reports finished is added to `_downloadedBundles` as given,
		/// without lowercasing.
		/// </summary>
		public AssetManagerDownloads CreateDownloadHandler(String[] bundleNames)
		{
			return new AssetManagerDownloads(bundleNames, delegate (String bundle)
			{
				_downloadedBundles.Add(bundle);
			});
		}

		public Coroutine DownloadBundle(String bundleName, Action onDownloadFinished, Action<System.Exception> onError)
		{
			return DownloadBundle(bundleName, onDownloadFinished, onError, null);
		}

		public Coroutine DownloadBundle(String bundleName, Action onDownloadFinished, Action<System.Exception> onError, Action<Single> onProgressUpdate)
		{
			return TaskManager.CreateTask(DownloadBundleCoroutine(bundleName, onDownloadFinished, onError, onProgressUpdate), DOWNLOAD_POOL_KEY).Start();
		}

		/// <summary>
		/// A bundle already recorded as downloaded finishes at once without calling any source.
		/// Otherwise the first source whose manifest lists the lowercased name downloads it. The
		/// finished callback records the name that the source passes back.
		/// </summary>
		private IEnumerator DownloadBundleCoroutine(String bundleName, Action onDownloadFinished, Action<System.Exception> onError, Action<Single> onProgressUpdate)
		{
			bundleName = bundleName.ToLower();

			if (IsBundleDownloaded(bundleName))
			{
				if (onDownloadFinished != null)
				{
					onDownloadFinished();
				}
				yield break;
			}

			AssetSourceBase source = Array.Find(_assetSources, delegate (AssetSourceBase assetSource)
			{
				return (Array.IndexOf(assetSource.manifest.GetAllAssetBundles(), bundleName) > -1);
			});

			Action<System.String> finished = delegate (String bundle)
			{
				_downloadedBundles.Add(bundle);
				if (onDownloadFinished != null)
				{
					onDownloadFinished();
				}
			};

			yield return TaskManager.CreateTask(source.DownloadBundle(bundleName, finished, onError, onProgressUpdate), DOWNLOAD_POOL_KEY).Start();
		}

		public Coroutine LoadAllDownloadedBundles(Action onComplete, Action<System.Exception> onError)
		{
			return LoadAllDownloadedBundles(onComplete, onError, null);
		}

		public Coroutine LoadAllDownloadedBundles(Action onComplete, Action<System.Exception> onError, Action<Single> onProgress)
		{
			return TaskManager.CreateTask(LoadAllDownloadedBundlesCoroutine(onComplete, onError, onProgress), LOAD_POOL_KEY).Start();
		}

		/// <summary>
		/// The total is downloaded minus loaded. For example, 6 downloaded and 2 loaded gives 4.
		/// Loading adds only to `_loadedBundles`, but a download finishing while this loop is
		/// suspended would add to the set being enumerated, and a HashSet enumerator throws once
		/// its set changes.
		/// </summary>
		private IEnumerator LoadAllDownloadedBundlesCoroutine(Action onComplete, Action<System.Exception> onError, Action<Single> onProgress)
		{
			Int32 totalToLoad = _downloadedBundles.Count - _loadedBundles.Count;
			Int32 numLoaded = 0;

			foreach (String bundle in _downloadedBundles)
			{
				if (!IsBundleLoaded(bundle))
				{
					Boolean failed = false;
					yield return LoadBundle(bundle,
						delegate
						{
							numLoaded++;
						},
						delegate (System.Exception error)
						{
							if (onError != null)
							{
								onError(error);
							}
							failed = true;
						},
						delegate (Single percent)
						{
							HandleAllProgress(totalToLoad, numLoaded, percent, onProgress);
						}
					);

					// The first failure ends the run. onError has already been called, and
					// onComplete is skipped.
					if (failed) yield break;
				}
			}

			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Overall progress is (completed + current) / total. With a total of 5, 2 completed and
		/// the current one at 0.4, the result is 0.48.
		/// </summary>
		private void HandleAllProgress(Single totalFiles, Single completedFiles, Single currentFile, Action<Single> handler)
		{
			if (handler != null)
			{
				handler((currentFile / totalFiles) + (completedFiles / totalFiles));
			}
		}

		public Coroutine LoadBundle(String bundleName, Action onLoadFinished, Action<System.Exception> onError)
		{
			return LoadBundle(bundleName, onLoadFinished, onError, null);
		}

		public Coroutine LoadBundle(String bundleName, Action onLoadFinished, Action<System.Exception> onError, Action<Single> onProgress)
		{
			return TaskManager.CreateTask(LoadBundleCoroutine(bundleName, onLoadFinished, onError, onProgress), LOAD_POOL_KEY).Start();
		}

		/// <summary>
		/// The name is lowercased before both the loaded check and the manifest search. The first
		/// source that lists it does the load and hands back the bundle.
		/// </summary>
		private IEnumerator LoadBundleCoroutine(String bundleName, Action onLoadFinished, Action<System.Exception> onError, Action<Single> onProgress)
		{
			bundleName = bundleName.ToLower();

			if (IsBundleLoaded(bundleName))
			{
				if (onLoadFinished != null)
				{
					onLoadFinished();
				}
				yield break;
			}

			AssetSourceBase source = Array.Find(_assetSources, delegate (AssetSourceBase assetSource)
			{
				return (Array.IndexOf(assetSource.manifest.GetAllAssetBundles(), bundleName) > -1);
			});

			Action<AssetBundle> finished = delegate (AssetBundle bundle)
			{
				// Dictionary.Add throws ArgumentException if the key already exists, for example
				// when two loads of one bundle overlap and both finish.
				_loadedBundles.Add(bundle.name, bundle);
				if (onLoadFinished != null)
				{
					onLoadFinished();
				}
			};

			IEnumerator loadTask = source.LoadBundle(bundleName, finished, onError, onProgress);
			TaskManager.TaskState taskState = TaskManager.CreateTask(loadTask, LOAD_POOL_KEY);
			yield return taskState.Start();
		}

		/// <summary>
		/// Does nothing for a name that is not loaded. Passing true to Unload also destroys assets
		/// already taken from the bundle, while false keeps them alive after the bundle is gone.
		/// </summary>
		public void UnloadBundleAssets(String bundleName, Boolean removeReferences = true)
		{
			bundleName = bundleName.ToLower();
			if (_loadedBundles.ContainsKey(bundleName))
			{
				_loadedBundles[bundleName].Unload(removeReferences);
				_loadedBundles.Remove(bundleName);
			}
		}

		/// <summary>
		/// Walks the downloaded names rather than the loaded ones, so a loaded bundle that is
		/// missing from `_downloadedBundles` stays loaded.
		/// </summary>
		public void UnloadAllBundles()
		{
			String[] assetBundles = GetAllDownloadedBundles();
			for (Int32 i = 0; i < assetBundles.Length; i++)
			{
				UnloadBundleAssets(assetBundles[i]);
			}
		}

		/// <summary>
		/// Matches only online sources by exact name. No match gives an empty string rather than
		/// null.
		/// </summary>
		public String GetOnlineAssetVersion(String sourceName)
		{
			AssetSourceBase source = Array.Find(_assetSources, delegate (AssetSourceBase match)
			{
				return (match is OnlineAssetSource) && match.name == sourceName;
			});

			if (source != null)
			{
				return (source as OnlineAssetSource).version;
			}

			return String.Empty;
		}

		/// <summary>
		/// Replaces each material's shader with the one Shader.Find resolves by the same name in
		/// the running player. Inactive children are included. Shader.Find returns null for a
		/// shader that cannot be found. Because these are shared materials, every renderer using
		/// them sees the change.
		/// </summary>
		public void LinkShaders(GameObject gameObject)
		{
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);

			for (Int32 rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
			{
				foreach (Material mat in renderers[rendererIndex].sharedMaterials)
				{
					if (mat != null)
					{
						mat.shader = Shader.Find(mat.shader.name);
					}
				}
			}
		}

		/// <summary>
		/// Inactive children are skipped here, unlike the other two Link methods.
		/// </summary>
		public void LinkImageShaders(GameObject gameObject)
		{
			// Loop through all the required materials, and re-link their assets
			UnityEngine.UI.Image[] imageComponents = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
			for (Int32 imageCounter = 0; imageCounter < imageComponents.Length; imageCounter++)
			{
				// set the material with the UI shader
				imageComponents[imageCounter].material.shader = Shader.Find(imageComponents[imageCounter].material.shader.name);
			}
		}

		/// <summary>
		/// fontSharedMaterial is shared, so texts using the same font material relink it once each,
		/// and every user of that material gets the new shader.
		/// </summary>
		public void LinkTextShaders(GameObject gameObject)
		{
			// Loop through all the required materials, and re-link their assets
			TMPro.TextMeshProUGUI[] textComponents = gameObject.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
			foreach (TMPro.TextMeshProUGUI text in textComponents)
			{
				// set the material with the UI shader
				text.fontSharedMaterial.shader = Shader.Find(text.fontSharedMaterial.shader.name);
			}
		}
		#endregion Methods
	}
}
