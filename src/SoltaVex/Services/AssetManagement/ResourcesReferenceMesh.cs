/*
 * Non-generic Mesh reference so Unity can serialize the field.
 */
using UnityEngine;
using System;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class ResourcesReferenceMesh : ResourcesReference<Mesh> 
	{
		
	}
}
