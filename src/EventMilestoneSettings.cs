using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Events/Milestone Settings")]
public class EventMilestoneSettings : ScriptableObject
{
    #region Serialized Fields

    [SerializeField]
    [WeakReference]
    private AssetReferenceSprite _goalIcon;

    [SerializeField]
    [WeakReference]
    private AssetReferenceSprite _finalRewardPanel;

    [SerializeField]
    private DistributionStyle _distributionStyle;

    [SerializeField]
    [WeakReference]
    private AssetReferenceEventMilestoneList _milestones;

    [SerializeField]
    [WeakReference]
    private AssetReferenceRewardsTiersData _leaderboardRewards;

    /// <summary>
    /// Baseline for detecting crossings. Set in Setup and updated after each change, never saved.
    /// </summary>
    [NonSerialized]
    private double _lastGoalValue;

    #endregion

    #region Events

    public event Action<EventMilestoneList.MilestoneThreshold> onThresholdPassed;

    #endregion

    #region Properties

    public Sprite goalIcon
    {
        get { return _goalIcon.asset; }
    }

    public Sprite finalRewardPanel
    {
        get { return _finalRewardPanel.asset; }
    }

    public EventMilestoneList milestones
    {
        get { return _milestones.asset; }
    }

    public string milestonesPath
    {
        get { return _milestones.path; }
    }

    public RewardsTiersData leaderboardRewards
    {
        get { return _leaderboardRewards.asset; }
    }

    public string leaderboardRewardsPath
    {
        get { return _leaderboardRewards.path; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Must run before changes are handled so the first comparison has a baseline. Does nothing
    /// when the milestone list doesn't load.
    /// </summary>
    public void Setup()
    {
        if (milestones != null)
        {
            _lastGoalValue = milestones.EvaluateGoalVariable();
            milestones.SubscribeToGoalVariable(HandleGoalVariableChanged);
        }
    }

    public void OnDisable()
    {
        // Outside play mode there is no subscription, and the goal lookup would reach into runtime
        // data. Only a list still loaded was subscribed: reading milestones would load it again,
        // as when the bundles are unloaded after a reset has cleared the event data.
        if (Application.isPlaying && _milestones.IsAssetLoaded)
        {
            milestones.UnsubscribeFromGoalVariable(HandleGoalVariableChanged);
        }
    }

    public enum DistributionStyle
    {
        Even,
        Linear,
        Logarithmic
    }

    private void HandleGoalVariableChanged(IEconomyDependency dependency)
    {
        double currentValue = milestones.EvaluateGoalVariable();

        // Check to see if we passed into the next threshold
        for (int i = 0; i < milestones.thresholds.Count; i++)
        {
            var threshold = milestones.thresholds[i];
            // A value landing exactly on a threshold fires it, and a later change from that same
            // value does not fire it again.
            if (onThresholdPassed != null && currentValue >= threshold.requiredAmount && _lastGoalValue < threshold.requiredAmount)
            {
                onThresholdPassed(threshold);
            }
        }

        _lastGoalValue = currentValue;
    }

    /// <summary>
    /// Goes through goalVariable, so it also updates the stored threshold index and sends
    /// analytics.
    /// </summary>
    public EventMilestoneList.MilestoneThreshold GetCurrentThreshold()
    {
        return milestones.GetThresholdAtValue(milestones.goalVariable);
    }

    public float GetProgressForCurrentMilestone()
    {
        return milestones.GetProgressForMilestoneAtValue(milestones.goalVariable);
    }

    public float GetCurrentTotalProgress()
    {
        return GetTotalProgressAtValue(milestones.goalVariable);
    }

    public float GetTotalProgressAtValue(double value)
    {
        float progress;

        if (_distributionStyle == DistributionStyle.Even)
        {
            progress = GetEvenProgressAtValue(value);
        }
        else
        {
            progress = GetLinearOrLogarithmicProgressAtValue(value);
        }

        return progress;

    }

    /// <summary>
    /// Not clamped above. With the logarithmic style, a value of 100 against a goal of 10000 gives
    /// 0.5, values past the goal give more than 1, and values up to 1 (as at the event's start) give 0.
    /// </summary>
    public float GetLinearOrLogarithmicProgressAtValue(double value)
    {
        var goal = milestones.thresholds[milestones.thresholds.Count - 1].requiredAmount;
        float progress;

        if (_distributionStyle == DistributionStyle.Logarithmic)
        {
            progress = (float)(Math.Log(Math.Max(value, 1)) / Math.Log(goal));
        }
        else
        {
            progress = (float)(value / goal);
        }
        return progress;
    }

    /// <summary>
    /// Each threshold gets an equal share. With thresholds 100 and 300, a value of 200 gives (1 +
    /// 0.5) / 2 = 0.75. A value past the last gives 1.
    /// </summary>
    public float GetEvenProgressAtValue(double value)
    {
        double previous = 0;
        double evenProgress = 0;

        foreach (var threshold in milestones.thresholds)
        {
            if (value <= threshold.requiredAmount)
            {
                var difference = threshold.requiredAmount - previous;
                var progressToDest = value - previous;
                evenProgress += progressToDest / difference;
                break;
            }

            previous = threshold.requiredAmount;
            evenProgress++;
        }

        return (float)(evenProgress / milestones.thresholds.Count);
    }

    /// <summary>
    /// Loads only the goal icon ahead of use.
    /// </summary>
    public Coroutine Preload()
    {
        TaskSequence taskSequence = TaskManager.CreateTask(_goalIcon.LoadAsyncCoroutine());

        return taskSequence.Start();
    }

    public List<CrateItemDataBase> GetCollectedRewards()
    {
        return milestones.GetCollectedRewardsAtValue(milestones.goalVariable);
    }

    private int GetIndexOfCurrentThreshold()
    {
        return milestones.GetIndexOfThresholdAtValue(milestones.goalVariable);
    }

    public bool HasLeaderboardRewards()
    {
        if (_leaderboardRewards.asset == null)
        {
            return false;
        }
        return _leaderboardRewards.asset.HasRewards();
        
    }
    #endregion
}
