/*
 * Serves bundles shipped inside StreamingAssets, so nothing is downloaded. Initialize builds the
 * folder path from the platform and the asset's name. LoadManifest reads the manifest bundle that
 * shares the source's name, and every manifest entry then counts as locally available. LoadBundle
 * reads a bundle through WWW and hands over the loaded AssetBundle; DownloadBundle reports an
 * empty name and GetDownloadSize reports zero bytes.
 */
using System;
using Debug = SoltaVex.Core.Debug;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	public class LocalAssetSource : AssetSourceBase
	{
        // //////////////////////////////////////////////////////////////// //
        // Methods                                                          //
        // //////////////////////////////////////////////////////////////// //
        public override void Initialize(string assetVersionOverride)
        {
            // For a source named 'Core' this gives '<streamingAssets>/AssetBundles/Android/Core/'.
            // The path carries no version, so assetVersionOverride plays no part.
            _pathToBundles = Application.streamingAssetsPath + "/AssetBundles/" + BuildConfig.PLATFORM + "/" + name + "/";     // WARNING: if you change this you must also update the path in Editor/Core/AssetBundles/AssetBundleChecker.cs
            // Forces a fresh LoadManifest after every Initialize.
            _manifest = null;
        }


        // //////////////////////////////////////////////////////////////// //
        // Coroutine Methods                                                //
        // //////////////////////////////////////////////////////////////// //
        public override IEnumerator LoadManifest(Action onManifestLoaded, Action<Exception> onError)
        {
            // The manifest bundle shares the source's name, for example '.../Core/Core'.
            string onlinePath = _pathToBundles + name;

            using (WWW www = new WWW(onlinePath))
            {
                yield return www;

                // On a read error the coroutine stops without calling onManifestLoaded, so the
                // caller hears only through onError.
                if(!string.IsNullOrEmpty(www.error))
                {
                    if(onError != null)
                    {
                        onError(new System.Resources.MissingManifestResourceException("[LocalAssetSource] www error caught on local manifest at " + onlinePath + ". Error: " + www.error));
                    }
                    yield break;
                }

                // LoadAsset with a type returns null when no AssetBundleManifest is found, and the
                // isReady check below turns that into a TypeLoadException.
                manifest = (AssetBundleManifest)www.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest));

                if(!isReady)
                {
                    if(onError != null)
                    {
                        onError(new TypeLoadException("[LocalAssetSource] while grabbing the manifest at " + onlinePath + ", a type other than AssetBundleManifest was found"));
                    }
                    yield break;
                }
                
                // Unload(false) frees the bundle's data but keeps the already loaded manifest
                // object usable.
                www.assetBundle.Unload(false);
            }

            if(onManifestLoaded != null)
            {
                onManifestLoaded();
            }
        }

        public override List<string> GetLocallyAvailableBundles()
        {
            if(manifest != null)
            {
                // Everything shipped counts as local, so this is the whole manifest list.
                return new List<string>(manifest.GetAllAssetBundles());
            }

            return new List<string>();
        }

        public override IEnumerator LoadBundle(string bundleName, Action<AssetBundle> onBundlesLoaded, Action<Exception> onError, Action<float> onProgress)
        {
            using (WWW www = new WWW(_pathToBundles + bundleName))
            {
                // Reports progress once per frame until the read completes.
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
                        onError(new IOException("[LocalAssetSource] Bundle: " + bundleName + " could not be loaded. Error: " + www.error));
                    }
                    yield break;
                }

                // LoadAllAssets matches bundles by this name.
                www.assetBundle.name = bundleName;

                if (onBundlesLoaded != null)
                {
                    // The bundle stays loaded; unloading it is up to the receiver.
                    onBundlesLoaded(www.assetBundle);
                }
            }
        }

        public override IEnumerator DownloadBundle(string bundleName, Action<string> onBundlesDownloaded, Action<Exception> onError, Action<float> onProgress)
        {
            // Waits one frame, then reports an empty string because no file is fetched.
            yield return null;

            if (onBundlesDownloaded != null)
            {
                onBundlesDownloaded(string.Empty);
            }
        }

        public override IEnumerator GetDownloadSize(string bundleName, Action<long> onComplete, Action<Exception> onError)
        {
            // An unknown name goes to onError. Both callbacks are invoked without null checks, so
            // both must be supplied, and the manifest must already be loaded.
            if(Array.IndexOf(manifest.GetAllAssetBundles(), bundleName) == -1)
            {
                onError(new KeyNotFoundException("[OnlineAssetSource] Bundle name: " + bundleName + " not found in manifest"));
                yield break;
            }

            // A known bundle needs no download, so its size is zero.
            onComplete(0);
        }

        /// <summary>
        /// Local bundles are never cached, so there is nothing to clear.
        /// </summary>
        public override void ClearCache()
        {

        }
	}
}
