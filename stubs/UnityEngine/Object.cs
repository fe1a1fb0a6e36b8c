// Stand-in for Unity's UnityEngine.Object: the base of every engine object, with Unity's null rules
// (a destroyed object compares equal to null and converts to false), Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int _nextId;
		// every live object, for FindObjectOfType and the scene's wiring
		internal static readonly List<Object> _live = new List<Object>();

		int _id;
		internal bool _destroyed;
		internal bool _dontDestroyOnLoad;
		string _name = "";

		public Object()
		{
			lock (_live) { _id = ++_nextId; _live.Add(this); }
		}

		// a field-for-field copy with its own identity (Instantiate of plain engine objects)
		internal Object ShallowCopy()
		{
			var copy = (Object)MemberwiseClone();
			lock (_live) { copy._id = ++_nextId; _live.Add(copy); }
			return copy;
		}

		public virtual string name
		{
			get => _name;
			set => _name = value;
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() => _id;

		public override int GetHashCode() => _id;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		// --- destroy ---

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			PlayerLoop.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

		/// <summary>
		/// allowDestroyingAssets is ignored here, so any object is destroyed at once; Unity refuses
		/// to destroy an asset unless this is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		// really destroys: GameObjects and Components run OnDisable/OnDestroy first
		internal virtual void DestroyNow()
		{
			if (_destroyed) return;
			if (this is ScriptableObject)
			{
				Messages.Send(this, "OnDisable");
				Messages.Send(this, "OnDestroy");
			}
			MarkDestroyed();
		}

		internal void MarkDestroyed()
		{
			lock (_live) _live.Remove(this);
			_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
			else target._dontDestroyOnLoad = true;
		}

		// --- find ---

		internal static List<Object> LiveSnapshot()
		{
			lock (_live) return new List<Object>(_live);
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in LiveSnapshot())
				if (type.IsInstanceOfType(o) && Findable(o)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

		public static Object[] FindObjectsOfType(Type type) =>
			LiveSnapshot().Where(o => type.IsInstanceOfType(o) && Findable(o)).ToArray();

		// Unity finds active scene objects and loaded assets, not inactive GameObjects or their components
		static bool Findable(Object o)
		{
			if (o._destroyed) return false;
			if (o is GameObject go) return go.activeInHierarchy;
			if (o is Component c) return c.gameObject != null && c.gameObject.activeInHierarchy;
			return true;
		}

		// --- instantiate ---

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);
	}
}
