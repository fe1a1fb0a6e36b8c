// Stand-in for Unity's JsonUtility: writes and reads the serialized fields of a plain [Serializable] object
// (public or [SerializeField] fields, Unity's rules; see StandIn/SerializedFields).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj, prettyPrint, 0);
			return sb.ToString();
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			object target = SerializedFields.New(type);
			AssetJson.Populate(target, AssetJson.Parse(json), null, null);
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			AssetJson.Populate(objectToOverwrite, AssetJson.Parse(json), null, null);
			(objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
		{
			(obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in SerializedFields.Of(obj.GetType()))
			{
				if (!first) sb.Append(',');
				first = false;
				NewLine(sb, pretty, depth + 1);
				sb.Append('"').Append(SerializedFields.NameOf(f)).Append("\":");
				if (pretty) sb.Append(' ');
				WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
			}
			if (!first) NewLine(sb, pretty, depth);
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object v, Type type, bool pretty, int depth)
		{
			switch (v)
			{
				case null when typeof(Object).IsAssignableFrom(type):
					sb.Append("{\"instanceID\":0}");
					return;
				case null when type == typeof(string):
					sb.Append("\"\"");
					return;
				case null when type.IsArray || typeof(IList).IsAssignableFrom(type):
					sb.Append("[]");
					return;
				case null:
					if (depth > 10) { sb.Append("{}"); return; }
					WriteObject(sb, SerializedFields.New(type), pretty, depth);
					return;
				case string s:
					WriteString(sb, s);
					return;
				case bool b:
					sb.Append(b ? "true" : "false");
					return;
				case float f:
					sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
					return;
				case double d:
					sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
					return;
				case Enum e:
					sb.Append(Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture));
					return;
				case Object o:
					sb.Append("{\"instanceID\":").Append(o.GetInstanceID()).Append('}');
					return;
				// Any list or array is written element by element, including lists of lists and
				// jagged arrays, which Unity's serializer leaves out.
				case IList list:
					Type elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					sb.Append('[');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0) sb.Append(',');
						NewLine(sb, pretty, depth + 1);
						WriteValue(sb, list[i], elem, pretty, depth + 1);
					}
					if (list.Count > 0) NewLine(sb, pretty, depth);
					sb.Append(']');
					return;
			}
			if (v.GetType().IsPrimitive || v is decimal)
			{
				sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
				return;
			}
			WriteObject(sb, v, pretty, depth);
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		static void NewLine(StringBuilder sb, bool pretty, int depth)
		{
			if (!pretty) return;
			sb.Append('\n').Append(' ', depth * 4);
		}
	}
}
