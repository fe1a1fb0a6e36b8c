using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tier of the event leaderboard rewards: the ranks it covers (a fixed count, or a share of
/// the ranked players in the bucket), its placement for the tier art (1 is the top tier) and the
/// rewards every player in it receives.
/// </summary>
[Serializable]
public class RewardTier
{
    /// <summary>
    /// The rewards of one tier, each with its alternate (see IRewardable).
    /// </summary>
    [Serializable]
    public class TierRewards : IEnumerable<IRewardable>
    {
        [SerializeField]
        private List<EventMilestoneList.FeaturedRewards> _rewards = new List<EventMilestoneList.FeaturedRewards>();

        public int Count
        {
            get { return _rewards == null ? 0 : _rewards.Count; }
        }

        /// <summary>
        /// The reward each entry would grant now.
        /// </summary>
        public IEnumerable<CrateItemDataBase> GetRewards()
        {
            foreach (var reward in this)
            {
                yield return reward.GetReward();
            }
        }

        /// <summary>
        /// Rolls each reward's quantity (kept on the reward for display), as
        /// EventMilestoneList.GenerateFeaturedRewardQuantities does for the featured rewards.
        /// </summary>
        public void GenerateRewardQuantities()
        {
            foreach (var reward in GetRewards())
            {
                if (reward != null)
                {
                    reward.GetRewardItemQuantity();
                }
            }
        }

        public IEnumerator<IRewardable> GetEnumerator()
        {
            if (_rewards == null)
            {
                yield break;
            }
            foreach (var reward in _rewards)
            {
                yield return reward;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The tier of a rank no tier covers: no placement and no rewards.
    /// </summary>
    public static readonly RewardTier none = new RewardTier { _tierPlacement = 0, _placements = 0 };

    [SerializeField]
    private int _tierPlacement = 1;

    [SerializeField, Tooltip("Number of ranks in this tier, used when the bucket percentage is 0.")]
    private int _placements = 1;

    [SerializeField, Range(0f, 1f), Tooltip("Share of the ranked players in this tier; 0 uses the fixed number of ranks.")]
    private float _bucketPercentage = 0f;

    [SerializeField]
    private TierRewards _rewards = new TierRewards();

    public int tierPlacement
    {
        get { return _tierPlacement; }
    }

    public TierRewards rewardTier
    {
        get { return _rewards; }
    }

    public bool hasReward
    {
        get { return _rewards != null && _rewards.Count > 0; }
    }

    /// <summary>
    /// Ranks this tier covers in a bucket of the given size, at least one. Example: 10% of 45
    /// ranked players is 5 ranks.
    /// </summary>
    public int GetPlacementCount(int bucketSize)
    {
        if (_bucketPercentage > 0f)
        {
            return Math.Max(1, Mathf.CeilToInt(bucketSize * _bucketPercentage));
        }
        return Math.Max(1, _placements);
    }
}
