using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a GoalTargetData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceGoalTargetData : AssetReference<GoalTargetData> { public AssetReferenceGoalTargetData() : base() { } }
