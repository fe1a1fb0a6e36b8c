/*
 * Asset that holds the list of shard data references, hands that list to the preloading base
 * class, and exposes the referenced shard data as a plain list.
 */
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.AssetManagement;

[CreateAssetMenu(menuName = "Data/Shards/Shard Data List")]
public class ShardDataList : PreloadableDataList<AssetReferenceShardData, ShardData>
{
    [SerializeField]
    [WeakReference]
    List<AssetReferenceShardData> _shardDataList = new();

    public List<ShardData> shardData
    {
        get
        {
            // Each read builds a new list from the asset of every reference, in the same order as
            // the serialized list.
            return _shardDataList.ConvertAll(delegate (AssetReferenceShardData data)
            {
                return data.asset;
            });
        }
    }

    protected override List<AssetReferenceShardData> GetAssetReferenceList()
    {
        return _shardDataList;
    }

    protected override int GetSublistCount()
    {
        return 6;
    }
}
