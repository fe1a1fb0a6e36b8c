using System;
using System.Reflection;
using UnityEngine;

namespace SoltaVex.Core
{
	public static class ComponentExtensions
	{
		/// <summary>
		/// Copies the component's public settings (writable properties and fields of its own
		/// classes, and enabled) onto the destination's component of the same type. With
		/// addIfMissing, a destination without one gets one added; otherwise nothing is copied and
		/// null is returned.
		/// </summary>
		public static T CopyTo<T>(T original, GameObject destination, bool addIfMissing) where T : Component
		{
			Type type = original.GetType();
			Component copy = destination.GetComponent(type);
			if (copy == null)
			{
				if (!addIfMissing)
				{
					return null;
				}
				copy = destination.AddComponent(type);
			}

			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(UnityEngine.Object); t = t.BaseType)
			{
				foreach (PropertyInfo property in t.GetProperties(flags | BindingFlags.DeclaredOnly))
				{
					if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
					{
						continue;
					}
					property.SetValue(copy, property.GetValue(original, null), null);
				}
				foreach (FieldInfo field in t.GetFields(flags | BindingFlags.DeclaredOnly))
				{
					field.SetValue(copy, field.GetValue(original));
				}
			}
			return copy as T;
		}
	}
}
