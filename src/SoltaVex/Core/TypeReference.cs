using System;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// A serialized reference to a class, kept as its assembly-qualified name.
	/// </summary>
	[Serializable]
	public class TypeReference
	{
		[SerializeField]
		private string _typeName;

		private Type _type;

		// The referenced class, or null when none is set or the name no longer resolves.
		public Type type
		{
			get
			{
				if(_type == null && !string.IsNullOrEmpty(_typeName))
				{
					_type = Type.GetType(_typeName);
				}
				return _type;
			}
		}
	}
}
