using System;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	/// <summary>
	/// Adds no members of its own; a concrete, creatable generator type.
	/// </summary>
	[Serializable]
	public class FolderBundleGenerator : AssetBundleGeneratorBase
	{
	}
}
