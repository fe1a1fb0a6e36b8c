using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints;

/// <summary>
/// Keeps track of the season being played and runs the end of a season. The current season is the
/// entry of the content's season list at the user's season index, so it follows the content mode
/// and the season index as they change. Ending a season runs the finale: the boss fight, the
/// reward crate of the last bar cleared, then the ascension into the next season with its intro.
/// It also answers which goal chain and position a goal has, and starts the costume and shards
/// tutorials once the player reaches their seasons.
/// </summary>
public class SeasonService : ServiceBase, IResettable
{
    #region Singleton

    private static SeasonService _instance;

    public static SeasonService instance
    {
        get
        {
            // Found lazily in the scene. Reset clears the cache so the next access searches again.
            _instance = _instance ?? FindObjectOfType<SeasonService>();
            if (_instance != null)
            {
                _instance.RegisterForReset();
            }

            return _instance;
        }
    }

    void IResettable.Reset()
    {
        _instance = null;
    }

    #endregion

    #region Private Members

    /// <summary>
    /// The season whose goals and businesses were last preloaded by UpdateSeason.
    /// </summary>
    private SeasonData _preparedSeasonData;

    /// <summary>
    /// Set when the finale of the season starts and cleared once the next season has started.
    /// </summary>
    private bool _bossFightPending;

    #endregion

    #region Events

    /// <summary>
    /// Raised once the user data has been reset into the next season at the end of the finale.
    /// </summary>
    public event Action OnResetAfterAscension;

    #endregion

    #region Properties

    /// <summary>
    /// The season being played, or null when the season index is past the last season (or no user
    /// or season list is loaded).
    /// </summary>
    public SeasonData currentSeasonData
    {
        get
        {
            if (UserData.current == null || DataManager.instance == null)
            {
                return null;
            }

            IEnumerable<SeasonData> seasons = DataManager.instance.allSeasonDatas;
            if (seasons == null)
            {
                return null;
            }

            return seasons.ElementAtOrDefault(UserData.current.seasonIndex);
        }
    }

    /// <summary>
    /// True from the moment the season is ended until the next season has started, so the back
    /// button cannot leave the finale.
    /// </summary>
    public bool bossFightPending
    {
        get { return _bossFightPending; }
    }

    #endregion

    #region ServiceBase

    public override void Initialize()
    {
        UserData.current.onContentChanged += HandleContentChanged;
        base.Initialize();
    }

    private void HandleContentChanged(UserData.Content newContent, UserData.Content oldContent)
    {
        UpdateSeason();

        // The new content's economy, goals and trades follow its season.
        EconomyService.main.SetEconomy(DataManager.instance.economy);
        GoalService.instance.OnContentChangedHandler(newContent, oldContent);
        TradeService.instance.OnContentChangedHandler(newContent, oldContent);

        // Entering the event's content makes the event summary follow that event before the
        // event state is evaluated again.
        if (newContent == UserData.Content.TimeLimitedEvent)
        {
            UserData.current.eventSummaryState.Refresh();
            // The event economy's milestone goal reads the event progress, registered once the economy is active.
            if (!EconomyService.IsRegistered(UserData.current.eventUserDataProgress))
            {
                EconomyService.RegisterEconomyProvider(UserData.current.eventUserDataProgress);
            }
        }
    }

    #endregion

    #region Season

    /// <summary>
    /// Prepares the current season: when it differs from the one prepared before, its goals (with
    /// their reward crates) and its active businesses are preloaded.
    /// </summary>
    public void UpdateSeason()
    {
        SeasonData seasonData = currentSeasonData;
        if (seasonData == _preparedSeasonData)
        {
            return;
        }

        _preparedSeasonData = seasonData;
        if (seasonData != null)
        {
            seasonData.PreloadGoalTargetData();
            seasonData.PreloadActiveBusinessData();
        }
    }

    /// <summary>
    /// Ends the current season with its finale boss fight. The fight starts with the full duration
    /// on the first bar; what follows runs from the fight dialog's close (see
    /// HandleBossFightClosed). Does nothing while a finale is already running.
    /// </summary>
    public void EndSeason()
    {
        if (_bossFightPending)
        {
            return;
        }

        SeasonData seasonData = currentSeasonData;
        if (seasonData == null || seasonData.finaleBossData == null)
        {
            SoltaVex.Core.Debug.LogError("[SeasonService] The current season has no finale boss to end it with.");
            return;
        }

        UserData.current.finaleBossState.Reset(seasonData.finaleBossData.duration);
        ShowBossFight(seasonData.finaleBossData);
    }

    /// <summary>
    /// Resumes a finale boss fight that was left with time on its timer: the saved bar, damage and
    /// seconds carry on.
    /// </summary>
    public void ResumeBossFight()
    {
        SeasonData seasonData = currentSeasonData;
        if (_bossFightPending || seasonData == null || seasonData.finaleBossData == null)
        {
            return;
        }

        // A fight already won (every bar cleared) goes on to its reward crate.
        if (UserData.current.finaleBossState.barIndex >= seasonData.finaleBossData.rewardBars.Count)
        {
            _bossFightPending = true;
            HandleBossFightClosed(seasonData.finaleBossData);
            return;
        }

        ShowBossFight(seasonData.finaleBossData);
    }

    private void ShowBossFight(FinaleBossData finaleBossData)
    {
        _bossFightPending = true;

        ScreenManager.instance.ShowDialogAsync<FinaleBossFightDialog>("FinaleBossFightDialog", true, false, dialog =>
        {
            dialog.Setup(finaleBossData);
            dialog.onClosed += closedDialog => HandleBossFightClosed(finaleBossData);
        });
    }

    /// <summary>
    /// The fight dialog closes after the win dialog. The crate of the last bar cleared (the first
    /// bar when none was) is granted in the finale crate dialog, and the season ends when that
    /// closes.
    /// </summary>
    private void HandleBossFightClosed(FinaleBossData finaleBossData)
    {
        int rewardIndex = Mathf.Clamp(UserData.current.finaleBossState.barIndex - 1, 0, finaleBossData.rewardBars.Count - 1);
        CrateData crateData = finaleBossData.rewardBars[rewardIndex].rewardCrate;

        // The fight is over; no timer is left to resume.
        UserData.current.finaleBossState.secondsRemaining = 0;

        ShowFinaleCrate(crateData, "Season " + (UserData.current.seasonIndex + 1));
    }

    /// <summary>
    /// Grants the crate (its cash and its rolled items) and plays the finale: busted frame, the
    /// crate, then the season complete frame.
    /// </summary>
    private void ShowFinaleCrate(CrateData crateData, string subsource)
    {
        const string source = "Finale Boss";

        ScreenManager.instance.ShowDialogSync<FinaleCrateDialog>("FinaleCrateDialog", true, false, dialog =>
        {
            double cashReward = 0;
            List<CrateItemDataBase> rewardItems = new List<CrateItemDataBase>();

            if (crateData != null)
            {
                UserData.current.AddCrate(crateData.crateType);

                cashReward = crateData.GetCrateRewardCash();
                if (cashReward > 0)
                {
                    UserData.current.AddCurrency(UserData.Currency.Cash, cashReward, true, source, subsource, "Crate Reward", string.Empty, crateData.name, string.Empty, 0, 0, UserData.Content.None);
                }

                rewardItems = crateData.GetRewardItems(crateData.GetCrateWeightedContents());
                foreach (CrateItemDataBase item in rewardItems)
                {
                    if (item != null)
                    {
                        item.generatedQuantity = Math.Floor(item.GetRewardItemQuantity());
                        item.RewardPlayer(item.generatedQuantity, source, subsource, "Crate Reward", crateData.name, 0);
                    }
                }
            }

            dialog.Show(cashReward, rewardItems, crateData, source, subsource, "Crate Reward", crateData != null ? crateData.name : string.Empty);
            dialog.onClosed += closedDialog => StartNextSeason();
            dialog.AdvanceSequence();
        });
    }

    /// <summary>
    /// Resets the user data into the next season, prepares that season (goals, starting cash,
    /// trades) and shows it with its intro plot point.
    /// </summary>
    private void StartNextSeason()
    {
        SeasonData endedSeasonData = currentSeasonData;

        UserData.current.ResetOnAscension();

        if (endedSeasonData != null)
        {
            endedSeasonData.UnloadAllAssetReferences();
        }

        UpdateSeason();
        _bossFightPending = false;

        if (currentSeasonData == null)
        {
            // No further season exists.
            return;
        }

        UserData.current.UpdateStartingCashOnSeasonChanged();
        GoalService.instance.UpdateGoals(true);
        TradeService.instance.UpdateAvailableTrades(UserData.current.contentMode);
        // ResetOnAscension has reset the trade state; the offer the update may have announced is kept.
        TradeService.instance.QueueForTrade(false);

        if (OnResetAfterAscension != null)
        {
            OnResetAfterAscension();
        }

        ScreenManager.instance.ShowDialogAsync<NewSeasonDialog>("NewSeasonDialog", true, false, newSeasonDialog =>
        {
            newSeasonDialog.Show(currentSeasonData);
            newSeasonDialog.onClosed += closedDialog =>
            {
                if (currentSeasonData.introPlotPointSequenceData != null)
                {
                    SequenceService.instance.QueueSequence(onSequenceEnd =>
                    {
                        PlotPointDialog.ShowOverlaySequence(currentSeasonData.introPlotPointSequenceData, null, () =>
                        {
                            currentSeasonData.UnloadIntroSequence();
                            onSequenceEnd();
                        }, true);
                    });
                }
            };
        });
    }

    #endregion

    #region Goals

    /// <summary>
    /// The chain the goal is in: easy, then medium, then hard are searched, None when it is in
    /// none of them.
    /// </summary>
    public GoalType GetTypeForGoal(GoalTargetData goalTargetData)
    {
        SeasonData seasonData = currentSeasonData;
        if (seasonData == null || goalTargetData == null)
        {
            return GoalType.None;
        }

        if (seasonData.easyGoals.Contains(goalTargetData))
        {
            return GoalType.Easy;
        }
        if (seasonData.mediumGoals.Contains(goalTargetData))
        {
            return GoalType.Medium;
        }
        if (seasonData.hardGoals.Contains(goalTargetData))
        {
            return GoalType.Hard;
        }
        return GoalType.None;
    }

    /// <summary>
    /// Zero-based position of the goal in its chain, -1 when it is not in that chain.
    /// </summary>
    public int GetGoalIndexForChain(GoalTargetData goalTargetData, GoalType goalType)
    {
        return GetGoalsForType(goalType).IndexOf(goalTargetData);
    }

    public int GetTotalGoalsForType(GoalType goalType)
    {
        return GetGoalsForType(goalType).Count;
    }

    /// <summary>
    /// The goal at the position in the chain, or null when the position is outside it.
    /// </summary>
    public GoalTargetData GetGoalTargetData(GoalType goalType, int goalIndex)
    {
        List<GoalTargetData> goals = GetGoalsForType(goalType);
        if (goalIndex < 0 || goalIndex >= goals.Count)
        {
            return null;
        }
        return goals[goalIndex];
    }

    private List<GoalTargetData> GetGoalsForType(GoalType goalType)
    {
        SeasonData seasonData = currentSeasonData;
        if (seasonData != null)
        {
            switch (goalType)
            {
                case GoalType.Easy: return seasonData.easyGoals;
                case GoalType.Medium: return seasonData.mediumGoals;
                case GoalType.Hard: return seasonData.hardGoals;
            }
        }
        return new List<GoalTargetData>();
    }

    #endregion

    #region Tutorials

    /// <summary>
    /// Once the main game reaches the costume season, hands the player the tutorial costume (when
    /// not owned yet) and plays the costume tutorial. onSequenceEnd runs when it is over, or at
    /// once when it does not run.
    /// </summary>
    public void TryRunCostumeFTUE(Action onSequenceEnd)
    {
        CoreConfigurationData configuration = DataManager.instance.coreConfigurationData;
        bool canRun = !UserData.current.hasSeenCostumeFTUE;
        canRun &= UserData.current.permanentSeasonNumber >= configuration.minSeasonForCostumes;
        canRun &= configuration.costumesFTUEData != null;

        if (!canRun)
        {
            onSequenceEnd();
            return;
        }

        CostumeData costumeData = configuration.ftueCostumeData;
        if (costumeData != null && !UserData.current.IsUnlocked(UpgradeableType.Costume, costumeData))
        {
            UserData.current.AddUpgradeable(new Costume(costumeData), true, "FTUE", "Costumes FTUE");
        }

        PlotPointDialog.ShowOverlaySequence(configuration.costumesFTUEData, null, () =>
        {
            UserData.current.hasSeenCostumeFTUE = true;
            onSequenceEnd();
        }, true);
    }

    /// <summary>
    /// Once the main game reaches the shards season, grants the tutorial shards once and plays the
    /// shards tutorial. onSequenceEnd runs when it is over, or at once when it does not run.
    /// </summary>
    public void TryRunShardsFTUE(Action onSequenceEnd)
    {
        CoreConfigurationData configuration = DataManager.instance.coreConfigurationData;
        bool canRun = !UserData.current.hasSeenShardsFTUE;
        canRun &= UserData.current.permanentSeasonNumber >= configuration.minSeasonForShardsTutorial;
        canRun &= configuration.shardsFTUEData != null;

        if (!canRun)
        {
            onSequenceEnd();
            return;
        }

        ShardCrateItemData shardReward = configuration.ftueShardCrateItemData;
        if (shardReward != null)
        {
            shardReward.RewardPlayer(shardReward.GetRewardItemQuantity(), "FTUE", "Shards FTUE");
        }
        // Marked seen with its grant, so a quit during its texts does not grant the shards again.
        UserData.current.hasSeenShardsFTUE = true;

        PlotPointDialog.ShowOverlaySequence(configuration.shardsFTUEData, null, onSequenceEnd, true);
    }

    #endregion
}
