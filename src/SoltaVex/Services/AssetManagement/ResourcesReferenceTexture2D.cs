/*
 * Non-generic Texture2D reference so Unity can serialize the field.
 */
using UnityEngine;
using System;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class ResourcesReferenceTexture2D : ResourcesReference<Texture2D> 
	{

	}
}
