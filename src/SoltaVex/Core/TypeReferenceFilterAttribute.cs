using System;
using UnityEngine;

namespace SoltaVex.Core
{
	/// <summary>
	/// Limits a TypeReference field to classes derived from baseType (abstract ones only when allowed).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class TypeReferenceFilterAttribute : PropertyAttribute
	{
		public Type baseType { get; private set; }
		public bool allowAbstract { get; private set; }

		public TypeReferenceFilterAttribute(Type baseType, bool allowAbstract = true)
		{
			this.baseType = baseType;
			this.allowAbstract = allowAbstract;
		}
	}
}
