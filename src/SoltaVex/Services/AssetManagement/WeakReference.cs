/*
 * Serializable base for a lazily loaded asset handle. The GUID and path persist, while the loaded
 * object and the loading flag exist only for the session. Subclasses supply Load and
 * LoadAsyncCoroutine; reading asset runs Load, and LoadAsync starts the coroutine through
 * TaskManager.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public abstract class WeakReference<T> where T : UnityEngine.Object
	{
		[NonSerialized]
		protected bool _isLoading = false;

		[SerializeField]
		protected string _guid;
		[SerializeField]
		protected string _path;

		[NonSerialized]
		protected T _cachedAsset;

		public Type assetType { get { return typeof(T); } }

		public bool isLoading { get { return _isLoading; } } // read only

		/// <summary>
		/// Uses Unity's null check, so a destroyed asset also counts as not loaded.
		/// </summary>
		public bool IsAssetLoaded { get { return _cachedAsset != null; } }

		public bool IsAssetPathAssigned { get { return !string.IsNullOrEmpty(_path); } } // read only
		public string path { get { return _path; } }

		// runtime loading of asset
		public T asset
		{
			get 
			{ 
				// Runs Load on every read. It does nothing once the asset is cached, but a bundle
				// reference can throw here if its bundle is not downloaded.
				this.Load();
				return _cachedAsset; 
			} 
		}

		public abstract void Load();

		public void LoadAsync(Action<WeakReference<T>> onAssetLoaded)
		{
			SoltaVex.Core.TaskManager.CreateTask(LoadAsyncCoroutine(onAssetLoaded)).Start(); 
		}

		public abstract IEnumerator LoadAsyncCoroutine(Action<WeakReference<T>> onAssetLoaded);

		public virtual void Unload()
		{
			if(!IsAssetLoaded)
			{
				return;
			}
			_cachedAsset = null;
		}
	}
}
