// Part of the Unity stand-in: the player loop that the host and the tests tick. One Tick is one frame:
// time advances, Start runs for new components, then FixedUpdate, Update, coroutines, LateUpdate, the end of the
// frame (WaitForEndOfFrame) and the deferred Destroy calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.StandIn
{
	public static class PlayerLoop
	{
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Stopwatch _clock = Stopwatch.StartNew();
		static bool _quitRequested;

		// the length of a frame when Tick is called without one
		public static float frameTime { get; set; } = 1f / 30f;

		// set once Application.Quit has run its course (OnApplicationQuit sent, every object destroyed)
		public static bool hasQuit { get; private set; }

		// set when the game opens an address, as it leaves for the browser on a device; the host clears it
		public static bool urlOpened { get; set; }

		internal static void Register(MonoBehaviour mb) => _behaviours.Add(mb);

		static List<Component> _toFill, _toWake;

		// builds a scene the way Unity loads one: every object the builder makes exists (and is found by
		// FindObjectOfType when the serialized fields are filled) before any Awake/OnEnable runs
		public static void BuildScene(Action build)
		{
			if (_toFill != null)
			{
				build();
				return;
			}
			_toFill = new List<Component>();
			_toWake = new List<Component>();
			List<Component> fill, wake;
			try
			{
				build();
			}
			finally
			{
				fill = _toFill;
				wake = _toWake;
				_toFill = _toWake = null;
			}
			foreach (Component c in fill)
				if (!Object.IsNull(c)) SerializedFields.Fill(c);
			foreach (Component c in wake)
				if (!Object.IsNull(c) && c.gameObject.activeInHierarchy) Lifecycle.Wake(c);
		}

		// while a scene is built, a new component waits for the end of the build to be filled and woken
		internal static bool DeferNew(Component c)
		{
			if (_toFill == null) return false;
			_toFill.Add(c);
			_toWake.Add(c);
			return true;
		}

		internal static bool DeferWake(Component c)
		{
			if (_toWake == null) return false;
			if (!_toWake.Contains(c)) _toWake.Add(c);
			return true;
		}

		internal static void QueueDestroy(Object obj, float at) => _destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));

		public static void Tick() => Tick(frameTime);

		public static void Tick(float deltaTime)
		{
			Time.Advance(deltaTime);
			MonoBehaviour[] all = Snapshot();

			foreach (MonoBehaviour mb in all)
				if (!mb._started && mb._awoken && mb.isActiveAndEnabled)
				{
					mb._started = true;
					if (Messages.Send(mb, "Start") is System.Collections.IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
				}

			all = Snapshot();
			Call(all, "FixedUpdate");
			Call(all, "Update");
			Networking.Pump.Tick();
			Animator.TickAll(deltaTime);
			Coroutines.ResumeAfterUpdate();
			Call(Snapshot(), "LateUpdate");
			Coroutines.ResumeAtEndOfFrame();
			RunDestroyQueue();
			if (_quitRequested && !hasQuit) ApplicationQuit();
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !hasQuit; i++) Tick();
		}

		// ticks until the condition holds; false when maxFrames passed first
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !hasQuit; i++)
			{
				if (condition()) return true;
				Tick();
			}
			return condition();
		}

		static MonoBehaviour[] Snapshot()
		{
			_behaviours.RemoveAll(mb => mb._destroyed);
			return _behaviours.ToArray();
		}

		static void Call(MonoBehaviour[] all, string message)
		{
			foreach (MonoBehaviour mb in all)
				if (mb._started && mb.isActiveAndEnabled) Messages.Send(mb, message);
		}

		static void RunDestroyQueue()
		{
			var due = new List<Object>();
			for (int i = 0; i < _destroyQueue.Count; i++)
				if (_destroyQueue[i].Value <= Time.time)
				{
					due.Add(_destroyQueue[i].Key);
					_destroyQueue.RemoveAt(i--);
				}
			foreach (Object o in due)
				if (!Object.IsNull(o)) o.DestroyNow();
		}

		// what the host calls when the app goes to the background and back (OnApplicationPause(bool))
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Snapshot())
				if (mb.isActiveAndEnabled) Messages.Send(mb, "OnApplicationPause", paused);
		}

		internal static void RequestQuit() => _quitRequested = true;

		// OnApplicationQuit to every behaviour, then every object is destroyed
		public static void ApplicationQuit()
		{
			if (hasQuit) return;
			hasQuit = true;
			foreach (MonoBehaviour mb in Snapshot())
				if (mb.gameObject != null && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationQuit");
			// the loaded scene's objects go first, then those kept across loads (DontDestroyOnLoad), as Unity unloads them
			foreach (bool kept in new[] { false, true })
				foreach (Object o in Object.LiveSnapshot())
					if (o is GameObject go && go.transform._parent == null && go._dontDestroyOnLoad == kept) Object.DestroyImmediate(go);
		}

		// single-mode scene load: every root GameObject that is not DontDestroyOnLoad goes
		public static void DestroySceneObjects()
		{
			foreach (Object o in Object.LiveSnapshot())
				if (o is GameObject go && !go._destroyed && !go._asset && go.transform._parent == null && !go._dontDestroyOnLoad) go.DestroyNow();
		}
	}
}
