/*
 * Non-generic animator controller reference so Unity can serialize the field.
 */
using UnityEngine;
using System;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class ResourcesReferenceAnimatorController : ResourcesReference<RuntimeAnimatorController> 
	{
		
	}
}
