// Stand-in for Unity's GameObject: holds its components (a RectTransform first), its active flag, tag and layer,
// and runs the component lifecycle (Awake/OnEnable/OnDisable) as it is activated and deactivated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		// part of an asset (a prefab loaded or made blank): never woken, never found, not in the scene
		internal bool _asset;
		Transform _transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		// the stand-in builds clones and blank children without waking them
		internal GameObject(string name, bool active)
		{
			this.name = name;
			_activeSelf = active;
			// Every object here gets a RectTransform as its transform, unlike Unity, where a new
			// GameObject gets a plain Transform.
			_transform = new RectTransform();
			_transform._gameObject = this;
			_components.Add(_transform);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any integer is stored here, unlike Unity, which accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => !_destroyed && !_asset && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (!was && now) Lifecycle.Activate(this);
			else if (was && !now) Lifecycle.Deactivate(this);
		}

		// --- components ---

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
			if (typeof(Transform).IsAssignableFrom(componentType))
				return GetComponent(componentType);
			Component c = Lifecycle.Create(componentType, this);
			if (PlayerLoop.DeferNew(c)) return c;
			SerializedFields.Fill(c);
			if (activeInHierarchy) Lifecycle.Wake(c);
			return c;
		}

		internal void AttachComponent(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (type.IsInstanceOfType(c) && !IsNull(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
				if (!IsNull(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

		public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !IsNull(c)).ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

		public Component GetComponentInChildren(Type type, bool includeInactive) =>
			Hierarchy(this, includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
			Hierarchy(this, includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();

		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// this object and its descendants, depth first (inactive ones only when asked; Unity skips them); in a
		// prefab asset, which is never in the hierarchy, an object counts as active by its own active flag
		internal static IEnumerable<GameObject> Hierarchy(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !(root._asset ? root._activeSelf && !root._destroyed : root.activeInHierarchy)) yield break;
			yield return root;
			foreach (Transform child in root._transform._children.ToArray())
				foreach (GameObject g in Hierarchy(child.gameObject, includeInactive))
					yield return g;
		}

		/// <summary>
		/// A tag that is not defined just finds nothing and gives null here, unlike Unity, which
		/// throws for such a tag.
		/// </summary>
		public static GameObject FindWithTag(string tag) =>
			LiveSnapshot().OfType<GameObject>().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

		internal override void DestroyNow() => Lifecycle.DestroyGameObject(this);
	}
}
