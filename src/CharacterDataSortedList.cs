using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.AssetManagement;

/// <summary>
/// Weak references to the character data of one content, in the order set in the inspector, loaded
/// together by Preload.
/// </summary>
[CreateAssetMenu(menuName = "Data/Character/Character Data Sorted List")]
public class CharacterDataSortedList : PreloadableDataList<AssetReferenceCharacterData, CharacterData>
{
    [SerializeField]
    [WeakReference]
    private List<AssetReferenceCharacterData> _characterDataList = new List<AssetReferenceCharacterData>();

    /// <summary>
    /// Builds a new list on every read, in the same order as the serialized references.
    /// </summary>
    public List<CharacterData> characterData
    {
        get { return _characterDataList.ConvertAll(data => data.asset); }
    }

    protected override List<AssetReferenceCharacterData> GetAssetReferenceList()
    {
        return _characterDataList;
    }

    /// <summary>
    /// Number of concurrent requests, as ShardDataList uses.
    /// </summary>
    protected override int GetSublistCount()
    {
        return 6;
    }
}
