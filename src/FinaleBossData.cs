/*
 * Asset data for a season finale boss: a weakly referenced boss character, a fight duration, a
 * plot point sequence, and reward bars that each pair a health amount with a reward crate. Each
 * getter returns its reference's .asset on every read without caching it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints;

[CreateAssetMenu(menuName = "Data/Seasons/Finale Boss Data")]
public class FinaleBossData : ScriptableObject
{
    /// <summary>
    /// Serializable so Unity stores each list entry inline inside the owning asset.
    /// </summary>
    [Serializable]
    public class RewardBar
    {
        [SerializeField]
        private double _barHealth = 0.0f;

        [SerializeField]
        [WeakReference]
        private AssetReferenceCrateData _rewardCrateAssetReference = null;

        public double barHealth { get { return _barHealth; } }

        public CrateData rewardCrate { get { return _rewardCrateAssetReference.asset; } }
    }

    [SerializeField]
    [WeakReference]
    private AssetReferenceCharacterData _bossCharacterDataAssetReference = null;

    [SerializeField]
    private float _duration = 0.0f;

    /// <summary>
    /// HideInInspector keeps the list serialized but out of the default inspector.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<RewardBar> _rewardBars = null;

    [SerializeField]
    [WeakReference]
    private AssetReferencePlotPointSequenceData _plotPointDataAssetReference = null;

    public CharacterData bossCharacterData { get { return _bossCharacterDataAssetReference.asset; } }

    public float duration { get { return _duration; } }

    public List<RewardBar> rewardBars { get { return _rewardBars; } }

    public PlotPointSequenceData plotPointData { get { return _plotPointDataAssetReference.asset; } }
}
