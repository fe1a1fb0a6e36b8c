using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.AssetManagement;

/// <summary>
/// Weak references to the business data of one content, in the order set in the inspector, loaded
/// together by Preload.
/// </summary>
[CreateAssetMenu(menuName = "Data/Business/Business Data Sorted List")]
public class BusinessDataSortedList : PreloadableDataList<AssetReferenceBusinessData, BusinessData>
{
    [SerializeField]
    [WeakReference]
    private List<AssetReferenceBusinessData> _businessDataList = new List<AssetReferenceBusinessData>();

    /// <summary>
    /// Builds a new list on every read, in the same order as the serialized references.
    /// </summary>
    public List<BusinessData> businessData
    {
        get { return _businessDataList.ConvertAll(data => data.asset); }
    }

    protected override List<AssetReferenceBusinessData> GetAssetReferenceList()
    {
        return _businessDataList;
    }

    /// <summary>
    /// Number of concurrent requests, as ShardDataList uses.
    /// </summary>
    protected override int GetSublistCount()
    {
        return 6;
    }
}
