/*
 * Serializable visuals for one item rarity: a panel backing plus full and mini card backings, all
 * weakly referenced sprites. `Preload` starts one load per sprite in field order and waits for
 * each before starting the next. After the last load it waits an extra frame and then hands this
 * instance to the callback. The getters read each sprite through `.asset`, and references that are
 * null or have no path are skipped.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RaritySettings
{
    //Item rarity
    [SerializeField] private ItemRarity _rarity = ItemRarity.None;

    [WeakReference]
    [SerializeField] private AssetReferenceSprite _panelBackingSprite;

    [WeakReference]
    [SerializeField] private AssetReferenceSprite _cardBackingSprite;

    [WeakReference]
    [SerializeField] private AssetReferenceSprite _cardBackingSpriteMini;

    public ItemRarity rarity { get { return _rarity; } }
    public Sprite panelBackingSprite { get { return _panelBackingSprite.asset; } }
    public Sprite cardBackingSprite { get { return _cardBackingSprite.asset; } }
    public Sprite cardBackingSpriteMini { get { return _cardBackingSpriteMini.asset; } }

    /// <summary>
    /// A null callback is allowed; the three loads still run in order.
    /// </summary>
    public IEnumerator Preload(Action<RaritySettings> onPreloadDone)
    {
        yield return TaskManager.CreateTask(LoadSpriteAsset(_panelBackingSprite)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_cardBackingSprite)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_cardBackingSpriteMini)).Start();

        // One more frame is yielded after the loads, so the callback is never invoked in the same
        // frame `Preload` starts.
        yield return null;
        if (onPreloadDone != null)
        {
            onPreloadDone(this);
        }
    }

    /// <summary>
    /// Skips a null reference or empty path but still waits one frame, so each sprite step costs at
    /// least a frame.
    /// </summary>
    private IEnumerator LoadSpriteAsset(AssetReferenceSprite assetReference)
    {
        if (assetReference != null && !string.IsNullOrEmpty(assetReference.path))
        {
            yield return TaskManager.CreateTask(assetReference.LoadAsyncCoroutine()).Start();
        }

        yield return null;
    }
}
