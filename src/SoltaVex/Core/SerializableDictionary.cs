using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// A dictionary Unity can store in an asset: its entries are kept as two parallel lists, keys
	/// and values, and looked up through a dictionary built from them.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : ISerializationCallbackReceiver
	{
		[SerializeField]
		private List<TKey> _keys = new List<TKey>();

		[SerializeField]
		private List<TValue> _values = new List<TValue>();

		[NonSerialized]
		private Dictionary<TKey, TValue> _dictionary;

		private Dictionary<TKey, TValue> dictionary
		{
			get
			{
				if (_dictionary == null)
				{
					Build();
				}
				return _dictionary;
			}
		}

		public int Count
		{
			get { return dictionary.Count; }
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return dictionary.TryGetValue(key, out value);
		}

		public TValue this[TKey key]
		{
			get { return dictionary[key]; }
			set
			{
				dictionary[key] = value;
				OnBeforeSerialize();
			}
		}

		private void Build()
		{
			_dictionary = new Dictionary<TKey, TValue>();
			if (_keys == null || _values == null)
			{
				return;
			}
			int count = Math.Min(_keys.Count, _values.Count);
			for (int i = 0; i < count; i++)
			{
				if (_keys[i] != null)
				{
					_dictionary[_keys[i]] = _values[i];
				}
			}
		}

		public void OnBeforeSerialize()
		{
			if (_dictionary == null)
			{
				return;
			}
			_keys = new List<TKey>(_dictionary.Keys);
			_values = new List<TValue>(_dictionary.Values);
		}

		public void OnAfterDeserialize()
		{
			Build();
		}
	}
}
