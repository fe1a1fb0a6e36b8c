/*
 * Claims the current claimable goal: it logs the claim, completes the goal through GoalService and
 * grants one reward kind, checked in the order character, crate, card asset, currency. When the
 * goal count reaches the season's total, it also opens a finale boss reward crate picked at random
 * within the configured range, resets the user for the next season, and either ends the game or
 * refreshes the goals. Season and goal labels are one-based.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedGoal
    {
        public static void Collect()
        {
            // Both values are read before CompleteGoal, so the labels reflect the state at claim
            // time; for example seasonIndex 0 and goal 2 log S1-G3.
            var seasonIndex = UserData.current.seasonIndex + 1;
            var goalIndex = UserData.current.goal + 1;

            GoalTargetData completed = GoalService.instance.GetClaimableGoalTargetData();
            if (completed != null)
            {
                ReportBuilder.instance.AddEntry("CLAIMED GOAL S" + seasonIndex + "-G" + goalIndex);

                GoalService.instance.CompleteGoal(completed, true, new Vector2(), double.MinValue);

                if (completed.rewardCharacter != null)
                {
                    UserData.current.AddUpgradeable(new Character(completed.rewardCharacter), log: "Simulator", subLog: "Goal Collect");
                }
                else if (completed.rewardCrate != null)
                {
                    SimulatedCrate.SimulateCrateOpened(completed.rewardCrate, "completing goal S" + seasonIndex + "-G" + goalIndex);
                }
                else if (completed.rewardAsset && completed.rewardAmount)
                {
                    UserData.current.cards.AddCards(completed.rewardAsset, (int)completed.rewardAmount.Evaluate());
                }
                else if (completed.rewardCurrency != UserData.Currency.None)
                {
                    // A currency reward without an amount grants nothing, and a currency other
                    // than the three below falls through the switch.
                    if (completed.rewardAmount)
                    {
                        switch (completed.rewardCurrency)
                        {
                            case UserData.Currency.Cash:
                                UserData.current.AddCurrency(UserData.Currency.Cash, completed.rewardAmount.Evaluate());
                                break;

                            case UserData.Currency.HashCoins:
                                UserData.current.AddCurrency(UserData.Currency.HashCoins, completed.rewardAmount.Evaluate());
                                break;

                            case UserData.Currency.Liquor:
                                UserData.current.AddCurrency(UserData.Currency.Liquor, completed.rewardAmount.Evaluate());
                                break;
                        }
                    }
                }

                // The goal count is read after CompleteGoal, and this runs when it is at or past
                // the season's total goals.
                if (UserData.current.goal >= SeasonService.instance.currentSeasonData.totalGoalsInSeason)
                {
                    var rewardBars = SeasonService.instance.currentSeasonData.finaleBossData.rewardBars;

                    var maxCompletion = Simulator.instance.settings.maxBossReward;
                    var minCompletion = Simulator.instance.settings.minBossReward;
                    if (maxCompletion > rewardBars.Count)
                    {
                        Debug.LogError("[SimulatedGoal] Max boss reward exceeds number of possible rewards for S" + seasonIndex);
                    }
                    else if (minCompletion <= 0)
                    {
                        Debug.LogError("[SimulatedGoal] Min boss reward must be at least 1");
                    }
                    else
                    {
                        // Integer Random.Range excludes its max, so indices run from
                        // minCompletion-1 to maxCompletion-1; for example min 2 and max 4 pick
                        // index 1, 2 or 3.
                        var bar = rewardBars[Random.Range(minCompletion - 1, maxCompletion)];
                        SimulatedCrate.SimulateCrateOpened(bar.rewardCrate, "season " + seasonIndex + " completion reward: " + bar.rewardCrate.displayName);
                    }

                    // Runs even when a settings error skipped the boss reward; afterwards a null
                    // current season is treated as the end of the game.
                    UserData.current.ResetOnAscension();

                    if (SeasonService.instance.currentSeasonData == null)
                    {
                        ReportBuilder.instance.AddEntry("♪♫ GAME COMPLETED ♪♫");
                        Simulator.instance.CompletedGame();
                    }
                    else
                    {
                        // The next season's goals take the emptied slots.
                        GoalService.instance.UpdateGoals();
                    }
                }
            }
        }
    }    
}
