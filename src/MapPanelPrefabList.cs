/*
 * Holds a serialized list of prefab asset references and, once Preload's coroutine runs, loads
 * them one at a time in list order into a runtime list exposed by assetPrefabsList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Core;

[CreateAssetMenu()]
public class MapPanelPrefabList : ScriptableObject
{
    [System.NonSerialized]
    private List<GameObject> _cachedPrefabs;

    [SerializeField]
    [WeakReference]
    [DuplicatesAllowedInArray]
    private List<AssetReferencePrefab> _assetPrefabsList = new List<AssetReferencePrefab>();

    /// <summary>
    /// Null until the preload coroutine starts, then fills one entry per finished load, duplicates
    /// included.
    /// </summary>
    public List<GameObject> assetPrefabsList
    {
        get { return _cachedPrefabs; }
    }

    public Coroutine Preload()
    {
        return TaskManager.CreateTask(PreloadCoroutine()).Start();
    }

    private IEnumerator PreloadCoroutine()
    {
        _cachedPrefabs = new List<GameObject>(_assetPrefabsList.Count);

        foreach (var assetPrefab in _assetPrefabsList)
        {
            // Each load completes before the next begins, so cached order matches the serialized
            // order.
            yield return assetPrefab.LoadAsyncCoroutine();
            _cachedPrefabs.Add(assetPrefab.asset);
        }
    }
}
