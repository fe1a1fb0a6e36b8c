// Part of the Unity stand-in: assets as JSON files (Resources and asset bundles read them through this class).
//
// A ScriptableObject asset:  { "$type": "Namespace.Class", "<serialized field>": <value>, ... }
//   ("$type" may be left out when the loader asks for the concrete class.)
// A prefab (GameObject asset): { "$type": "UnityEngine.GameObject", "name": "...", "active": true,
//   "components": [ { "$type": "Namespace.Component", "enabled": true, "<field>": <value> } ],
//   "children": [ <the same shape> ] }   ("$type" may be left out when "components" is there.)
// Field values: numbers, bools, strings; enums by name or number; structs, [Serializable] classes as objects;
// arrays and lists as arrays. A field of a UnityEngine.Object type holds a string: the path or name of another
// asset (resolved by the loader), or "@Child/Grandchild" (or "@" for the root) for an object inside the same
// prefab; an object value { "$type": ..., ... } makes a ScriptableObject in place. A referenced art asset (Sprite,
// Texture2D, AudioClip, Material, ...) that has no file is a blank object of that name.
// Fields the file does not give are filled as when the stand-in creates a component (SerializedFields.Fill); a field
// the file sets to null stays null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;

namespace UnityEngine.StandIn
{
	public static class AssetJson
	{
		// resolves a reference string (asset path or name) to an asset of the given type, or null
		public delegate Object Resolver(string reference, Type type);

		public static JsonData Parse(string json) => JsonMapper.ToObject(json);

		// the class the file holds, or the requested one when the file does not say
		public static Type TypeOf(JsonData data, Type requested)
		{
			if (data.IsObject && data.Keys.Contains("$type") && data["$type"] != null)
			{
				Type t = Types.Find((string)data["$type"]);
				if (t == null) Debug.LogWarning("Asset class not found: " + (string)data["$type"]);
				return t;
			}
			if (data.IsObject && data.Keys.Contains("components")) return typeof(GameObject);
			return requested != null && !requested.IsAbstract && requested != typeof(Object) ? requested : null;
		}

		// reads an asset file; register is called with the new object before its fields are read, so assets that
		// refer to each other in a circle find it
		public static Object LoadFile(string file, Type requested, Resolver resolve, Action<Object> register = null)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (requested == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
			return Load(Parse(File.ReadAllText(file)), name, requested, resolve, register);
		}

		// the extensions a text asset's file may have (the path names the file without one)
		public static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", "" };

		public static Object Load(JsonData data, string name, Type requested, Resolver resolve, Action<Object> register = null)
		{
			Type type = TypeOf(data, requested);
			if (type == null || requested != null && !requested.IsAssignableFrom(type)) return null;
			if (type == typeof(GameObject))
			{
				GameObject prefab = LoadPrefab(data, name, resolve, register);
				return prefab;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = (ScriptableObject)SerializedFields.New(type);
				so.name = name;
				register?.Invoke(so);
				Populate(so, data, resolve, null);
				SerializedFields.Fill(so, data.IsObject ? data.Keys : null);
				(so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				ScriptableObject.Wake(so);
				return so;
			}
			Object blank = Blank(type, name);
			register?.Invoke(blank);
			if (blank != null) Populate(blank, data, resolve, null);
			return blank;
		}

		// an art asset nobody drew: an empty object of that class and name
		public static Object Blank(Type type, string name)
		{
			if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			var o = (Object)SerializedFields.New(type);
			o.name = name;
			return o;
		}

		static GameObject LoadPrefab(JsonData data, string name, Resolver resolve, Action<Object> register)
		{
			var built = new List<KeyValuePair<Component, JsonData>>();
			GameObject root = Build(data, name, null, built);
			register?.Invoke(root);
			foreach (KeyValuePair<Component, JsonData> pair in built)
			{
				Populate(pair.Key, pair.Value, resolve, root);
				if (pair.Key is Behaviour b && pair.Value.Keys.Contains("enabled")) b._enabled = (bool)pair.Value["enabled"];
			}
			foreach (KeyValuePair<Component, JsonData> pair in built)
			{
				SerializedFields.Fill(pair.Key, pair.Value.IsObject ? pair.Value.Keys : null);
				(pair.Key as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			}
			return root;
		}

		// the hierarchy and its components, all parts of an asset (never woken); fields are read afterwards
		static GameObject Build(JsonData data, string name, GameObject parent, List<KeyValuePair<Component, JsonData>> built)
		{
			string n = data.Keys.Contains("name") && data["name"] != null ? (string)data["name"] : name;
			var go = new GameObject(n, !data.Keys.Contains("active") || (bool)data["active"]) { _asset = true };
			if (parent != null)
			{
				go.transform._parent = parent.transform;
				parent.transform._children.Add(go.transform);
			}
			if (data.Keys.Contains("components"))
				foreach (JsonData c in (IEnumerable)data["components"])
				{
					Type t = Types.Find((string)c["$type"]);
					if (t == null)
					{
						Debug.LogWarning("Component class not found: " + (string)c["$type"]);
						continue;
					}
					Component comp = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.GetComponent(t) ?? AddRequired(go, t);
					built.Add(new KeyValuePair<Component, JsonData>(comp, c));
				}
			if (data.Keys.Contains("children"))
				foreach (JsonData child in (IEnumerable)data["children"])
					Build(child, "GameObject", go, built);
			return go;
		}

		static Component AddRequired(GameObject go, Type t)
		{
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddRequired(go, req);
			return Lifecycle.Create(t, go);
		}

		// sets the serialized fields that the JSON object names (also by a [FormerlySerializedAs] name)
		public static void Populate(object target, JsonData data, Resolver resolve, GameObject prefabRoot)
		{
			if (data == null || !data.IsObject) return;
			foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
			{
				string key = SerializedFields.NameOf(f);
				if (!data.Keys.Contains(key))
				{
					key = f.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Select(a => a.oldName).FirstOrDefault(data.Keys.Contains);
					if (key == null) continue;
				}
				f.SetValue(target, Read(data[key], f.FieldType, resolve, prefabRoot, f.GetValue(target)));
			}
			if (target is RectTransform rt)
			{
				// the transform's placement is written by property name
				if (data.Keys.Contains("anchorMin")) rt.anchorMin = (Vector2)Read(data["anchorMin"], typeof(Vector2), resolve, prefabRoot, null);
				if (data.Keys.Contains("anchorMax")) rt.anchorMax = (Vector2)Read(data["anchorMax"], typeof(Vector2), resolve, prefabRoot, null);
				if (data.Keys.Contains("pivot")) rt.pivot = (Vector2)Read(data["pivot"], typeof(Vector2), resolve, prefabRoot, null);
				if (data.Keys.Contains("sizeDelta")) rt.sizeDelta = (Vector2)Read(data["sizeDelta"], typeof(Vector2), resolve, prefabRoot, null);
				if (data.Keys.Contains("anchoredPosition")) rt.anchoredPosition = (Vector2)Read(data["anchoredPosition"], typeof(Vector2), resolve, prefabRoot, null);
			}
			if (target is Transform tr && data.Keys.Contains("localScale")) tr.localScale = (Vector3)Read(data["localScale"], typeof(Vector3), resolve, prefabRoot, null);
			if (target is Transform t && data.Keys.Contains("localEulerAngles")) t.localRotation = Quaternion.Euler((Vector3)Read(data["localEulerAngles"], typeof(Vector3), resolve, prefabRoot, null));
		}

		// one JSON value as a value of the field's type
		public static object Read(JsonData v, Type type, Resolver resolve, GameObject prefabRoot, object existing)
		{
			if (v == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return v.IsString ? (string)v : v.ToJson();
			if (type.IsEnum) return v.IsString ? Enum.Parse(type, (string)v, true) : Enum.ToObject(type, Number(v));
			if (type == typeof(bool)) return v.IsBoolean ? (bool)v : Number(v) != 0;
			if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(v.IsString ? double.Parse((string)v, CultureInfo.InvariantCulture) : Number(v), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				Array a = Array.CreateInstance(e, v.IsArray ? v.Count : 0);
				for (int i = 0; i < a.Length; i++) a.SetValue(Read(v[i], e, resolve, prefabRoot, null), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				if (v.IsArray)
					for (int i = 0; i < v.Count; i++) list.Add(Read(v[i], e, resolve, prefabRoot, null));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type)) return Reference(v, type, resolve, prefabRoot);
			if (!v.IsObject) return existing;
			object target = existing ?? SerializedFields.New(type);
			Populate(target, v, resolve, prefabRoot);
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return target;
		}

		static double Number(JsonData v) =>
			v.IsInt ? (int)v : v.IsLong ? (long)v : v.IsDouble ? (double)v : v.IsBoolean ? ((bool)v ? 1 : 0) : double.Parse(v.ToString(), CultureInfo.InvariantCulture);

		static Object Reference(JsonData v, Type type, Resolver resolve, GameObject prefabRoot)
		{
			if (v.IsObject && v.Keys.Contains("instanceID"))
			{
				// JsonUtility's form: a live object by its instance id
				int id = (int)Number(v["instanceID"]);
				return id == 0 ? null : Object.LiveSnapshot().FirstOrDefault(o => o.GetInstanceID() == id && type.IsInstanceOfType(o));
			}
			if (v.IsObject)
			{
				Type t = TypeOf(v, type);
				return t == null ? null : Load(v, t.Name, type, resolve);
			}
			if (!v.IsString) return null;
			string s = (string)v;
			if (s.Length == 0) return null;
			if (s[0] == '@' && prefabRoot != null)
			{
				Transform t = s.Length == 1 ? prefabRoot.transform : prefabRoot.transform.Find(s.Substring(1));
				if (t == null) return null;
				if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
				return t.gameObject.GetComponent(type);
			}
			Object found = resolve?.Invoke(s, type);
			if (found == null && !typeof(ScriptableObject).IsAssignableFrom(type)) found = Blank(type, Path.GetFileName(s));
			return found;
		}
	}
}
