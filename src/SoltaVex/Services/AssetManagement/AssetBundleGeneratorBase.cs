/*
 * Empty abstract ScriptableObject base for bundle generators. AssetManagerData lists its
 * instances, and AssetSourceChecklist uses them as keys that map to asset sources.
 */
using System;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public abstract class AssetBundleGeneratorBase : ScriptableObject
	{
		// //////////////////////////////////////////////////////////////// //
		// Protected constructors                                           //
		// //////////////////////////////////////////////////////////////// //
		protected AssetBundleGeneratorBase() { }
	}
}
