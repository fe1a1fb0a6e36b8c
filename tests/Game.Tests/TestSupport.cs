using System;
using System.Reflection;

/// <summary>
/// What a scene or a data file would set: serialized fields and private state, set by name.
/// </summary>
static class TestSupport
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Sets a field or property (any visibility, declared anywhere in the hierarchy); target may be a Type for statics.
	public static T Set<T>(this T target, string name, object value)
	{
		Type type = target as Type ?? target.GetType();
		object instance = target is Type ? null : (object)target;
		for (; type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, ALL);
			if (field != null) { field.SetValue(instance, value); return target; }
			PropertyInfo property = type.GetProperty(name, ALL);
			if (property != null && property.GetSetMethod(true) != null) { property.SetValue(instance, value); return target; }
		}
		throw new MissingMemberException(name);
	}

	public static object Get(this object target, string name)
	{
		Type type = target as Type ?? target.GetType();
		object instance = target is Type ? null : target;
		for (; type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, ALL);
			if (field != null) return field.GetValue(instance);
			PropertyInfo property = type.GetProperty(name, ALL);
			if (property != null) return property.GetValue(instance);
		}
		throw new MissingMemberException(name);
	}
}
