/*
 * Unity field attribute that carries a list of component types, fixed at construction and read
 * through componentTypes.
 */
using UnityEngine;
using System;

namespace SoltaVex.Core {

	public class EnforceComponent : PropertyAttribute {

		Type[] _componentTypes;

		EnforceComponent() {}

		public EnforceComponent(params Type[] requiredTypes) {
			_componentTypes = requiredTypes;
		}

		public Type[] componentTypes {
			get { return _componentTypes; }
		}

	}

}
