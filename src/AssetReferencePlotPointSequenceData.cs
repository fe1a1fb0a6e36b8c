using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints;

/// <summary>
/// Serializable weak reference to a PlotPointSequenceData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferencePlotPointSequenceData : AssetReference<PlotPointSequenceData> { public AssetReferencePlotPointSequenceData() : base() { } }
