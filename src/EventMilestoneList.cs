/*
 * Tracks an event's milestone ladder. Each threshold pairs a required amount with weak-referenced
 * rewards, and a separate list holds featured rewards. The goal value comes from the economy
 * variable named by LIFE_TIME_CASH_EARNED_GOAL_TYPE, fetched from the event economy on first use
 * and cached. Thresholds are sorted in place, ascending by requiredAmount, on first access. Most
 * lookups then pick the first threshold whose amount is strictly above a value. Reading
 * goalVariable also advances the user's stored threshold index, sending a Mentor event and
 * refreshing promos for each step. Rewards resolve through a fallback chain: primary, then
 * alternate, then a backup crate.
 */
using SoltaVex.Core;
using SoltaVex.Services;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Mentor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

[CreateAssetMenu(menuName = "Events/Milestone List")]
public class EventMilestoneList : ScriptableObject
{
    #region Serialized Fields

    public const string LIFE_TIME_CASH_EARNED_GOAL_TYPE = "lifeTimeCashEarned";

    /// <summary>
    /// NonSerialized, so the lookup result is never saved into the asset. It is filled on the first
    /// read of _goalVariable.
    /// </summary>
    [NonSerialized]
    private EconomyVariable _cachedGoalVariable;

    [SerializeField]
    private List<MilestoneThreshold> _milestoneThresholds;

    /// <summary>
    /// Has no SerializeField, so Unity does not save it. The sort runs once per loaded instance.
    /// </summary>
    private bool _sorted;

    [SerializeField]
    [WeakReference]
    private List<FeaturedRewards> _featuredRewards;

    #endregion

    #region Private Variables

    /// <summary>
    /// Caches only a non-null result. If GetVariable returns null, the lookup repeats on the next
    /// read.
    /// </summary>
    private EconomyVariable _goalVariable
    {
        get
        {
            if (_cachedGoalVariable == null)
            {
                _cachedGoalVariable = DataManager.instance.eventData.economy.GetVariable(LIFE_TIME_CASH_EARNED_GOAL_TYPE);
            }
            return _cachedGoalVariable;
        }
    }

    public EconomyVariable goalEconomyVariable
    {
        get { return _goalVariable; }
    }

    /// <summary>
    /// Walks the stored index forward one step at a time until it matches the current index. Each
    /// step sends the step number and refreshes promos. The index is -1 once the value is at or
    /// above every requiredAmount. Example with 3 thresholds, stored index 1 and current index -1:
    /// the steps send "2" and "3", then 3 reaches Count and wraps to -1, which ends the loop.
    /// </summary>
    public double goalVariable
    {
        get
        {
            double curVariable = _goalVariable.Evaluate();
            int lastReachedRewardIndex = UserData.current.eventUserDataProgress.lastEventRewardThreshold;
            int currentIndex = GetIndexOfThresholdAtValue(curVariable);
            while (lastReachedRewardIndex != currentIndex)
            {
              lastReachedRewardIndex++;
              string eventStatus = lastReachedRewardIndex.ToString();
              Mentor.Instance.SendEvent(new TPBActionEvent("eventThresholdComplete", eventStatus));
              if (lastReachedRewardIndex >= thresholds.Count)
                lastReachedRewardIndex = -1;
              PromoService.instance.Refresh();
            }
            UserData.current.eventUserDataProgress.lastEventRewardThreshold = currentIndex;

            return curVariable;
        }
    }

    public List<MilestoneThreshold> milestoneThresholds
    {
        get { return _milestoneThresholds; }
    }

    private List<MilestoneThreshold> _sortedMilestoneThresholds
    {
        get
        {
            if (!_sorted)
            {
                // Sorts ascending by requiredAmount. List.Sort is not stable, so thresholds with
                // equal amounts may swap order.
                _milestoneThresholds.Sort((x, y) => System.Math.Sign(x.requiredAmount - y.requiredAmount));
                _sorted = true;
            }
            return _milestoneThresholds;
        }
    }

    public ReadOnlyCollection<MilestoneThreshold> thresholds
    {
        // Builds a new read-only wrapper over the sorted list on each access.
        get { return _sortedMilestoneThresholds.AsReadOnly(); }
    }

    public List<FeaturedRewards> featuredRewards
    {
        get { return _featuredRewards; }
    }

    #endregion
    /// <summary>
    /// Requires strictly greater. With thresholds 100, 500 and 1000, a value of 100 returns the 500
    /// threshold, and any value from 1000 up returns null.
    /// </summary>
    public MilestoneThreshold GetThresholdAtValue(double value)
    {
        return _sortedMilestoneThresholds.Find(delegate (MilestoneThreshold t) { return t.requiredAmount > value; });
    }

    public MilestoneThreshold GetNextThreshold(MilestoneThreshold threshold)
    {
      MilestoneThreshold result = null;
      // The last sorted threshold has no successor and yields null.
      if (threshold != _sortedMilestoneThresholds[_sortedMilestoneThresholds.Count - 1])
      {
        result = (_sortedMilestoneThresholds.Find(delegate(MilestoneThreshold t) { return t.requiredAmount > threshold.requiredAmount + 1; }));
      }
      return result;
    }

    public float GetProgressForMilestoneAtValue(double value)
    {
        // With thresholds 100, 500 and 1000: a value of 300 gives (300-100)/(500-100) = 0.5, and
        // 50 gives 50/100. Values of 1000 or more fall back to the last span, so (value-500)/500
        // is capped at 1.
        int thresholdIndex = _sortedMilestoneThresholds.FindIndex(delegate (MilestoneThreshold t) { return t.requiredAmount > value; });

        if (thresholdIndex == -1)
        {
            thresholdIndex = _sortedMilestoneThresholds.Count - 1;
        }

        var destThreshold = _sortedMilestoneThresholds[thresholdIndex];
        var previousAmount = thresholdIndex == 0 ? 0 : _sortedMilestoneThresholds[thresholdIndex - 1].requiredAmount;
        var valueToPrevious = (destThreshold.requiredAmount - previousAmount);
        var valueToGo = value - previousAmount;

        return Mathf.Min(1f, (float)(valueToGo / valueToPrevious));
    }

    /// <summary>
    /// Returns, in ascending order, the resolved reward of every threshold whose amount the value
    /// has reached. Thresholds whose reward resolves to null are skipped.
    /// </summary>
    public List<CrateItemDataBase> GetCollectedRewardsAtValue(double value)
    {
        List<CrateItemDataBase> results = new List<CrateItemDataBase>();
        for (int i = 0; i < _sortedMilestoneThresholds.Count; i++)
        {
            var threshold = _sortedMilestoneThresholds[i];
            if (value >= threshold.requiredAmount)
            {
                var reward = threshold.GetReward();
                if (reward != null)
                {
                    results.Add(reward);
                }
            }
        }
        return results;
    }

    public int GetIndexOfThresholdAtValue(double value)
    {
        // Returns -1 when no threshold is above the value.
        return _sortedMilestoneThresholds.FindIndex(delegate (MilestoneThreshold t) { return t.requiredAmount > value; });
    }

    /// <summary>
    /// Lazy iterator that may yield null for an unresolved primary reward.
    /// </summary>
    public IEnumerable<CrateItemDataBase> GetFeaturedRewards()
    {
        foreach(var feature in _featuredRewards)
        {
            yield return feature.GetReward();
        }
    }
    /// <summary>
    /// Calls GetRewardItemQuantity on each resolved featured reward and discards the return value.
    /// </summary>
    public void GenerateFeaturedRewardQuantities()
    {
        foreach (var feature in _featuredRewards)
        {
            var reward = feature.GetReward();
            reward.GetRewardItemQuantity();
        }
    }
    public double EvaluateGoalVariable()
    {
        return _goalVariable.Evaluate();
    }

    public string GoalVariableType()
    {
        return _goalVariable.name;
    }

    /// <summary>
    /// Attaches to the cached economy variable. Unsubscribing needs the same delegate instance.
    /// </summary>
    public void SubscribeToGoalVariable(DependencyResultChangedDelegate callback)
    {
        _goalVariable.onDependencyValueChanged += callback;
    }

    public void UnsubscribeFromGoalVariable(DependencyResultChangedDelegate callback)
    {
        _goalVariable.onDependencyValueChanged -= callback;
    }

    #region Nested Types

    [Serializable]
    public class MilestoneThreshold : IRewardable
    {
        [SerializeField]
        private double _requiredAmount;

        [SerializeField]
        [WeakReference]
        private AssetReferenceCrateItemDataBase _reward;

        [SerializeField]
        [WeakReference]
        private AssetReferenceCrateItemDataBase _altReward;

        [SerializeField]
        [WeakReference]
        private AssetReferencePlotPointSequenceData _plotPointSequenceAssetReference;

        public double requiredAmount
        {
            get { return _requiredAmount; }
        }

        public CrateItemDataBase reward
        {
            get { return _reward.asset; }
        }

        public CrateItemDataBase altReward
        {
            get { return _altReward.asset; }
        }

        /// <summary>
        /// If the primary reward is missing, logs and returns null. If the primary cannot reward
        /// for the event, tries the alternate. When no alternate is set, the primary is returned
        /// anyway. When the alternate also cannot reward, returns the core backup crate, which is
        /// null if that asset is not a CrateItemDataBase.
        /// </summary>
        public CrateItemDataBase GetReward()
        {
            var rewardAsset = reward;
            if(rewardAsset == null)
            {
                SoltaVex.Core.Debug.LogErrorFormat("The primary reward is null");
                return null;
            }

            if(rewardAsset.CanRewardForEvent() == false)
            {
                rewardAsset = altReward;
                if (rewardAsset == null)
                {
                    rewardAsset = reward;
                }
                else if (rewardAsset.CanRewardForEvent() == false)
                {
                    rewardAsset = DataManager.instance.coreConfigurationData.backupCrateReward.asset as CrateItemDataBase;
                }
            }

            return rewardAsset;
        }

        /// <summary>
        /// Returns the raw primary asset, bypassing the fallback chain.
        /// </summary>
        public CrateItemDataBase GetRewardAsset()
        {
            return reward;
        }

        public CrateItemDataBase GetAltRewardAsset()
        {
            return altReward;
        }

        public SoltaVex.RalleTo.Features.PlotPoints.PlotPointSequenceData plotPointSequence
        {
            get { return _plotPointSequenceAssetReference.asset; }
        }
    }

    /// <summary>
    /// A reward slot with the same primary-to-alternate fallback as MilestoneThreshold, but without
    /// an amount or plot-point sequence.
    /// </summary>
    [Serializable]
    public class FeaturedRewards : IRewardable
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceCrateItemDataBase _reward;

        [SerializeField]
        [WeakReference]
        private AssetReferenceCrateItemDataBase _altReward;

        public CrateItemDataBase reward
        {
            get { return _reward.asset; }
        }

        public CrateItemDataBase altReward
        {
            get { return _altReward.asset; }
        }

        /// <summary>
        /// Same fallback chain as MilestoneThreshold.GetReward; only the logged message differs.
        /// </summary>
        public CrateItemDataBase GetReward()
        {
            var rewardAsset = reward;
            if (rewardAsset == null)
            {
                SoltaVex.Core.Debug.LogErrorFormat("The primary feature reward is null");
                return null;
            }

            if (rewardAsset.CanRewardForEvent() == false)
            {
                rewardAsset = altReward;
                if (rewardAsset == null)
                {
                    rewardAsset = reward;
                }
                else if (rewardAsset.CanRewardForEvent() == false)
                {
                    rewardAsset = DataManager.instance.coreConfigurationData.backupCrateReward.asset as CrateItemDataBase;
                }
            }

            return rewardAsset;
        }

        public CrateItemDataBase GetRewardAsset()
        {
            return reward;
        }

        public CrateItemDataBase GetAltRewardAsset()
        {
            return altReward;
        }
    }

    #endregion
}
