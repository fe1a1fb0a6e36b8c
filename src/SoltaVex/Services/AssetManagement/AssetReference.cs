/*
 * Loads an asset out of an AssetBundle through the AssetManager singleton, or by path alone when
 * bundleToCheck is empty, and caches it in the inherited _cachedAsset. Load and LoadAsyncCoroutine
 * make the same three-way choice: no bundle name, a downloaded bundle that is already loaded, or a
 * downloaded bundle that must be loaded first. A bundle missing from the downloaded list raises
 * FileNotFoundException in both.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class AssetReference<T> : WeakReference<T> where T : UnityEngine.Object
	{
		/// <summary>
		/// Bundle the asset lives in; empty means AssetManager.GetAsset resolves the path without a
		/// bundle name.
		/// </summary>
		public string bundleToCheck = string.Empty;

		public override void Load()
		{
			if(!IsAssetLoaded)
			{
				if(string.IsNullOrEmpty(bundleToCheck))
				{
					_cachedAsset = AssetManager.Instance.GetAsset<T>(_path, null);
				}
				else
				{
					if(!AssetManager.Instance.IsBundleDownloaded(bundleToCheck))
					{
						throw new System.IO.FileNotFoundException(bundleToCheck + " could not be found in the downloaded bundles list during AssetReference<T>.Load");
					}
					if(!AssetManager.Instance.IsBundleLoaded(bundleToCheck))
					{
						// _cachedAsset is filled only inside this callback, so asset can still be
						// null when Load returns; load failures go to Debug.LogError.
						AssetManager.Instance.LoadBundle(bundleToCheck, 
							delegate()
							{
								if(!IsAssetLoaded)
								{
									_cachedAsset = AssetManager.Instance.GetAssetFromBundle<T>(bundleToCheck, _path, SoltaVex.Core.Debug.LogException);
								}
							},
							SoltaVex.Core.Debug.LogError
						);
					}
					else
					{
						_cachedAsset = AssetManager.Instance.GetAssetFromBundle<T>(bundleToCheck, _path, SoltaVex.Core.Debug.LogException);
					}
				}
			}
		}

		public override IEnumerator LoadAsyncCoroutine(Action<WeakReference<T>> onAssetLoaded = null)
		{
			// Waits out a load already running on this reference, so one reference never fetches
			// twice; a caller that waited usually finds the asset cached and takes the else
			// branch.
			while(isLoading)
			{
				yield return null;
			}
			if(!IsAssetLoaded)
			{
				_isLoading = true;
				if(string.IsNullOrEmpty(bundleToCheck))
				{
					yield return AssetManager.Instance.GetAssetAsync<T>(_path, 
						delegate(T results)
						{
							// Keeps a result a synchronous Load may have set while this coroutine
							// was yielding.
							if(!IsAssetLoaded)
							{
								_cachedAsset = results;
							}
						},
						SoltaVex.Core.Debug.LogException
					);
				}
				else
				{
					if(!AssetManager.Instance.IsBundleDownloaded(bundleToCheck))
					{
						// Cleared before throwing, otherwise coroutines parked in the wait loop
						// above would spin forever.
						_isLoading = false;
						throw new System.IO.FileNotFoundException(bundleToCheck + " could not be found in the downloaded bundles list during AssetReference<T>.Load");
					}

					if(!AssetManager.Instance.IsBundleLoaded(bundleToCheck))
					{
						// no need to use a progress, since this is used by the Utility classes
						bool loadedBundle = false;
						yield return AssetManager.Instance.LoadBundle(bundleToCheck, 
							delegate()
							{
								loadedBundle = true;
							},
							SoltaVex.Core.Debug.LogException
						);

						// Stays false when LoadBundle reported an error; the asset is then not
						// fetched, but onAssetLoaded below still fires with IsAssetLoaded false.
						if(loadedBundle)
						{
							yield return AssetManager.Instance.GetAssetFromBundleAsync<T>(bundleToCheck, _path, 
								delegate(T results)
								{
									if(!IsAssetLoaded)
									{
										_cachedAsset = results;
									}
								},
								SoltaVex.Core.Debug.LogException
							);
						}
					}
					else
					{
						yield return AssetManager.Instance.GetAssetFromBundleAsync<T>(bundleToCheck, _path, 
							delegate(T results)
							{
								if(!IsAssetLoaded)
								{
									_cachedAsset = results;
								}
							},
							SoltaVex.Core.Debug.LogException
						);
					}
				}
				_isLoading = false;
				
				if(onAssetLoaded != null)
				{
					onAssetLoaded(this);
				}
			}
			else if(onAssetLoaded != null)
			{
				onAssetLoaded(this);
			}
		}
	}
}
