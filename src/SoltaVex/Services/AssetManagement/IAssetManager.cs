/*
 * Declares a Unity asset bundle service that is initialized, downloads and loads bundles, hands
 * out assets by name, and unloads them again. Assets can be fetched directly or through completion
 * callbacks, and most long operations also take a float progress callback. Errors reach the caller
 * as an Exception passed to an onError callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	public interface IAssetManager
	{
		bool isReady { get; }

		void SetABTestService(IABTestService service);

		/// <summary>
		/// Returns an IEnumerator that the caller must run as a coroutine, unlike the members below
		/// that hand back a Unity Coroutine; the version override is optional.
		/// </summary>
		IEnumerator Initialize(Action onComplete,Action<Exception> onError,string assetVersionOverride = "");

		Coroutine LoadAllAssetBundles(Action onComplete, Action<Exception> onError, Action<float> onProgress);

		Coroutine DownloadAllAssets(Action onDownloadComplete,Action<Exception> onError, Action<float> onProgress);

		string[] GetAllDownloadedBundles();

		string[] GetBundlesReqiringDownload();

		bool IsBundleDownloaded(string bundleName);

		bool IsBundleLoaded(string bundleName);

		string[] GetAllAssetNames(string bundleName,Action<Exception> onError);

		bool HasAsset(string assetName);

		/// <summary>
		/// Limits the lookup to one named bundle; the one-argument overload takes no bundle name.
		/// </summary>
		bool HasAsset(string bundleName, string assetName);

		T GetAsset<T>(string assetName,Action<Exception> onError) where T : UnityEngine.Object;

		Coroutine GetAssetAsync<T>(string assetName, Action<T> onComplete, Action<Exception> onError) where T : UnityEngine.Object;

		T GetAssetFromBundle<T>(string bundleName,string assetName,Action<Exception> onError) where T : UnityEngine.Object;

		Coroutine GetAssetFromBundleAsync<T>(string bundleName, string assetName, Action<T> onComplete, Action<Exception> onError) where T : UnityEngine.Object;

		/// <summary>
		/// Returns the named asset together with its sub-assets as an array of T.
		/// </summary>
		T[] GetAssetWithSubAssetsFromBundle<T>(string bundleName, string assetName, Action<Exception> onError) where T : UnityEngine.Object;

		Coroutine DownloadBundleFromURL(string url,Action<AssetBundle> onDownloadFinished,Action<Exception> onError,Action<float> onProgress);

		Coroutine GetBundleDownloadSize(string bundleName, Action<long> onComplete, Action<Exception> onError);

		/// <summary>
		/// Returns an AssetManagerDownloads object for the given bundle names rather than a
		/// Coroutine.
		/// </summary>
		AssetManagerDownloads CreateDownloadHandler(string[] bundleNames);

		Coroutine DownloadBundle(string bundleName, Action onDownloadFinished, Action<Exception> onError, Action<float> onProgressUpdate);

		Coroutine LoadAllDownloadedBundles(Action onComplete, Action<Exception> onError, Action<float> onProgress);

		Coroutine LoadBundle(string bundleName,Action onLoadFinished,Action<Exception> onError,Action<float> onProgress);

		/// <summary>
		/// When omitted, removeReferences is true.
		/// </summary>
		void UnloadBundleAssets(string bundleName, bool removeReferences = true);

		void UnloadAllBundles();

		string GetOnlineAssetVersion(string sourceName);
	}
}
