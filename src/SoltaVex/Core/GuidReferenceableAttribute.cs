/*
 * Plain attribute, not a Unity property attribute, that records one reference type given at
 * construction.
 */
using System;

namespace SoltaVex.Core {

	public class GuidReferenceableAttribute : Attribute {

		public GuidReferenceableAttribute(Type referenceType) {
			this.referenceType = referenceType;
		}

		public Type referenceType { get; private set; }

	}

}
