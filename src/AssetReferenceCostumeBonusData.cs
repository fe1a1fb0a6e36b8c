using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a CostumeBonusData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceCostumeBonusData : AssetReference<CostumeBonusData> { public AssetReferenceCostumeBonusData() : base() { } }
