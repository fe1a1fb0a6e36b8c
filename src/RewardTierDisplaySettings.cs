/*
 * Serializable mapping from a reward placement to a background sprite, with one list entry per
 * place and a default sprite for places beyond the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using UnityEngine.UI;

[Serializable]
public struct RewardTierDisplaySettings
{
    [WeakReference]
    public AssetReferenceSprite defaultPlaceBackground;

    [WeakReference]
    public List<AssetReferenceSprite> placementImageBackgrounds;

    /// <summary>
    /// Placements are 1-based: with three backgrounds, placement 2 reads index 1, and placement 4
    /// is past the end, so the default background is used.
    /// </summary>
    public Sprite GetAssetBasedOnTier(int tierPlacement)
    {
        Sprite tierSprite = (placementImageBackgrounds.Count >= tierPlacement) ? placementImageBackgrounds[tierPlacement - 1].asset : defaultPlaceBackground.asset;
        return tierSprite;
    }
}
