using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// One entry of a UnitySerializableDictionary as Unity stores it.
	/// </summary>
	[Serializable]
	public class UnitySerializableKeyValuePair<TKey, TValue>
	{
		public TKey key;
		public TValue value;

		public UnitySerializableKeyValuePair()
		{
		}

		public UnitySerializableKeyValuePair(TKey key, TValue value)
		{
			this.key = key;
			this.value = value;
		}
	}
}
