// Stand-in for Unity's UnityEngine.SceneManagement: no scene files exist, so the host registers, for each scene
// name, a builder that creates that scene's root objects (SceneManager.RegisterScene). Loading a scene in
// Single mode first destroys every root object not marked DontDestroyOnLoad, then runs the builder. LoadScene
// loads at the start of the next frame, as Unity does; LoadSceneAsync returns an AsyncOperation done then.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string _name;

		public string name => _name;
		public bool isLoaded => _name != null && SceneManager._loaded.Contains(_name);
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
		internal static readonly List<string> _loaded = new List<string>();
		static string _active;

		// the host: what creates the root objects of the named scene
		public static void RegisterScene(string sceneName, Action builder) => _builders[sceneName] = builder;


		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!_builders.TryGetValue(sceneName, out Action builder))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (no builder is registered for it)");
				return null;
			}
			var op = new AsyncOperation();
			Pump.Add(() =>
			{
				if (!op.allowSceneActivation) return false;
				Load(sceneName, mode, builder);
				op.SetDone();
				return true;
			});
			return op;
		}

		// loads at once (the host's first scene)
		public static void LoadSceneNow(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!_builders.TryGetValue(sceneName, out Action builder)) throw new ArgumentException("no builder is registered for scene " + sceneName);
			Load(sceneName, mode, builder);
		}

		static void Load(string sceneName, LoadSceneMode mode, Action builder)
		{
			if (mode == LoadSceneMode.Single)
			{
				PlayerLoop.DestroySceneObjects();
				_loaded.Clear();
			}
			_loaded.Add(sceneName);
			if (mode == LoadSceneMode.Single || _active == null) _active = sceneName;
			PlayerLoop.BuildScene(builder);
		}
	}
}
