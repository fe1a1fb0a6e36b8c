// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent. Invoke calls the persistent calls
// that a prefab's data sets (a target object, a public method's name, and the argument when the method takes one,
// as Unity stores them), then each listener added, in order, on a copy of the list so listeners may add or remove
// others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

	[Serializable]
	public class ArgumentCache
	{
		public Object m_ObjectArgument;
		public int m_IntArgument;
		public float m_FloatArgument;
		public string m_StringArgument = "";
		public bool m_BoolArgument;
	}

	// a call set in the prefab: the target (a component, or a GameObject whose components are searched), the method
	// and, for a method with one parameter, the event's argument (EventDefined) or the stored one
	[Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName = "";
		public PersistentListenerMode m_Mode;
		public ArgumentCache m_Arguments = new ArgumentCache();

		internal void Invoke(object[] eventArgs)
		{
			if (Object.IsNull(m_Target)) return;
			IEnumerable<Object> targets = new[] { m_Target };
			if (m_Target is GameObject go) targets = targets.Concat(go._components);
			foreach (Object target in targets)
				foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					if (m.Name != m_MethodName || m.GetParameters().Length > 1) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] args = ps.Length == 0 ? null
						: m_Mode == PersistentListenerMode.EventDefined && eventArgs.Length == 1 ? eventArgs
						: new[] { Argument(ps[0].ParameterType) };
					Messages.Call(target, m, args);
					return;
				}
			Debug.LogError("UnityEvent: no public method " + m_MethodName + " on " + m_Target.name);
		}

		object Argument(Type type) =>
			type == typeof(int) ? m_Arguments.m_IntArgument : type == typeof(float) ? m_Arguments.m_FloatArgument
			: type == typeof(string) ? m_Arguments.m_StringArgument : type == typeof(bool) ? (object)m_Arguments.m_BoolArgument
			// a prefab names an object by its GameObject; a component parameter gets that object's component
			: m_Arguments.m_ObjectArgument is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type)
			: m_Arguments.m_ObjectArgument;
	}

	[Serializable]
	public class PersistentCallGroup
	{
		public List<PersistentCall> m_Calls = new List<PersistentCall>();
	}

	public abstract class UnityEventBase
	{
		readonly List<Delegate> _listeners = new List<Delegate>();
		[SerializeField] PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();

		protected void InvokePersistent(params object[] args)
		{
			if (m_PersistentCalls != null)
				foreach (PersistentCall call in m_PersistentCalls.m_Calls.ToArray()) call.Invoke(args);
		}

		protected void Add(Delegate d) { if (d != null) _listeners.Add(d); }

		protected void Remove(Delegate d)
		{
			int i = _listeners.LastIndexOf(d);
			if (i >= 0) _listeners.RemoveAt(i);
		}

		protected List<Delegate> Snapshot() => new List<Delegate>(_listeners);

		public void RemoveAllListeners() => _listeners.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { InvokePersistent(); foreach (UnityAction a in Snapshot()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1); }
	}
}
