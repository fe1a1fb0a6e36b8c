/*
 * Immutable pair of an error category and a message, set only through the constructor.
 */
using UnityEngine;

namespace SoltaVex.GenericStore
{
	public class GSError
	{
		public GSError(GSErrorType type, string message) {
			this.type = type;
			this.message = message;
		}

		public GSErrorType type {
			get;
			private set;
		}

		public string message {
			get;
			private set;
		}
	}
}
