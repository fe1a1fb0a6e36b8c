/*
 * Serves versioned bundles from a remote endpoint through Unity's bundle cache, and keeps a copy
 * of the last good manifest on disk for offline starts. Initialize picks the asset version from a
 * newer server override, the version stored in PlayerPrefs or the serialized default, then builds
 * the bundle URL from it. LoadManifest tries the network first and saves the manifest bytes and
 * the version on success. When the network fails, it either fails a forced update or falls back to
 * the saved file. LoadBundle, DownloadBundle and the availability check key the cache on URL plus
 * the manifest's hash, so the manifest must be loaded before any of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;
using IOException = System.IO.IOException;
using FileNotFoundException = System.IO.FileNotFoundException;
using FileLoadException = System.IO.FileLoadException;
using FileStream = System.IO.FileStream;
using FileMode = System.IO.FileMode;
using File = System.IO.File;
using SoltaVex.Core;

namespace SoltaVex.Services.AssetManagement
{
	public class OnlineAssetSource : AssetSourceBase
	{
        // //////////////////////////////////////////////////////////////// //
        // Static Constants                                                 //
        // //////////////////////////////////////////////////////////////// //
        public const string LAST_VERSION_PREFS = "LastVersionDownloaded";
        /// <summary>
        /// Means nothing has been downloaded yet; an empty override is mapped to it as well.
        /// </summary>
        private static readonly Version VERSION_ZERO = new Version("0.0.0");


        // //////////////////////////////////////////////////////////////// //
        // Members                                                          //
        // //////////////////////////////////////////////////////////////// //
        private string _cachedManifestPath = string.Empty;

        public string devAssetsEndpoint = "INVALID";
        public string stageAssetsEndpoint = "INVALID";
        public string prodAssetsEndpoint = "INVALID";

        /// <summary>
        /// Serialized default, which Initialize replaces with a newer server override or with the
        /// last version recorded in PlayerPrefs.
        /// </summary>
        public string version = "1.0.0";
        /// <summary>
        /// When true, a failed manifest download for a version that differs from the one in
        /// PlayerPrefs becomes an error instead of a fallback to the saved manifest.
        /// </summary>
        public bool versionChangeForcesUpdate = true;

        
        // //////////////////////////////////////////////////////////////// //
        // Properties                                                       //
        // //////////////////////////////////////////////////////////////// //
        private string cachedAssetVersion
        {
            // The key is per source, so a source named 'Core' reads 'CoreLastVersionDownloaded'.
            // The value is '0.0.0' when nothing has been recorded or after ClearCache.
            get
            {
                return PlayerPrefs.GetString(name + LAST_VERSION_PREFS, "0.0.0");
            }
            set
            {
                PlayerPrefs.SetString(name + LAST_VERSION_PREFS, value);
            }
        }


        // //////////////////////////////////////////////////////////////// //
        // Methods                                                          //
        // //////////////////////////////////////////////////////////////// //
        public override void Initialize(string assetVersionOverride)
        {
            // copy the version issued by the server to the current asset version if it is not the zero version or 0.0.0 (a no version has been downloaded yet)
            Version last = new Version(cachedAssetVersion);
            // System.Version throws on malformed text, so both the override and the stored value
            // must be two to four dot-separated numbers, such as '1.2.0'.
            Version update = string.IsNullOrEmpty(assetVersionOverride)? VERSION_ZERO : new Version(assetVersionOverride);
            // Example: with '1.2.0' stored, an override of '1.3.0' picks 1.3.0, while an empty
            // override or '1.1.0' keeps 1.2.0. With nothing stored and an empty override, the
            // serialized version stays.
            if(update > last)
            {
                // PlayerPrefs keep the last downloaded version until LoadManifest fetches this
                // one's manifest, so a failed download of it can force the update.
                version = assetVersionOverride;
            }
            else if(last != VERSION_ZERO)
            {
                version = cachedAssetVersion;
            }

            // The saved manifest lives in persistent data, for example
            // '<persistentDataPath>/CoreManifest.dat', so it is still there for offline starts.
            _cachedManifestPath = Application.persistentDataPath + "/" + name + "Manifest.dat";

            // The version is part of the URL, so each version reads its own folder, for example
            // '<endpoint>AssetBundles/Android/1.3.0/Core/'.
            string extension = "AssetBundles/" + BuildConfig.PLATFORM + "/" + version + "/" + name + "/";      // WARNING: if you change this you must also update the path in Editor/Core/AssetBundles/AssetBundleChecker.cs

            _pathToBundles = prodAssetsEndpoint + extension;

            // Drops any old manifest so isReady stays false until LoadManifest runs against the
            // new path.
            _manifest = null;
        }


        // //////////////////////////////////////////////////////////////// //
        // Coroutine Methods                                                //
        // //////////////////////////////////////////////////////////////// //
        public override IEnumerator LoadManifest(Action onManifestLoaded, Action<Exception> onError)
        {
            // The manifest bundle is named after the source and sits inside the versioned folder.
            string onlinePath = _pathToBundles + name;

            // Offline, the download is skipped, and because the force-update branch below also
            // needs a connection, control can only reach the saved-manifest fallback.
            if (ConnectionTester.isConnected)
            {
                using (WWW www = new WWW(onlinePath))
                {
                    yield return www;

                    if(string.IsNullOrEmpty(www.error))
                    {
                        // A null result here is only logged; the branches after the download then
                        // decide between an error and the saved manifest.
                        manifest = (AssetBundleManifest)www.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest));

                        if (!isReady)
                        {
                            Debug.LogError("[OnlineAssetSource] During an attempt to load the manifest, the endpoint " + onlinePath + " did not return data of type AssetBundleManifest");
                        }
                        else
                        {
                            // write out the cache so it updates when there is no connection
                            using (FileStream fs = new FileStream(_cachedManifestPath, FileMode.Create))
                            {
                                // Writes the whole downloaded manifest bundle, not just the
                                // manifest object, so the fallback can rebuild it with
                                // LoadFromMemoryAsync.
                                fs.Write(www.bytes, 0, www.bytes.Length);
                            }

                            // Releases the bundle while the manifest object taken from it stays in
                            // use.
                            www.assetBundle.Unload(false);

                            // finally, update the player prefs on the downloaded asset version
                            PlayerPrefs.SetString(name + LAST_VERSION_PREFS, version);
                        }
                    }
                    else
                    {
                        // A download error is only logged here; whether it reaches onError is
                        // decided below.
                        Debug.LogError("[OnlineAssetSource] Url " + onlinePath + " failed with error while attempting to download the manifest: " + www.error);
                    }
                }
            }

            if(isReady) // the online manifest was loaded
            {
                if (onManifestLoaded != null)
                {
                    onManifestLoaded();
                }
            }
            else if(ConnectionTester.isConnected && versionChangeForcesUpdate && cachedAssetVersion != version)
            {
                // Example: '1.2.0' is stored, version is '1.3.0', the device is connected but the
                // download failed. The saved 1.2.0 manifest is refused and the caller gets an
                // AssetSourceException.
                if (onError != null)
                {
                    onError(new AssetSourceException(this, "[OnlineAssetSource] A force update was called, and no online assets could be reached at " + onlinePath));
                }
            }
            else
            {
                // no online manifest was loaded, so fall back to the locally cached manifest
                if (File.Exists(_cachedManifestPath))
                {
                    using (FileStream fs = new FileStream(_cachedManifestPath, FileMode.Open))
                    {
                        byte[] memory = new byte[fs.Length];
                        fs.Read(memory, 0, (int)fs.Length);

                        // Rebuilds the saved bytes into an AssetBundle so the manifest can be
                        // pulled out of it.
                        AssetBundleCreateRequest request = AssetBundle.LoadFromMemoryAsync(memory);
                        yield return request;

                        _manifest = (AssetBundleManifest)request.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest));

                        if (!isReady)
                        {
                            if (onError != null)
                            {
                                onError(new TypeLoadException("[OnlineAssetSource] while grabbing the local manifest at " + _cachedManifestPath + ", a type other than AssetBundleManifest was found"));
                            }
                            yield break;
                        }

                        // As with the online copy, only the bundle is released; the manifest
                        // object stays.
                        request.assetBundle.Unload(false);
                    }

                    if (onManifestLoaded != null)
                    {
                        onManifestLoaded();
                    }
                }
                else
                {
                    if (onError != null)
                    {
                        // Nothing is usable: no saved file and no downloaded manifest.
                        onError(new FileNotFoundException("[OnlineAssetSource] No local or online manifest could be found/reached at " + _cachedManifestPath + " or " + onlinePath));
                    }
                    yield break;
                }
            }
        }

        public override List<string> GetLocallyAvailableBundles()
        {
            if(manifest == null)
            {
                return new List<string>();
            }

            List<string> availableDownloads = new List<string>();
            string[] availableBundles = manifest.GetAllAssetBundles();

            for (int i = 0; i < availableBundles.Length; ++i)
            {
                // A bundle counts only when Unity's cache holds the exact version named by the
                // manifest hash under this URL; a cached copy of an older version does not count.
                if (Caching.IsVersionCached(_pathToBundles + availableBundles[i], manifest.GetAssetBundleHash(availableBundles[i])))
                {
                    availableDownloads.Add(availableBundles[i]);
                }
            }

            return availableDownloads;
        }

        public override IEnumerator LoadBundle(string bundleName, Action<AssetBundle> onBundlesLoaded, Action<Exception> onError, Action<float> onProgress)
        {
			// The cache is keyed by URL plus hash. A matching cached copy loads without the
			// network; otherwise the bundle is downloaded and cached.
			using (WWW www = WWW.LoadFromCacheOrDownload(_pathToBundles + bundleName, manifest.GetAssetBundleHash(bundleName)))
            {
                while (!www.isDone)
                {
                    if (onProgress != null)
                    {
                        onProgress(www.progress);
                    }

                    yield return null;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    if(onError != null)
                    {
                        // After onError the coroutine ends, and onBundlesLoaded is not called.
                        onError(new FileLoadException("OnlineAssetSource] Bundle: " + bundleName + " could not be loaded. Error: " + www.error));
                    }
                    yield break;
                }

				// Drops cached copies of this bundle whose hash differs from the manifest's, so
				// only the current version stays on disk.
				Caching.ClearOtherCachedVersions(bundleName, manifest.GetAssetBundleHash(bundleName));

                // store the name for future reference (not necessary, but good practice)
                www.assetBundle.name = bundleName;

                // return out
                if (onBundlesLoaded != null)
                {
                    // The bundle stays loaded and belongs to the receiver from here on.
                    onBundlesLoaded(www.assetBundle);
                }
            }
        }

        public override IEnumerator DownloadBundle(string bundleName, Action<string> onBundlesDownloaded, Action<Exception> onError, Action<float> onProgress)
        {
			// Same cache lookup as LoadBundle; it fills the cache without keeping the bundle
			// loaded.
			using (WWW www = WWW.LoadFromCacheOrDownload(_pathToBundles + bundleName, manifest.GetAssetBundleHash(bundleName)))
            {
                while (!www.isDone)
                {
                    if (onProgress != null)
                    {
                        onProgress(www.progress);
                    }

                    yield return null;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    if(onError != null)
                    {
                        onError(new IOException("OnlineAssetSource] Bundle: " + bundleName + " could not be downloaded. Error: " + www.error));
                    }
                    yield break;
                }

                // store the name for future reference (not necessary, but good practice)
                www.assetBundle.name = bundleName;

                // Unloaded at once, since only the cached copy matters; a later LoadBundle finds
                // it by the same hash.
                www.assetBundle.Unload(false);

                // return out
                if (onBundlesDownloaded != null)
                {
                    // Passes the name rather than the bundle, because the bundle is already
                    // unloaded.
                    onBundlesDownloaded(bundleName);
                }
            }
        }

        public override IEnumerator GetDownloadSize(string bundleName, Action<long> onComplete, Action<Exception> onError)
        {
            // The callbacks are invoked without null checks, and the manifest must already be
            // loaded.
            if (Array.IndexOf(manifest.GetAllAssetBundles(), bundleName) == -1)
            {
                onError(new KeyNotFoundException("[OnlineAssetSource] Bundle name: " + bundleName + " not found in manifest"));
                yield break;
            }

            // A bundle that AssetManager already counts as downloaded reports zero bytes without
            // any request.
            if(AssetManager.Instance.IsBundleDownloaded(bundleName))
            {
                onComplete(0);
                yield break;
            }

            // A HEAD request returns headers only, so the size is learned without fetching the
            // bundle.
            using (RALROVOWebRequest request = new RALROVOWebRequest(new RALROVOWebRequestParams(CreateBundleUrl(bundleName), "HEAD", 2, 0.5f, 5f)))
            {
                yield return request.Send();

                // Errors and timeouts both reach onError, wrapped around the request.
                if(request.isError || request.didTimeOut)
                {
                    onError(new RALROVOWebRequestException(request));
                    yield break;
                }

                long results;
                // TryParse leaves results at 0 when the header is missing or not a number, so 0
                // can also mean the size is unknown.
                long.TryParse(request.GetResponseHeader("Content-Length"), out results);

                onComplete(results);
            }
        }

        public override void ClearCache()
        {
            // Forgets only the recorded version; cached bundles and the saved manifest file stay.
            // The next Initialize treats the source as never downloaded, and a forced update then
            // refuses the saved manifest because '0.0.0' differs from version.
            PlayerPrefs.DeleteKey(name + LAST_VERSION_PREFS);
        }
	}
}
