/*
 * Keeps a player's progress toward the current season goal as stored properties: running counters
 * (crates, cash, liquor, coins, cards, trades, upgrades, customers), the tracked goal as a
 * difficulty type plus an index into the season's easy, medium or hard goal list, and the indexes
 * of goals already completed. SetCurrentGoal turns a goal object into that type and index and
 * fixes any dynamic cash target, and GetTrackedGoal turns them back into the goal object.
 * GetTimeUntilGoalIsComplete estimates the remaining time from the summed cash-per-second of
 * auto-collecting businesses, and splits the estimate around an active ad bonus. ResetGoalProgress
 * zeroes the counters for a new goal, while Reset also forgets completed goals.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using SoltaVex.GenericStore;

public class GoalState : GSObject
{
    public CratesOpened cratesOpened
    {
        // The lambda supplies a new CratesOpened as the default value when nothing is stored under
        // this key.
        get { return GetProperty<CratesOpened> (() => new CratesOpened (), "cratesOpened"); }
        set { SetProperty (value, "cratesOpened"); }
    }

    public double cashCollected
    {
        get { return GetProperty (0.0, "cashCollected"); }
        set { SetProperty (value, "cashCollected"); }
    }
        
    public double liquorCollected
    {
        get { return GetProperty (0.0, "liquorCollected"); }
        set { SetProperty (value, "liquorCollected"); }
    }

    public double liquorSpent
    {
        get { return GetProperty (0.0, "liquorSpent"); }
        set { SetProperty (value, "liquorSpent"); }
    }

    public double hashCoinsSpent
    {
        get { return GetProperty (0.0, "hashCoinsSpent"); }
        set { SetProperty (value, "hashCoinsSpent"); }
    }

    public double cardsCollected
    {
        get { return GetProperty (0.0, "cardsCollected"); }
        set { SetProperty (value, "cardsCollected"); }
    }

    public int tradesCompleted
    {
        get { return GetProperty (0, "tradesCompleted"); }
        set { SetProperty (value, "tradesCompleted"); }
    }

    public int characterUpgradesCompleted
    {
        get { return GetProperty (0, "characterUpgradesCompleted"); }
        set { SetProperty (value, "characterUpgradesCompleted"); }
    }

    public int businessUpgradesCompleted
    {
        get { return GetProperty (0, "businessUpgradesCompleted"); }
        set { SetProperty (value, "businessUpgradesCompleted"); }
    }

    public int costumeUpgradesCompleted
    {
        get { return GetProperty (0, "costumeUpgradesCompleted"); }
        set { SetProperty (value, "costumeUpgradesCompleted"); }
    }

    public int customersPurchased
    {
        get { return GetProperty (0, "customersPurchased"); }
        set { SetProperty (value, "customersPurchased"); }
    }

    public GoalType currentGoalType
    {
        // The type is stored as its enum name and parsed back on every read, with "None" as the
        // default; a stored string that is not a GoalType name makes Enum.Parse throw.
        get { return (GoalType) Enum.Parse (typeof(GoalType), GetProperty ("None", "currentGoalType")); }
        set { SetProperty (value.ToString (), "currentGoalType"); }
    }

    public int currentGoalIndex
    {
        get { return GetProperty (0, "currentGoalIndex"); }
        set { SetProperty (value, "currentGoalIndex"); }
    }

    public double currentDynamicCashCollectRequired
    {
        // The cash target is fixed once when SetCurrentGoal picks a dynamic goal, so later reads
        // do not re-run the formula against a changed game state.
        get { return GetProperty (0.0, "currentDynamicCashCollectRequired"); }
        set { SetProperty (value, "currentDynamicCashCollectRequired"); }
    }

    public IEnumerable<int> completedGoalIndexes
    {
        get
        {
            return GetEnumerableForListProperty<int> ("completedGoalIndexes");
        }
    }

    public bool completedViaCredit
    {
        get { return GetProperty (false, "completedViaCredit"); }
        private set { SetProperty (value, "completedViaCredit"); }
    }

    public int numGoalsComplete
    {
        // Counts the entries in the stored list that CompleteGoalIndex appends to, so it tracks
        // whatever that list holds.
        get { return completedGoalIndexes.Count (); }
    }

    #region Public Interface
    public void Reset()
    {
        // The completed list is cleared first, and then ResetGoalProgress clears everything that
        // belongs to the current goal.
        ClearListProperty ("completedGoalIndexes");
        ResetGoalProgress ();
    }

    public void ResetGoalProgress()
    {
        // Resets the tracked goal and every counter but leaves completedGoalIndexes alone, so it
        // can run between goals without losing finished ones; cratesOpened is reset through its
        // own Reset rather than replaced.
        completedViaCredit = false;
        currentGoalType = GoalType.None;
        currentGoalIndex = 0;
        cratesOpened.Reset();
        cashCollected = 0;
        liquorCollected = 0;
        liquorSpent = 0;
        hashCoinsSpent = 0;
        cardsCollected = 0;
        businessUpgradesCompleted = 0;
        characterUpgradesCompleted = 0;
        costumeUpgradesCompleted = 0;
        currentDynamicCashCollectRequired = 0;
        tradesCompleted = 0;
        customersPurchased = 0;
    }

    public bool IsGoalIndexComplete(int index)
    {
        // This is a linear search of the stored completed indexes.
        return completedGoalIndexes.Contains (index);
    }

    public void CompleteGoalIndex(int index)
    {
        AddItemToListProperty (index, "completedGoalIndexes");
    }

    public GoalTargetData GetTrackedGoal()
    {
        // Maps the type and index back to a goal in the matching list of the current season. The
        // Count check guards against a stale index: index 4 against a season with 3 medium goals
        // returns null, and so does GoalType.None.
        if (currentGoalType == GoalType.Easy && 
            SeasonService.instance.currentSeasonData.easyGoals.Count > currentGoalIndex)
        {
            return SeasonService.instance.currentSeasonData.easyGoals [currentGoalIndex];
        }
        else if (currentGoalType == GoalType.Medium && 
            SeasonService.instance.currentSeasonData.mediumGoals.Count > currentGoalIndex)
        {
            return SeasonService.instance.currentSeasonData.mediumGoals [currentGoalIndex];
        }
        else if (currentGoalType == GoalType.Hard && 
            SeasonService.instance.currentSeasonData.hardGoals.Count > currentGoalIndex)
        {
            return SeasonService.instance.currentSeasonData.hardGoals [currentGoalIndex];
        }
        else
        {
            return null;
        }
    }

    public void SetCurrentGoal(GoalTargetData goalTargetData)
    {
        // Checks the easy, medium and hard lists in that order and stores the first list that
        // holds the goal, together with the goal's position in it. A goal found in none of the
        // lists leaves the previous type and index unchanged.
        if (SeasonService.instance.currentSeasonData.easyGoals.Contains (goalTargetData))
        {
            currentGoalType = GoalType.Easy;
            currentGoalIndex = SeasonService.instance.currentSeasonData.easyGoals.IndexOf (goalTargetData);
        }
        else if (SeasonService.instance.currentSeasonData.mediumGoals.Contains (goalTargetData))
        {
            currentGoalType = GoalType.Medium;
            currentGoalIndex = SeasonService.instance.currentSeasonData.mediumGoals.IndexOf (goalTargetData);
        }
        else if (SeasonService.instance.currentSeasonData.hardGoals.Contains (goalTargetData))
        {
            currentGoalType = GoalType.Hard;
            currentGoalIndex = SeasonService.instance.currentSeasonData.hardGoals.IndexOf (goalTargetData);
        }

        if (goalTargetData != null && goalTargetData.dynamicCashCollectRequired != null)
        {
            // The dynamic formula is evaluated once here and the result is stored, so later time
            // estimates use this frozen target.
            currentDynamicCashCollectRequired = goalTargetData.dynamicCashCollectRequired.Evaluate (null, false);

            // If the dynamic formula evaluates to zero, it means the user has no active credit businesses
            // Since users must have credit businesses to collect income
            // This goal cannot be relevant
            // Use the "fallback" instead
            if (currentDynamicCashCollectRequired == 0)
            {
                // The fallback target is the duration times the best business rate: 600 seconds at
                // 25 cash per second gives 15000.
                int durationInSeconds = goalTargetData.dynamicCashDurationFallback;
                double highestCps = UserData.current.HighestBusinessCashPerSecond ();
                if (highestCps == 0)
                {
                    Debug.LogError ("Could not retrieve cash-per-second for any business." +
                    "Are any businesses built? Dynamic cash goals should never be used as the first goal.");
                }
                // When no business has a rate, the error above is logged and the target ends up as
                // 0.
                currentDynamicCashCollectRequired = durationInSeconds * highestCps;
            }
        }
    }

    public TimeSpan GetTimeUntilGoalIsComplete()
    {
        // Returns the time until cashCollected reaches the tracked goal's cash target, or
        // TimeSpan.MaxValue when no goal is tracked or the goal has no cash target. A fixed
        // cashCollectRequired wins over a dynamic one, and the stored dynamic value is used only
        // while its formula still evaluates above zero.
        GoalTargetData currentTarget = GetTrackedGoal ();
        if (currentTarget != null)
        {
            double targetCash = 0;
            if (currentTarget.cashCollectRequired > 0)
            {
                targetCash = currentTarget.cashCollectRequired;
            }
            else if (currentTarget.dynamicCashCollectRequired != null && 
                    currentTarget.dynamicCashCollectRequired.Evaluate() > 0)
            {
                targetCash = currentDynamicCashCollectRequired;
            }

            // If cashCollected already exceeds the target, the remaining amount is negative and
            // the returned span is negative.
            if (targetCash > 0)
            {
                // Identify how much cash player needs to complete this goal (with the given cash reward input)
                double targetCashRemaining = targetCash - cashCollected;

                AdBonusData adBonusData = DataManager.instance.adBonusData;
                // While a bonus is active the estimate is split at the moment the bonus ends;
                // otherwise the current rate is assumed to hold the whole time.
                if (adBonusData.IsBonusActive ())
                {
                    return CalculateGoalTimeWithBonus(adBonusData, targetCashRemaining);
                }
                else
                {
                    double totalSeconds = CalculateSecondsToCompleteGoal (targetCashRemaining);
                    return TimeSpanFromSeconds (totalSeconds);
                }
            }
        }

        return TimeSpan.MaxValue;
    }

    public void CompleteViaCredit()
    {
        // The flag stays set until ResetGoalProgress clears it.
        completedViaCredit = true;
    }
    #endregion

    #region Helper Functions
    private double CalculateCashOverTime(TimeSpan timeSpan)
    {
        // Convenience overload that uses the current total auto-collect rate.
        double cashPerSecond = CalculateCurrentCashPerSecond ();
        return CalculateCashOverTime (timeSpan, cashPerSecond);
    }

    private double CalculateCashOverTime(TimeSpan timeSpan, double cashPerSecond)
    {
        double totalSeconds = timeSpan.TotalSeconds;
        return (totalSeconds * cashPerSecond);
    }

    private double CalculateSecondsToCompleteGoal(double targetCash) 
    {
        double cashPerSecond = CalculateCurrentCashPerSecond ();
        return CalculateSecondsToCompleteGoal (targetCash, cashPerSecond);
    }

    private double CalculateSecondsToCompleteGoal(double targetCash, double cashPerSecond) 
    {
        // A zero or negative rate gives double.MaxValue seconds, which TimeSpanFromSeconds turns
        // into TimeSpan.MaxValue.
        return (cashPerSecond > 0) ? targetCash / cashPerSecond : double.MaxValue;
    }

    private double CalculateCurrentCashPerSecond()
    {
        // Multiplier 1.0 gives the current, unscaled rate.
        return CalculateCurrentCashPerSecond (1.0);
    }

    private double CalculateCurrentCashPerSecond(double multiplier)
    {
        // Sums GetCurrentCashPerSecond over every active business in the current season that has
        // auto-collect; businesses without it contribute nothing. The multiplier scales each
        // business's rate before it is added.
        double cashPerSecond = 0;

        // Loop through the user's businesses
        foreach(ActiveBusinessData activeBusinessData in SeasonService.instance.currentSeasonData.activeBusinesses)
        {
            // Looks up the player's Business instance for each season entry.
            Business business = UserData.current.GetUpgradeableFromData<Business> (UpgradeableType.Business, activeBusinessData.businessData);
            if (business.hasAutoCollect)
            {
                cashPerSecond += business.GetCurrentCashPerSecond () * multiplier;
            }
        }

        return cashPerSecond;
    }

    private TimeSpan CalculateGoalTimeWithBonus(AdBonusData adBonusData, double targetCash)
    {
        // Treats the current rate as the boosted rate. If the cash earned over the remaining bonus
        // time strictly exceeds the target, a plain division gives the answer; a cash total
        // exactly equal to the target takes the split path.
        TimeSpan bonusRemainingTime = adBonusData.GetRemainingTime ();
        double cashPerSecond = CalculateCurrentCashPerSecond ();
        double cashOverBonusTime = CalculateCashOverTime (bonusRemainingTime, cashPerSecond);
        if (cashOverBonusTime > targetCash)
        {
            // Goal will complete before bonus expires
            // Find time without considering bonus
            double totalSeconds = CalculateSecondsToCompleteGoal (targetCash, cashPerSecond);
            return TimeSpanFromSeconds (totalSeconds);
        }
        else
        {
            //Goal completes after bonus expires
            //Find remaining cash as well as remaining time
            double bonusValue = adBonusData.GetBaseBonusValue ();
            double remainingCash = targetCash - cashOverBonusTime;

            // Dividing by the base bonus value gives the rate after the bonus ends: 10 per second
            // with a bonus value of 2 gives 5 per second.
            double cashPerSecondDuringBonusTime = CalculateCurrentCashPerSecond(1.0/bonusValue);
            double remainingTime = CalculateSecondsToCompleteGoal (remainingCash, cashPerSecondDuringBonusTime);
            // This equals the remaining bonus seconds. For example, 100 s at 10 per second earns
            // 1000; a target of 1500 leaves 500, which takes 100 s at 5 per second, so the total
            // is 200 s.
            double bonusTime = CalculateSecondsToCompleteGoal (cashOverBonusTime, cashPerSecond);

            // Total time is just bonus time + remainingTime
            return TimeSpanFromSeconds (remainingTime + bonusTime);
        }
    }
    #endregion

    private TimeSpan TimeSpanFromSeconds(double seconds)
    {
        // TimeSpan.FromSeconds throws for values outside TimeSpan's range, such as
        // double.MaxValue, and for NaN. Any such exception is mapped to TimeSpan.MaxValue, which
        // callers read as "not reachable".
        try
        {
            return TimeSpan.FromSeconds (seconds);
        }
        catch
        {
            return TimeSpan.MaxValue;
        }
    }
}
