/*
 * Declares an asset that exposes a string id and a data Type, and can reset its id.
 */
using System;

namespace SoltaVex.Core
{
	public interface ICoreGuidReferenceableAsset
	{
		string id { get; }

		Type dataType { get; }

		void ResetId();
	}
}
