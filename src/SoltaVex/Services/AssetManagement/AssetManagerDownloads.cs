using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	/// <summary>
	/// Downloads a set of bundles through the AssetManager: first measures how many bytes they
	/// need (bundles from local sources need none), then fetches them one after another, reporting
	/// the bytes done so far. Each finished bundle is passed to onBundleDownloaded.
	/// </summary>
	public class AssetManagerDownloads
	{
		private String[] _bundleNames;
		private Action<String> _onBundleDownloaded;
		private Dictionary<String, Int64> _bundleSizes = new Dictionary<String, Int64>();
		private Int64 _totalBytes;
		private Int64 _downloadedBytes;

		public AssetManagerDownloads(String[] bundleNames, Action<String> onBundleDownloaded)
		{
			_bundleNames = bundleNames ?? new String[0];
			_onBundleDownloaded = onBundleDownloaded;
		}

		public String[] bundleNames
		{
			get { return _bundleNames; }
		}

		/// <summary>
		/// The sum GetBytesToDownload found.
		/// </summary>
		public Int64 totalBytes
		{
			get { return _totalBytes; }
		}

		public Int64 downloadedBytes
		{
			get { return _downloadedBytes; }
		}

		/// <summary>
		/// Asks each bundle's size; onComplete gets the sum, or onError the first failure.
		/// </summary>
		public Coroutine GetBytesToDownload(Action<Int64> onComplete, Action<Exception> onError)
		{
			return TaskManager.CreateTask(GetBytesToDownloadCoroutine(onComplete, onError)).Start();
		}

		private IEnumerator GetBytesToDownloadCoroutine(Action<Int64> onComplete, Action<Exception> onError)
		{
			_bundleSizes.Clear();
			_totalBytes = 0;

			foreach (String bundleName in _bundleNames)
			{
				Exception error = null;
				Int64 size = 0;
				yield return AssetManager.Instance.GetBundleDownloadSize(bundleName, delegate (Int64 bytes) { size = bytes; }, delegate (Exception e) { error = e; });

				if (error != null)
				{
					if (onError != null)
					{
						onError(error);
					}
					yield break;
				}

				_bundleSizes[bundleName] = size;
				_totalBytes += size;
			}

			if (onComplete != null)
			{
				onComplete(_totalBytes);
			}
		}

		/// <summary>
		/// Waits for waitBeforeStart, then downloads the bundles in order. onProgress gets the bytes
		/// done so far; onComplete runs after the last bundle, onError on the first failure, which
		/// ends the downloads.
		/// </summary>
		public Coroutine DoDownloads(Action onComplete, Action<Exception> onError, Action<Int64> onProgress, IEnumerator waitBeforeStart)
		{
			return TaskManager.CreateTask(DoDownloadsCoroutine(onComplete, onError, onProgress, waitBeforeStart)).Start();
		}

		private IEnumerator DoDownloadsCoroutine(Action onComplete, Action<Exception> onError, Action<Int64> onProgress, IEnumerator waitBeforeStart)
		{
			if (waitBeforeStart != null)
			{
				yield return waitBeforeStart;
			}

			_downloadedBytes = 0;
			foreach (String bundleName in _bundleNames)
			{
				Exception error = null;
				Int64 size;
				_bundleSizes.TryGetValue(bundleName, out size);
				Int64 before = _downloadedBytes;

				yield return AssetManager.Instance.DownloadBundle(bundleName,
					delegate ()
					{
						_downloadedBytes = before + size;
						if (_onBundleDownloaded != null)
						{
							_onBundleDownloaded(bundleName);
						}
						if (onProgress != null)
						{
							onProgress(_downloadedBytes);
						}
					},
					delegate (Exception e) { error = e; },
					delegate (Single progress)
					{
						if (onProgress != null)
						{
							onProgress(before + (Int64)(size * progress));
						}
					});

				if (error != null)
				{
					if (onError != null)
					{
						onError(error);
					}
					yield break;
				}
			}

			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
