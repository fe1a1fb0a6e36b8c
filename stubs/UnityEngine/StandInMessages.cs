// Part of the Unity stand-in: finds and calls Unity's message methods (Awake, Start, Update, ...) by reflection,
// at any visibility and anywhere in the class hierarchy, like the engine does.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly ConcurrentDictionary<(Type, string, string), MethodInfo> _cache = new ConcurrentDictionary<(Type, string, string), MethodInfo>();

		// the most derived method of that name and exact parameter list, or null
		public static MethodInfo Find(Type type, string name, Type[] parameters)
		{
			var key = (type, name, parameters.Length == 0 ? "" : string.Join(",", parameters.Select(p => p.FullName)));
			return _cache.GetOrAdd(key, _ =>
			{
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					MethodInfo m = t.GetMethod(name, Flags, null, parameters, null);
					if (m != null) return m;
				}
				return null;
			});
		}

		public static bool Has(Object target, string name) => Find(target.GetType(), name, Type.EmptyTypes) != null;

		// calls the parameterless message; an exception is logged like Unity does and the caller goes on
		public static object Send(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, Type.EmptyTypes);
			return m == null ? null : Call(target, m, null);
		}

		public static void Send(Object target, string name, bool arg)
		{
			MethodInfo m = Find(target.GetType(), name, new[] { typeof(bool) });
			if (m != null) Call(target, m, new object[] { arg });
		}

		internal static object Call(Object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
				return null;
			}
		}

		// to every MonoBehaviour on the object (SendMessage and the transform callbacks)
		public static void SendToAll(GameObject go, string name)
		{
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour mb && !Object.IsNull(mb)) Send(mb, name);
		}
	}
}
