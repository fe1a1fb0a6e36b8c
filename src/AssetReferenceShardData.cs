using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a ShardData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceShardData : AssetReference<ShardData> { public AssetReferenceShardData() : base() { } }
