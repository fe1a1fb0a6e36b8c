// Stand-in for Unity's Component, Behaviour and MonoBehaviour: components live on a GameObject, Behaviours can be
// enabled/disabled (OnEnable/OnDisable), MonoBehaviours run coroutines and Invoke on the stand-in's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;
		internal bool _awoken;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?.transform;

		public override string name
		{
			get => _gameObject != null ? _gameObject.name : base.name;
			set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
		}

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public Component GetComponent(string type) => _gameObject.GetComponent(type);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type) => _gameObject.GetComponentInChildren(type);
		public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _gameObject.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
		public Component GetComponentInParent(Type type) => _gameObject.GetComponentInParent(type);

		internal override void DestroyNow() => Lifecycle.DestroyComponent(this);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_gameObject == null || !_gameObject.activeInHierarchy || !_awoken || _destroyed) return;
				if (value) Lifecycle.Enable(this);
				else Lifecycle.Disable(this);
			}
		}

		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy && !_destroyed;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

		public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

		public void StopAllCoroutines() => Coroutines.StopAll(this);
	}
}
