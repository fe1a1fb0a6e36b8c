/*
 * Unity field attribute carrying an allowed type list and an exclusion list, both fixed at
 * construction.
 */
using UnityEngine;
using System;

namespace SoltaVex.Core {

	public class GuidReferenceAttribute : PropertyAttribute {

		public GuidReferenceAttribute() {
			// Lists not supplied to a constructor default to empty arrays rather than null.
			types = new Type[0];
			excludes = new Type[0];
		}

		public GuidReferenceAttribute(params Type[] types) {
			this.types = types;
			excludes = new Type[0];
		}

		public GuidReferenceAttribute(Type[] types, Type[] excludes) {
			this.types = types;
			this.excludes = excludes;
		}

		public Type[] types { get; private set; }
		public Type[] excludes { get; private set; }

	}

}
