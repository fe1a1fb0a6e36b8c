// Part of the Unity stand-in: Unity's serialized-field rules. Which fields Unity serializes, how a component or
// asset that the stand-in creates gets its serialized fields filled in place of the missing scene (Fill), and how
// Instantiate copies them (Cloner).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine.StandIn
{
	public static class SerializedFields
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly ConcurrentDictionary<Type, FieldInfo[]> _fields = new ConcurrentDictionary<Type, FieldInfo[]>();

		internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

		// the engine's own bookkeeping classes, whose fields are never serialized state
		static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
			|| t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object) || t == typeof(ValueType);

		// the serialized fields of a type, base classes first: not static, readonly, const or [NonSerialized], of a
		// type Unity serializes; in project code public or [SerializeField], in the stand-in's own classes all their
		// state (auto-property backing fields too, named after the property)
		public static FieldInfo[] Of(Type type) => _fields.GetOrAdd(type, t =>
		{
			var chain = new List<Type>();
			for (Type x = t; x != null && !IsCore(x); x = x.BaseType) chain.Insert(0, x);
			return chain.SelectMany(x => x.GetFields(Flags)).Where(f =>
				!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && IsSerializable(f.FieldType) &&
				(IsStandIn(f.DeclaringType) || !f.Name.Contains("<") && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))).ToArray();
		});

		// the name a field is written under
		public static string NameOf(FieldInfo f) => f.Name[0] == '<' ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;

		public static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
			return IsElement(t);
		}

		static bool IsElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// --- filling what the scene would have filled ---

		const int MaxBlankDepth = 2;
		[ThreadStatic] static int _depth;
		[ThreadStatic] static List<Type> _chain;

		// fills the null serialized fields of a component or asset the stand-in has just created; a field
		// that its data file sets (given, by serialized name), even to null, is left as the file set it
		public static void Fill(object target, ICollection<string> given = null)
		{
			Object self = target as Object;
			if (_self == null) _self = new List<Object>();
			_self.Add(self);
			try
			{
				Fill(target, (target as Component)?.gameObject, 0, given);
			}
			finally
			{
				_self.RemoveAt(_self.Count - 1);
			}
		}

		// the objects being filled: never the answer to their own fields
		[ThreadStatic] static List<Object> _self;

		static void Fill(object target, GameObject owner, int nesting, ICollection<string> given = null)
		{
			if (nesting > 7) return;
			foreach (FieldInfo f in Of(target.GetType()))
			{
				if (IsStandIn(f.DeclaringType)) continue; // engine objects keep their own state
				object v = f.GetValue(target);
				if (v == null && given != null && given.Contains(NameOf(f))) continue;
				Type ft = f.FieldType;
				if (v == null)
				{
					v = Make(ft, f.Name, owner, nesting);
					if (v != null) f.SetValue(target, v);
				}
				else if (!(v is Object) && !IsStandIn(ft) && (ft.IsClass && ft != typeof(string) && !ft.IsArray && !(v is IList) || ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum))
				{
					Fill(v, owner, nesting + 1);
					if (ft.IsValueType) f.SetValue(target, v);
				}
				else if (v is IList list && !IsStandIn(ft))
				{
					// the elements of a list of [Serializable] classes are filled as a single one is
					foreach (object e in list)
						if (e != null && !(e is Object) && e.GetType().IsClass && e.GetType() != typeof(string)) Fill(e, owner, nesting + 1);
				}
			}
		}

		static object Make(Type ft, string name, GameObject owner, int nesting)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			if (typeof(Object).IsAssignableFrom(ft)) return Reference(ft, name, owner);
			if (!ft.IsClass || ft.IsAbstract) return null;
			object o = New(ft);
			Fill(o, owner, nesting + 1);
			(o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return o;
		}

		internal static object New(Type t) =>
			t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: FormatterServices.GetUninitializedObject(t);

		// the scene's object of that type, else a blank one
		static Object Reference(Type ft, string name, GameObject owner)
		{
			if (_chain == null) _chain = new List<Type>();
			if (_chain.Contains(ft)) return null;
			bool component = typeof(Component).IsAssignableFrom(ft);
			if (component && !IsStandIn(ft) || typeof(ScriptableObject).IsAssignableFrom(ft))
			{
				Object found = Object.FindObjectsOfType(ft).FirstOrDefault(o => !_self.Contains(o));
				if (found != null) return found;
			}
			if (ft.IsAbstract || ft == typeof(Component) || (component || ft == typeof(GameObject) || typeof(ScriptableObject).IsAssignableFrom(ft)) && _depth >= MaxBlankDepth)
				return null;
			_depth++;
			_chain.Add(ft);
			try
			{
				if (component || ft == typeof(GameObject))
				{
					// an inactive child of the owner; under an asset, a blank asset object
					var go = new GameObject(name, owner == null);
					if (owner == null) go._asset = true;
					else
					{
						go._asset = owner._asset;
						go.transform._parent = owner.transform;
						owner.transform._children.Add(go.transform);
					}
					if (ft == typeof(GameObject)) return go;
					if (typeof(Transform).IsAssignableFrom(ft)) return go.transform;
					return go.AddComponent(ft);
				}
				if (typeof(ScriptableObject).IsAssignableFrom(ft))
				{
					ScriptableObject so = ScriptableObject.Create(ft);
					so.name = name;
					ScriptableObject.Wake(so);
					return so;
				}
				return (Object)New(ft);
			}
			finally
			{
				_depth--;
				_chain.RemoveAt(_chain.Count - 1);
			}
		}

		// --- copying (Instantiate) ---

		internal static void Copy(object src, object dst, Dictionary<Object, Object> map)
		{
			(src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			foreach (FieldInfo f in Of(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
			(dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map != null && map.TryGetValue(o, out Object m) ? m : o;
				case string _: return v;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object x in l) nl.Add(CopyValue(x, map, depth + 1));
					return nl;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 10 || !IsElement(t)) return v;
			object copy = t.IsValueType ? v : New(t);
			Copy(v, copy, map);
			return copy;
		}
	}

	// Instantiate: a copy of a GameObject's whole hierarchy (its serialized fields, references inside it pointing at
	// the copies), of a ScriptableObject's serialized fields, or of a plain engine object
	public static class Cloner
	{
		public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position = null, Quaternion? rotation = null)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src != null)
			{
				var map = new Dictionary<Object, Object>();
				GameObject root = CopyTree(src, map);
				root.name = src.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component && !(pair.Key is Transform)) SerializedFields.Copy(pair.Key, pair.Value, map);
				root._activeSelf = false;
				if (parent != null) root.transform.SetParent(parent, worldPositionStays);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
				root._activeSelf = src._activeSelf;
				if (root.activeInHierarchy) Lifecycle.Activate(root);
				return map[original];
			}
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)SerializedFields.New(so.GetType());
				SerializedFields.Copy(so, copy, null);
				copy.name = so.name + "(Clone)";
				ScriptableObject.Wake(copy);
				return copy;
			}
			Object plain = original.ShallowCopy();
			plain.name = original.name + "(Clone)";
			return plain;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
			go._activeSelf = src._activeSelf;
			go.transform.CopyLocalFrom(src.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src._components)
			{
				if (c is Transform || Object.IsNull(c)) continue;
				Component copy = Lifecycle.Create(c.GetType(), go);
				if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
				map[c] = copy;
			}
			foreach (Transform child in src.transform._children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform._parent = go.transform;
				go.transform._children.Add(cc.transform);
			}
			return go;
		}
	}
}
