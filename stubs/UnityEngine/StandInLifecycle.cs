// Part of the Unity stand-in: the component lifecycle (create, Awake, OnEnable, OnDisable, OnDestroy) as
// GameObjects are made, activated, deactivated and destroyed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
	public static class Lifecycle
	{
		// makes the component object and puts it on the GameObject, without any message
		internal static Component Create(Type type, GameObject go)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			go.AttachComponent(c);
			if (c is MonoBehaviour mb) PlayerLoop.Register(mb);
			return c;
		}

		// Awake once (the GameObject is active), then OnEnable when the Behaviour is enabled
		internal static void Wake(Component c)
		{
			if (c._awoken || Object.IsNull(c)) return;
			c._awoken = true;
			if (!(c is MonoBehaviour)) return;
			Messages.Send(c, "Awake");
			if (c is Behaviour b && b._enabled && !Object.IsNull(b) && b.gameObject.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b) => Messages.Send(b, "OnEnable");

		internal static void Disable(Behaviour b) => Messages.Send(b, "OnDisable");

		// the objects under root that are active in the hierarchy, root first; rootJustHidden takes in a root that
		// SetActive(false) has just hidden, with its active children
		static List<GameObject> ActiveTree(GameObject root, bool rootJustHidden = false)
		{
			var list = new List<GameObject>();
			void Walk(GameObject g)
			{
				if ((!g._activeSelf && !(rootJustHidden && g == root)) || Object.IsNull(g)) return;
				list.Add(g);
				foreach (Transform child in g.transform._children.ToArray()) Walk(child.gameObject);
			}
			Walk(root);
			return list;
		}

		// root just became active in the hierarchy
		internal static void Activate(GameObject root)
		{
			foreach (GameObject g in ActiveTree(root))
				foreach (Component c in g._components.ToArray())
				{
					if (!g.activeInHierarchy) continue; // an Awake before it hid it
					if (!c._awoken)
					{
						if (!PlayerLoop.DeferWake(c)) Wake(c);
					}
					else if (c is Behaviour b && b._enabled && !Object.IsNull(b)) Enable(b);
				}
		}

		// root just became inactive in the hierarchy: OnDisable, and its coroutines stop
		internal static void Deactivate(GameObject root)
		{
			foreach (GameObject g in ActiveTree(root, !root._activeSelf))
				foreach (Component c in g._components.ToArray())
				{
					if (c is Behaviour b && b._enabled && b._awoken && !Object.IsNull(b)) Disable(b);
					if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
				}
		}

		internal static void DestroyComponent(Component c)
		{
			if (c._destroyed || c is Transform) return;
			if (c is Behaviour b && b._awoken && b.isActiveAndEnabled) Disable(b);
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				if (mb._awoken) Messages.Send(mb, "OnDestroy");
			}
			c.gameObject?._components.Remove(c);
			c.MarkDestroyed();
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed) return;
			var all = GameObject.Hierarchy(go, true).ToList();
			foreach (GameObject g in all)
				if (g.activeInHierarchy)
					foreach (Component c in g._components.ToArray())
						if (c is Behaviour b && b._awoken && b._enabled && !b._destroyed) Disable(b);
			foreach (GameObject g in all)
				foreach (Component c in g._components.ToArray())
					if (c is MonoBehaviour mb)
					{
						Coroutines.StopAll(mb);
						if (mb._awoken && !mb._destroyed) Messages.Send(mb, "OnDestroy");
					}
			Transform parent = go.transform._parent;
			if (parent != null)
			{
				parent._children.Remove(go.transform);
				go.transform._parent = null;
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g._components) c.MarkDestroyed();
				g.MarkDestroyed();
			}
			if (parent != null && !parent._destroyed) parent.ChildrenChanged();
		}
	}
}
