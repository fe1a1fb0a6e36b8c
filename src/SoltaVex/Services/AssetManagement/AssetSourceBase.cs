/*
 * Abstract ScriptableObject for a place that bundles come from, holding its manifest and a base
 * path that subclasses fill in. The expected order is Initialize, which sets _pathToBundles and
 * drops any manifest, then LoadManifest, after which isReady turns true and the members that read
 * the manifest work. LoadAllAssets drives the abstract LoadBundle once per manifest entry and
 * hands back whatever loaded.
 */
using UnityEngine;
using SoltaVex.Core;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SoltaVex.Services.AssetManagement
{
	public abstract class AssetSourceBase : ScriptableObject
	{
        // //////////////////////////////////////////////////////////////// //
        // Members                                                          //
        // //////////////////////////////////////////////////////////////// //
        [NonSerialized]
        protected AssetBundleManifest _manifest;
        /// <summary>
        /// Base folder or URL that bundle names are appended to; both shown subclasses end it with
        /// '/'. Empty until Initialize runs.
        /// </summary>
        protected string _pathToBundles = string.Empty;

        
        // //////////////////////////////////////////////////////////////// //
        // Properties                                                       //
        // //////////////////////////////////////////////////////////////// //
        public AssetBundleManifest manifest { get { return _manifest; } protected set { _manifest = value; } }
        /// <summary>
        /// The manifest is not serialized, so this is false in every new session until LoadManifest
        /// succeeds.
        /// </summary>
        public bool isReady { get { return _manifest != null; } }


        // //////////////////////////////////////////////////////////////// //
        // Coroutine Methods                                                //
        // //////////////////////////////////////////////////////////////// //
        public virtual IEnumerator LoadAllAssets(Action<List<AssetBundle>> onBundlesLoaded, Action<Exception> onError)
        {
            List<AssetBundle> assetBundles = new List<AssetBundle>();
            // Throws if called before LoadManifest, because manifest is still null.
            string[] allBundles = manifest.GetAllAssetBundles();

            for (int i = 0; i < allBundles.Length; ++i)
            {
                string bundle = allBundles[i];
                // Skips names already collected; the match works only because LoadBundle sets
                // AssetBundle.name to the requested name, as both shown subclasses do.
                int index = assetBundles.FindIndex(
                    delegate(AssetBundle assetBundle)
                    {
                        return assetBundle.name == bundle;
                    }
                );
                if (index >= 0)
                    continue;

                // Bundles load one after another because the loop yields the started task before
                // taking the next name. A bundle that fails reports through onError and is missing
                // from the list.
                yield return TaskManager.CreateTask(LoadBundle(bundle, assetBundles.Add, onError, null)).Start();
            }
            // Runs even when some bundles failed, so the list can be partial.
            onBundlesLoaded(assetBundles);
        }


        // //////////////////////////////////////////////////////////////// //
        // Methods                                                          //
        // //////////////////////////////////////////////////////////////// //
        public abstract void Initialize(string assetVersionOverride);
        public abstract IEnumerator LoadManifest(Action onManifestLoaded, Action<Exception> onError);
        public abstract List<string> GetLocallyAvailableBundles();
        public abstract IEnumerator LoadBundle(string bundleName, Action<AssetBundle> onBundlesLoaded, Action<Exception> onError, Action<float> onProgress);
        public abstract IEnumerator DownloadBundle(string bundleName, Action<string> onBundlesDownloaded, Action<Exception> onError, Action<float> onProgress);
        public abstract IEnumerator GetDownloadSize(string bundleName, Action<long> onComplete, Action<Exception> onError);
        public abstract void ClearCache();
        /// <summary>
        /// Plain concatenation: base 'x/' and name 'ui' give 'x/ui'.
        /// </summary>
        public string CreateBundleUrl(string bundleName)
        {
            return _pathToBundles + bundleName;
        }
    }
}
