using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a TradeData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceTradeData : AssetReference<TradeData> { public AssetReferenceTradeData() : base() { } }
