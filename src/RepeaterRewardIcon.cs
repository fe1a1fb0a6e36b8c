/*
 * Pairs a CrateItemDataBase-derived type, picked in the inspector, with a sprite that the repeater
 * icon lookups return for that exact type.
 */
using System;
using UnityEngine;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;

[Serializable]
public class RepeaterRewardIcon
{
	[TypeReferenceFilter(typeof(CrateItemDataBase), false)]
	[SerializeField]
	private TypeReference _type;

	[SerializeField]
	[WeakReference]
	private AssetReferenceSprite _icon;

	public TypeReference typeReference => _type;

	public Sprite icon => _icon.asset;
}
