using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a DynamicTradeData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceDynamicTradeData : AssetReference<DynamicTradeData> { public AssetReferenceDynamicTradeData() : base() { } }
