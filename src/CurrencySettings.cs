/*
 * Serializable set of five weakly referenced sprites for a currency: icon, alt icon, credit icon,
 * and full and mini card backings. `Preload` runs one `TaskManager` task per reference, in field
 * order, and waits for each before starting the next. Each task starts the async load of a sprite
 * that the getters later read through `.asset`. After the last load it waits one more frame and
 * then passes this instance to the callback. A reference that is null or has an empty path is
 * skipped rather than loaded.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class CurrencySettings
{
    [WeakReference]
    [SerializeField] private AssetReferenceSprite _icon;

    [WeakReference]
    [SerializeField] private AssetReferenceSprite _altIcon;

    [WeakReference]
    [SerializeField] private AssetReferenceSprite _creditIcon;

    [WeakReference]
    [SerializeField] private AssetReferenceSprite _cardBackingSprite;

    [WeakReference]
    [SerializeField] private AssetReferenceSprite _cardBackingSpriteMini;

    public Sprite icon { get { return _icon.asset; } }
    public Sprite altIcon { get { return _altIcon.asset; } }
    public Sprite creditIcon { get { return _creditIcon.asset; } }
    public Sprite cardBackingSprite { get { return _cardBackingSprite.asset; } }
    public Sprite cardBackingSpriteMini { get { return _cardBackingSpriteMini.asset; } }

    /// <summary>
    /// A null callback is allowed; the loads still run and only the notification is skipped.
    /// </summary>
    public IEnumerator Preload(Action<CurrencySettings> onPreloadDone)
    {
        yield return TaskManager.CreateTask(LoadSpriteAsset(_icon)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_altIcon)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_creditIcon)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_cardBackingSprite)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_cardBackingSpriteMini)).Start();

        // Waits one extra frame after the final load, so the callback always runs at least a frame
        // after `Preload` starts, even when all five references are skipped.
        yield return null;
        if (onPreloadDone != null)
        {
            onPreloadDone(this);
        }
    }

    /// <summary>
    /// Null references and empty paths are skipped, but one frame is still yielded, so every call
    /// takes at least a frame.
    /// </summary>
    private IEnumerator LoadSpriteAsset(AssetReferenceSprite assetReference)
    {
        if(assetReference != null && !string.IsNullOrEmpty(assetReference.path))
        {
            yield return TaskManager.CreateTask(assetReference.LoadAsyncCoroutine()).Start();
        }

        yield return null;
    }
}
