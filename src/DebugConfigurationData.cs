/*
 * Debug settings asset listing weakly referenced `DynamicTradeData` assets. The getter resolves
 * each reference's `.asset` in array order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Services.AssetManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Debug")]
public class DebugConfigurationData : ScriptableObject
{
    [WeakReference]
    [SerializeField] private AssetReferenceDynamicTradeData[] _dynamicTradeDataAssetReference;
    /// <summary>
    /// Builds a new list on every read, so callers get a fresh copy of the resolved assets each
    /// time; an empty array yields an empty list.
    /// </summary>
    public List<DynamicTradeData> dynamicTradeData { get { return _dynamicTradeDataAssetReference.Select(tradeData => tradeData.asset).ToList(); } }
}
