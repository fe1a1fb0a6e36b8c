/*
 * Loads its asset from a Resources folder by the inherited path, either at once or as a coroutine,
 * and caches it. Unload also frees asset memory where Unity allows it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class ResourcesReference<T> : WeakReference<T> where T : UnityEngine.Object
	{
		public override void Load()
		{
			if(!IsAssetLoaded)
			{
				_cachedAsset = Resources.Load<T>(_path);
			}
		}

		public override IEnumerator LoadAsyncCoroutine(Action<WeakReference<T>> onAssetLoaded)
		{
			while(_isLoading)
			{
				yield return null;
			}
			if(!IsAssetLoaded)
			{
				_isLoading = true;

				ResourceRequest newRequest = Resources.LoadAsync<T>(_path);
				yield return newRequest;

				if(!IsAssetLoaded)
				{
					// 'as T' gives null when nothing at _path matches T.
					_cachedAsset = newRequest.asset as T;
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

		public override void Unload()
		{
			if(!IsAssetLoaded)
			{
				return;
			}
			// Resources.UnloadAsset rejects GameObjects and Components, so those are only
			// dereferenced.
			if(!(_cachedAsset is GameObject) && !(_cachedAsset is Component))
			{
				Resources.UnloadAsset(_cachedAsset);
			}
			base.Unload();
		}
	}
}
