/*
 * Holds the map screen settings: character entries, breakpoint prefabs and delay, four panel
 * prefab lists, business references, the main character panel, the bottom sprite and the dialog
 * types that count as event dialogs. Preload starts a coroutine through TaskManager. That
 * coroutine launches separate load tasks for the four panel lists and the bottom sprite, and each
 * task sets its own flag when it finishes. The coroutine then waits until all the flags are set.
 * The character lookup builds a key dictionary on first use. IsTopBusiness checks the allowed
 * business list, or falls back to the single oil refinery reference when that list is empty.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Map")]
public class MapConfigurationData : ScriptableObject
{
    [Serializable]
    public class MapScreenCharacter
    {
        public string characterKey;
        [WeakReference] public AssetReferenceCharacterData characterData;
    }

    [SerializeField] private List<MapScreenCharacter> _mapScreenCharacters;
    /// <summary>
    /// Built once, from _mapScreenCharacters, on the first call to GetMapScreenCharacterForKey.
    /// Edits to the list after that call are not reflected.
    /// </summary>
    private Dictionary<string, AssetReferenceCharacterData> _mapScreenCharactersLookupCache;

    [SerializeField]
    [Tooltip("Defines the extra space created on the map screen for the character section.")]
    private int _mapCharacterSectionExtension;

    [SerializeField] private GameObject _cashBreakpointPrefab;
    [SerializeField] private GameObject _liquorBreakpointPrefab;
    [SerializeField] private GameObject _cardBreakpointPrefab;
    [SerializeField] private GameObject _shardBreakpointPrefab;
    /// <summary>
    /// Default of 0.25 seconds. It is exposed as breakPointSequenceDelay, with a capital P.
    /// </summary>
    [SerializeField] private float _breakpointSequenceDelay = 0.25f;

    [SerializeField] [WeakReference] private AssetReferenceMapPanelPrefabList _mapPanelItemPrefabs;
    [SerializeField] [WeakReference] private AssetReferenceMapPanelPrefabList _mapPanelItemEndPrefabs;
    [SerializeField] [WeakReference] private AssetReferenceMapPanelPrefabList _mapPanelBGPrefabs;
    [SerializeField] [WeakReference] private AssetReferenceMapPanelPrefabList _mapPanelBGEndPrefabs;

    [SerializeField] [WeakReference] [Tooltip("Kept for backwards compatibility with pre 1.11.1 clients")] private AssetReferenceBusinessData _oilRefineryBusinessData;
    [SerializeField] [WeakReference] private List<AssetReferenceBusinessData> _businessesAllowedAtTopOfMap;

    [SerializeField] [WeakReference] private AssetReferencePrefab _mainCharacterPanel;
    [SerializeField] [WeakReference] private AssetReferenceSprite _bottomMapSprite;

    [TypeReferenceFilter(typeof(DialogBase))]
    [SerializeField] private TypeReference[] _eventDialogTypes;

    /// <summary>
    /// Completion flags for the load tasks started by PreloadCoroutine. NonSerialized keeps them
    /// out of the saved asset.
    /// </summary>
    [NonSerialized] private bool _mapPanelItemPreloaded;
    [NonSerialized] private bool _mapPanelItemEndPreloaded;
    [NonSerialized] private bool _mapPanelBGPreloaded;
    [NonSerialized] private bool _mapPanelBGEndPreloaded;
    [NonSerialized] private bool _bottomMapSpritePreloaded;

    public List<MapScreenCharacter> mapScreenCharacters => _mapScreenCharacters;

    /// <summary>
    /// Returns the character reference whose characterKey equals key, or null when no entry
    /// matches. ToDictionary throws if two entries share a key or if an entry's key is null.
    /// </summary>
    public AssetReferenceCharacterData GetMapScreenCharacterForKey(string key)
    {
        if (_mapScreenCharactersLookupCache == null)
        {
            _mapScreenCharactersLookupCache = _mapScreenCharacters.ToDictionary(entry => entry.characterKey, entry => entry.characterData);
        }

        // Passing a null key makes the dictionary throw an ArgumentNullException. A key that is
        // absent leaves value at its default of null.
        _mapScreenCharactersLookupCache.TryGetValue(key, out var value);
        return value;
    }

    public int mapCharacterSectionExtension => _mapCharacterSectionExtension;

    public GameObject cashBreakpointPrefab => _cashBreakpointPrefab;
    public GameObject liquorBreakpointPrefab => _liquorBreakpointPrefab;
    public GameObject cardBreakpointPrefab => _cardBreakpointPrefab;
    public GameObject shardBreakpointPrefab => _shardBreakpointPrefab;
    public float breakPointSequenceDelay => _breakpointSequenceDelay;

    public MapPanelPrefabList mapPanelItemPrefabs => _mapPanelItemPrefabs.asset;
    public MapPanelPrefabList mapPanelItemEndPrefabs => _mapPanelItemEndPrefabs.asset;
    public MapPanelPrefabList mapPanelBGPrefabs => _mapPanelBGPrefabs.asset;
    public MapPanelPrefabList mapPanelBGEndPrefabs => _mapPanelBGEndPrefabs.asset;

    /// <summary>
    /// When the reference path is empty, this returns null without reading asset.
    /// </summary>
    public BusinessData oilRefineryBusinessData => string.IsNullOrEmpty(_oilRefineryBusinessData.path) ? null : _oilRefineryBusinessData.asset;

    public GameObject mainCharacterPanel => _mainCharacterPanel.asset;
    public Sprite bottomMapSprite => _bottomMapSprite.asset;

    /// <summary>
    /// Returns the Unity Coroutine, so a caller can yield on it until every panel list and the
    /// bottom sprite have finished loading.
    /// </summary>
    public UnityEngine.Coroutine Preload()
    {
        return TaskManager.CreateTask(PreloadCoroutine()).Start();
    }

    /// <summary>
    /// Compares types by exact equality in array order. A subclass of a listed dialog type is not
    /// matched.
    /// </summary>
    public bool IsEventDialogType(Type type)
    {
        for (int i = 0; i < _eventDialogTypes.Length; i++)
        {
            if (_eventDialogTypes[i].type == type)
            {
                return true;
            }
        }

        return false;
    }

    private IEnumerator PreloadCoroutine()
    {
        // Resets the flags so that a second call to Preload waits for fresh loads and does not
        // pass straight through on values left by an earlier run.
        _mapPanelItemPreloaded = false;
        _mapPanelItemEndPreloaded = false;
        _mapPanelBGPreloaded = false;
        _mapPanelBGEndPreloaded = false;

        // These tasks are started without being awaited, so the four lists load side by side. The
        // WaitUntil below is the point where they join.
        TaskManager.CreateTask(PreloadMapPanelItem()).Start();
        TaskManager.CreateTask(PreloadMapPanelItemEnd()).Start();
        TaskManager.CreateTask(PreloadMapPanelBG()).Start();
        TaskManager.CreateTask(PreloadMapPanelBGEnd()).Start();
        if (_bottomMapSprite != null)
        {
            _bottomMapSpritePreloaded = false;
            TaskManager.CreateTask(PreloadBottomMapSprite()).Start();
        }
        else
        {
            // With no sprite reference there is nothing to load, so the flag is set now. Otherwise
            // the wait would never end.
            _bottomMapSpritePreloaded = true;
        }

        // Checked once per frame. A task that never reaches the line setting its flag leaves this
        // coroutine waiting without end.
        yield return new WaitUntil(() => _mapPanelItemPreloaded && _mapPanelItemEndPreloaded && _mapPanelBGPreloaded && _mapPanelBGEndPreloaded && _bottomMapSpritePreloaded);
    }

    private IEnumerator PreloadMapPanelItem()
    {
        // The reference must finish loading before its asset property is used, so the Preload on
        // the list runs second. The same order holds in the three methods below.
        yield return _mapPanelItemPrefabs.LoadAsyncCoroutine();
        yield return _mapPanelItemPrefabs.asset.Preload();
        _mapPanelItemPreloaded = true;
    }

    private IEnumerator PreloadMapPanelItemEnd()
    {
        yield return _mapPanelItemEndPrefabs.LoadAsyncCoroutine();
        yield return _mapPanelItemEndPrefabs.asset.Preload();
        _mapPanelItemEndPreloaded = true;
    }

    private IEnumerator PreloadMapPanelBG()
    {
        yield return _mapPanelBGPrefabs.LoadAsyncCoroutine();
        yield return _mapPanelBGPrefabs.asset.Preload();
        _mapPanelBGPreloaded = true;
    }

    private IEnumerator PreloadMapPanelBGEnd()
    {
        yield return _mapPanelBGEndPrefabs.LoadAsyncCoroutine();
        yield return _mapPanelBGEndPrefabs.asset.Preload();
        _mapPanelBGEndPreloaded = true;
    }

    private IEnumerator PreloadBottomMapSprite()
    {
        if (_bottomMapSprite != null)
        {
            yield return _bottomMapSprite.LoadAsyncCoroutine();
        }
        _bottomMapSpritePreloaded = true;
    }

    /// <summary>
    /// Example: with the allowed list empty, the result is whether businessData is the same object
    /// as oilRefineryBusinessData. With the list holding references A and B, passing B's asset
    /// returns true. Each entry's asset is read while searching.
    /// </summary>
    public bool IsTopBusiness(BusinessData businessData)
    {
        bool result = false;
        if (_businessesAllowedAtTopOfMap == null || _businessesAllowedAtTopOfMap.Count == 0)
        {
            result = businessData == this.oilRefineryBusinessData;
        }
        else
        {
            result = _businessesAllowedAtTopOfMap.Find(x => x.asset == businessData) != null;
        }

        return result;
    }
}
