using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// A dictionary Unity can store in an asset as a list of key/value pairs. The dictionary is
	/// built from the pairs after loading and turned back into pairs before saving; a subclass can
	/// adjust that list (RevertConversionToPairList). Pairs with a missing key are left out of the
	/// dictionary.
	/// </summary>
	[Serializable]
	public class UnitySerializableDictionary<TKey, TValue> : ISerializationCallbackReceiver
	{
		[SerializeField]
		private List<UnitySerializableKeyValuePair<TKey, TValue>> _pairs = new List<UnitySerializableKeyValuePair<TKey, TValue>>();

		[NonSerialized]
		private Dictionary<TKey, TValue> _dictionary;

		public Dictionary<TKey, TValue> dictionary
		{
			get
			{
				if (_dictionary == null)
				{
					_dictionary = ConvertPairListToDictionary(_pairs);
				}
				return _dictionary;
			}
			set
			{
				_dictionary = value;
			}
		}

		protected virtual Dictionary<TKey, TValue> ConvertPairListToDictionary(List<UnitySerializableKeyValuePair<TKey, TValue>> pairs)
		{
			Dictionary<TKey, TValue> result = new Dictionary<TKey, TValue>();
			if (pairs == null)
			{
				return result;
			}
			foreach (UnitySerializableKeyValuePair<TKey, TValue> pair in pairs)
			{
				if (pair == null || pair.key == null || (pair.key is UnityEngine.Object && (pair.key as UnityEngine.Object) == null))
				{
					continue;
				}
				result[pair.key] = pair.value;
			}
			return result;
		}

		/// <summary>
		/// Turns the dictionary into the pair list Unity stores; original is the dictionary the
		/// pairs came from.
		/// </summary>
		protected virtual void RevertConversionToPairList(List<UnitySerializableKeyValuePair<TKey, TValue>> rHandPairs, Dictionary<TKey, TValue> original)
		{
			rHandPairs.Clear();
			foreach (KeyValuePair<TKey, TValue> entry in original)
			{
				rHandPairs.Add(new UnitySerializableKeyValuePair<TKey, TValue>(entry.Key, entry.Value));
			}
		}

		public void OnBeforeSerialize()
		{
			if (_dictionary == null)
			{
				return;
			}
			List<UnitySerializableKeyValuePair<TKey, TValue>> pairs = new List<UnitySerializableKeyValuePair<TKey, TValue>>();
			RevertConversionToPairList(pairs, _dictionary);
			_pairs = pairs;
		}

		public void OnAfterDeserialize()
		{
			_dictionary = ConvertPairListToDictionary(_pairs);
		}
	}
}
