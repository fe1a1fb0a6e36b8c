using System;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// Lets Unity store a reference to an interface: the object is kept as a UnityEngine.Object
	/// and handed back as the interface.
	/// </summary>
	[Serializable]
	public class SerializedInterface<T> where T : class
	{
		[SerializeField]
		private UnityEngine.Object _target;

		public SerializedInterface(T target)
		{
			_target = target as UnityEngine.Object;
		}

		/// <summary>
		/// Null when nothing is stored or the stored object does not implement T.
		/// </summary>
		public T AsInteface()
		{
			if (_target == null)
			{
				return null;
			}
			return _target as T;
		}
	}
}
