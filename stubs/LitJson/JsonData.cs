// Stand-in for the LitJson fork the game carries as SoltaVex.ThirdParty.LitJson: a JSON value whose numbers are
// either Natural (whole, long) or Real (double). Text is read and written by the served LitJson package
// (namespace LitJson); this class holds the fork's surface that the game's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SoltaVex.ThirdParty.LitJson
{
	/// <summary>
	/// JsonData holds one value tagged by JsonType, set by a constructor or, for a value with no
	/// kind, fixed as object or array by its first use as one; after that, using it as another kind
	/// throws. The typed getters and casts throw unless the kind matches, except the double cast,
	/// which also takes a Natural. ToJson walks the tree recursively through the served package's
	/// JsonWriter, and FromPackage copies a parsed package value recursively, widening Int to long.
	/// The IDictionary and IEnumerable members reach the same storage through EnsureObject and
	/// EnsureCollection.
	/// </summary>
	public enum JsonType
	{
		None,
		Object,
		Array,
		String,
		Natural,
		Real,
		Boolean
	}

	public class JsonData : IDictionary
	{
		JsonType _type;
		string _string;
		long _natural;
		double _real;
		bool _boolean;
		List<JsonData> _array;
		OrderedDictionary _object;

		public JsonData()
		{
		}

		public JsonData(string value)
		{
			_type = JsonType.String;
			_string = value;
		}

		public JsonData(long value)
		{
			_type = JsonType.Natural;
			_natural = value;
		}

		public JsonData(double value)
		{
			_type = JsonType.Real;
			_real = value;
		}

		public JsonData(bool value)
		{
			_type = JsonType.Boolean;
			_boolean = value;
		}

		public bool IsObject => _type == JsonType.Object;
		public bool IsArray => _type == JsonType.Array;
		public bool IsString => _type == JsonType.String;
		public bool IsNatural => _type == JsonType.Natural;
		public bool IsReal => _type == JsonType.Real;
		public bool IsBoolean => _type == JsonType.Boolean;

		public JsonType GetJsonType()
		{
			return _type;
		}

		// A value with no kind yet becomes an object when used as one, as `new JsonData()` followed by
		// `data["key"] = value` does.
		OrderedDictionary EnsureObject()
		{
			if (_type == JsonType.None)
			{
				_type = JsonType.Object;
				_object = new OrderedDictionary(StringComparer.Ordinal);
			}
			if (_type != JsonType.Object)
			{
				throw new InvalidOperationException("JsonData instance is not an object but " + _type);
			}
			return _object;
		}

		List<JsonData> EnsureArray()
		{
			if (_type == JsonType.None)
			{
				_type = JsonType.Array;
				_array = new List<JsonData>();
			}
			if (_type != JsonType.Array)
			{
				throw new InvalidOperationException("JsonData instance is not an array but " + _type);
			}
			return _array;
		}

		ICollection EnsureCollection()
		{
			if (_type == JsonType.Array)
			{
				return _array;
			}
			if (_type == JsonType.Object)
			{
				return _object;
			}
			throw new InvalidOperationException("JsonData instance is not a collection but " + _type);
		}

		public JsonData this[string key]
		{
			get
			{
				OrderedDictionary map = EnsureObject();
				if (!map.Contains(key))
				{
					throw new KeyNotFoundException("The given key '" + key + "' was not present in the JsonData object.");
				}
				return (JsonData)map[key];
			}
			set
			{
				EnsureObject()[key] = value;
			}
		}

		public JsonData this[int index]
		{
			get { return EnsureArray()[index]; }
		}

		public int Count => EnsureCollection().Count;

		// The object's keys in the order they were read or set.
		public ICollection<string> Keys => EnsureObject().Keys.Cast<string>().ToList();

		public JsonData[] ToArray()
		{
			return EnsureArray().ToArray();
		}

		public string GetString()
		{
			if (_type != JsonType.String)
			{
				throw new InvalidOperationException("JsonData instance doesn't hold a string but " + _type);
			}
			return _string;
		}

		public long GetNatural()
		{
			if (_type != JsonType.Natural)
			{
				throw new InvalidOperationException("JsonData instance doesn't hold a natural number but " + _type);
			}
			return _natural;
		}

		public double GetReal()
		{
			if (_type != JsonType.Real)
			{
				throw new InvalidOperationException("JsonData instance doesn't hold a real number but " + _type);
			}
			return _real;
		}

		public bool GetBoolean()
		{
			if (_type != JsonType.Boolean)
			{
				throw new InvalidOperationException("JsonData instance doesn't hold a boolean but " + _type);
			}
			return _boolean;
		}

		public static implicit operator JsonData(string value)
		{
			return new JsonData(value);
		}

		public static explicit operator string(JsonData data)
		{
			if (data._type != JsonType.String)
			{
				throw new InvalidCastException("JsonData instance doesn't hold a string but " + data._type);
			}
			return data._string;
		}

		public static explicit operator long(JsonData data)
		{
			if (data._type != JsonType.Natural)
			{
				throw new InvalidCastException("JsonData instance doesn't hold a natural number but " + data._type);
			}
			return data._natural;
		}

		public static explicit operator int(JsonData data)
		{
			return (int)(long)data;
		}

		// A whole number read where a real one is wanted widens to double.
		public static explicit operator double(JsonData data)
		{
			if (data._type == JsonType.Real)
			{
				return data._real;
			}
			if (data._type == JsonType.Natural)
			{
				return data._natural;
			}
			throw new InvalidCastException("JsonData instance doesn't hold a number but " + data._type);
		}

		public static explicit operator float(JsonData data)
		{
			return (float)(double)data;
		}

		public static explicit operator bool(JsonData data)
		{
			if (data._type != JsonType.Boolean)
			{
				throw new InvalidCastException("JsonData instance doesn't hold a boolean but " + data._type);
			}
			return data._boolean;
		}

		// Scalars give their value as text (a string as itself, unquoted); objects and arrays give their JSON.
		public override string ToString()
		{
			switch (_type)
			{
				case JsonType.String:
					return _string;
				case JsonType.Natural:
					return _natural.ToString();
				case JsonType.Real:
					return _real.ToString();
				case JsonType.Boolean:
					return _boolean.ToString();
				case JsonType.Object:
				case JsonType.Array:
					return ToJson();
				default:
					return string.Empty;
			}
		}

		public string ToJson()
		{
			var writer = new global::LitJson.JsonWriter();
			Write(this, writer);
			return writer.ToString();
		}

		static void Write(JsonData data, global::LitJson.JsonWriter writer)
		{
			if (data == null)
			{
				writer.Write(null);
				return;
			}
			switch (data._type)
			{
				case JsonType.Object:
					writer.WriteObjectStart();
					foreach (DictionaryEntry entry in data._object)
					{
						writer.WritePropertyName((string)entry.Key);
						Write((JsonData)entry.Value, writer);
					}
					writer.WriteObjectEnd();
					break;
				case JsonType.Array:
					writer.WriteArrayStart();
					foreach (JsonData element in data._array)
					{
						Write(element, writer);
					}
					writer.WriteArrayEnd();
					break;
				case JsonType.String:
					writer.Write(data._string);
					break;
				case JsonType.Natural:
					writer.Write(data._natural);
					break;
				case JsonType.Real:
					writer.Write(data._real);
					break;
				case JsonType.Boolean:
					writer.Write(data._boolean);
					break;
				default:
					writer.Write(null);
					break;
			}
		}

		// Builds the fork's value from the one the served package parsed.
		internal static JsonData FromPackage(global::LitJson.JsonData source)
		{
			if (source == null)
			{
				return null;
			}
			switch (source.GetJsonType())
			{
				case global::LitJson.JsonType.Object:
					var obj = new JsonData();
					OrderedDictionary map = obj.EnsureObject();
					foreach (string key in source.Keys)
					{
						map[key] = FromPackage(source[key]);
					}
					return obj;
				case global::LitJson.JsonType.Array:
					var array = new JsonData();
					List<JsonData> list = array.EnsureArray();
					for (int i = 0; i < source.Count; i++)
					{
						list.Add(FromPackage(source[i]));
					}
					return array;
				case global::LitJson.JsonType.String:
					return new JsonData((string)source);
				case global::LitJson.JsonType.Int:
					return new JsonData((long)(int)source);
				case global::LitJson.JsonType.Long:
					return new JsonData((long)source);
				case global::LitJson.JsonType.Double:
					return new JsonData((double)source);
				case global::LitJson.JsonType.Boolean:
					return new JsonData((bool)source);
				default:
					return new JsonData();
			}
		}

		// IDictionary: the game reads an object through `data as IDictionary` (Contains, the indexer, Keys),
		// and walks an array through `data as IEnumerable`.
		object IDictionary.this[object key]
		{
			get { return EnsureObject()[key]; }
			set { this[(string)key] = (JsonData)value; }
		}

		ICollection IDictionary.Keys => EnsureObject().Keys;
		ICollection IDictionary.Values => EnsureObject().Values;
		bool IDictionary.IsFixedSize => false;
		bool IDictionary.IsReadOnly => false;

		bool IDictionary.Contains(object key)
		{
			return EnsureObject().Contains(key);
		}

		void IDictionary.Add(object key, object value)
		{
			EnsureObject().Add((string)key, (JsonData)value);
		}

		void IDictionary.Clear()
		{
			EnsureObject().Clear();
		}

		void IDictionary.Remove(object key)
		{
			EnsureObject().Remove(key);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return EnsureObject().GetEnumerator();
		}

		int ICollection.Count => Count;
		bool ICollection.IsSynchronized => false;
		object ICollection.SyncRoot => this;

		void ICollection.CopyTo(Array array, int index)
		{
			EnsureCollection().CopyTo(array, index);
		}

		// An array yields its elements; an object yields its entries (DictionaryEntry).
		IEnumerator IEnumerable.GetEnumerator()
		{
			return EnsureCollection().GetEnumerator();
		}
	}
}
