// Stand-in for the ClassTypeReference library the game carries as SoltaVex.ThirdParty.TypeReferences: a serialized
// reference to a class, stored as its assembly-qualified name, and the base attribute that limits which classes
// may be picked.
using System;
using UnityEngine;

namespace SoltaVex.ThirdParty.TypeReferences
{
	[Serializable]
	public sealed class ClassTypeReference
	{
		[SerializeField]
		private string _classRef;

		Type _type;

		// The referenced class, or null when none is set or the name no longer resolves.
		public Type Type
		{
			get
			{
				if (_type == null && !string.IsNullOrEmpty(_classRef))
				{
					_type = Type.GetType(_classRef);
				}
				return _type;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public abstract class ClassTypeConstraintAttribute : PropertyAttribute
	{
		public virtual bool IsConstraintSatisfied(Type type)
		{
			return type != null && type.IsClass;
		}
	}
}
