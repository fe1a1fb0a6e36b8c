// Part of the Unity stand-in: finds a type by its name across the loaded assemblies (asset files name the
// class of a ScriptableObject or component; ScriptableObject.CreateInstance(string)).
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace UnityEngine.StandIn
{
	public static class Types
	{
		static readonly ConcurrentDictionary<string, Type> _cache = new ConcurrentDictionary<string, Type>();

		// full name (Namespace.Class) or the bare class name
		public static Type Find(string name) => _cache.GetOrAdd(name, n =>
			Type.GetType(n) ?? AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.Where(t => t.FullName == n || t.Name == n).OrderBy(t => t.FullName == n ? 0 : 1).FirstOrDefault());
	}
}
