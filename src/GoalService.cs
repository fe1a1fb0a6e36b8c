/*
 * Tracks the player's current easy, medium and hard goals for the season, works out when they can
 * be claimed, and runs the reward sequence when one is completed. Initialize and
 * OnContentChangedHandler hook CheckGoalRequirements to changes in currency, cards, characters,
 * trades and businesses. That check is throttled by a timestamp, and Update runs any check that
 * was held back once the interval has passed. UpdateGoals reads the tracked goal for each tier
 * from UserData, fills empty slots from the season's goal lists (falling back to other tiers) and
 * writes the choices back. CompleteGoal either records the completion at once or starts a
 * coroutine that grants the reward, waits on dialogs and animations, refreshes the goals, raises
 * onGoalCompleted and plays any plot point. The force-complete methods top up currencies, cards
 * and levels so that a single goal or a whole season can be finished on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Services.Mentor;
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;
using System.Collections;

/// <summary>
/// Found through the lazy static instance property. Implementing IResettable lets the cached
/// reference be dropped, so the next access looks the object up again.
/// </summary>
public class GoalService : ServiceBase, IResettable
{
    /// <summary>
    /// Raised only by HideGoal.
    /// </summary>
    public event Action onHideGoal;
    /// <summary>
    /// Raised by CheckGoalRequirements once for each claimable slot, so a single check can raise it
    /// up to three times, and by ShowGoalReady without any claimability test.
    /// </summary>
    public event Action<GoalTargetData> onGoalReady;
    /// <summary>
    /// Raised after the goal's progress has been recorded and the slots refreshed, on both the
    /// simulated and the animated path of CompleteGoal.
    /// </summary>
    public event Action<GoalTargetData> onGoalCompleted;

    /// <summary>
    /// The three goal slots, set by UpdateGoals. Each may be null when no goal is available.
    /// Because the fallback search can borrow from other tiers, a slot can hold a goal taken from
    /// another tier's list, for example a medium goal in the easy slot.
    /// </summary>
    private GoalTargetData _easyGoalTargetData;
    private GoalTargetData _mediumGoalTargetData;
    private GoalTargetData _hardGoalTargetData;

    /// <summary>
    /// The easy goal target a player has yet to reach.
    /// </summary>
    public GoalTargetData easyGoalTargetData
    {
        get { return _easyGoalTargetData; }
    }

    /// <summary>
    /// The medium goal target a player has yet to reach.
    /// </summary>
    public GoalTargetData mediumGoalTargetData
    {
        get { return _mediumGoalTargetData; }
    }

    /// <summary>
    /// The hard goal target a player has yet to reach.
    /// </summary>
    public GoalTargetData hardGoalTargetData
    {
        get { return _hardGoalTargetData; }
    }

    private bool _automateDisplay;

    /// <summary>
    /// Determines whether or not the goal button appears when goals are ready to be claimed.  Useful for tutorials.
    /// </summary>
    public bool automateDisplay
    {
        get { return _automateDisplay; }
    }

    /// <summary>
    /// Determines if any goals exist (uncompleted) for the current season
    /// </summary>
    public bool hasCurrentGoals
    {
        // Reflects the slots as UpdateGoals last set them, not the season lists, so it reads false
        // until UpdateGoals has run at least once.
        get { return _easyGoalTargetData != null || _mediumGoalTargetData != null || _hardGoalTargetData != null; }
    }

    /// <summary>
    /// Determines if a goal is claimable.
    /// </summary>
    public bool hasClaimableGoal
    {
        get
        {
            // Uses the same easy, medium, hard order as GetClaimableGoalTargetData, but only
            // reports whether any slot is claimable.
            return (_easyGoalTargetData != null && _easyGoalTargetData.CanClaimGoal())
                   || (_mediumGoalTargetData != null && _mediumGoalTargetData.CanClaimGoal())
                   || (_hardGoalTargetData != null && _hardGoalTargetData.CanClaimGoal());
        }
    }

    /// <summary>
    /// Set by CompleteGoal when the goal rewards a character. CompleteGoalSequence waits while it
    /// is non-null, and it is cleared by ClearAddedCharacter (the reveal's callback) or by
    /// HandleNewSeason.
    /// </summary>
    private CharacterData _newlyAddedCharacter;

    /// <summary>
    /// Time, in Time.realtimeSinceStartup seconds, at which CheckGoalRequirements last actually ran
    /// its checks.
    /// </summary>
    private float _lastCheckRequirementsTime;
    /// <summary>
    /// Set when a check is requested inside the throttle window. Update consumes it, so any number
    /// of requests in one window collapse into a single deferred check.
    /// </summary>
    private bool _checkRequirementsWhenPossible;
    /// <summary>
    /// Minimum gap between checks. Example: a check runs at 10.0 s, so a request at 10.1 s is
    /// deferred and runs from Update on the first frame at or after 10.2 s.
    /// </summary>
    private float _timeBetweenRequirementsChecks = .2f;

    /// <summary>
    /// Polled by CompleteGoalSequence while the reward crate dialog is open; CrateDialogClosed sets
    /// it to true.
    /// </summary>
    private bool _crateDialogCompleted;

    /// <summary>
    /// Set at the start of CompleteGoalSequence when the season has a plot point for
    /// UserData.current.goal. It is cleared once goals are refreshed, before that plot point plays.
    /// </summary>
    private bool _goalPlotPointPending;

    /// <summary>
    /// Five seconds, used both as the period of the notification loop and as the minimum lead time
    /// a notification needs before it is scheduled.
    /// </summary>
    private const float NOTIFICATION_INTERVAL = 5f;

    public bool goalPlotPointPending
    {
        get
        { return _goalPlotPointPending; }
    }

    #region Singleton

    private static GoalService _instance;

    public static GoalService instance
    {
        get
        {
            // FindObjectOfType runs only while nothing is cached. RegisterForReset is called on
            // every access that finds an instance, not just the first.
            _instance = _instance ?? FindObjectOfType<GoalService>();
            if (_instance != null)
            {
                _instance.RegisterForReset();
            }

            return _instance;
        }
    }

    void IResettable.Reset()
    {
        // After this runs, the next read of instance searches the scene again.
        _instance = null;
    }

    #endregion

    /// <summary>
    /// Needs UserData.current and TradeService.instance to exist when it runs. The lambdas discard
    /// the arguments of each event and only request a throttled check.
    /// </summary>
    public override void Initialize()
    {
        UserData.current.onAscensionStarted += HandleNewSeason;
        UserData.current.onCashChanged += (UserData user, double value) => CheckGoalRequirements();
        UserData.current.onLiquorsChanged += (UserData user, double value) => CheckGoalRequirements();
        UserData.current.onGlobalBonusChanged += CheckGoalRequirements;
        UserData.current.onCharacterAdded += character => CheckGoalRequirements();

        // Cards may still be null here; OnContentChangedHandler attaches to the cards of whatever
        // content becomes current later.
        if (UserData.current.cards != null)
        {
            UserData.current.cards.onCardsChanged += CheckGoalRequirements;
        }

        TradeService.instance.onTradeComplete += OnTradeCompleteHandler;

        // The notification loop never ends by itself, so it runs for as long as this component
        // keeps running coroutines.
        this.StartCoroutine(ScheduleGoalNotification());
    }

    private void OnTradeCompleteHandler()
    {
        CheckGoalRequirements();
    }

    /// <summary>
    /// Attached to every business of the current content in OnContentChangedHandler. The argument
    /// is ignored and only a throttled check is requested.
    /// </summary>
    private void OnBusinessActionPerformedHandler(Business business)
    {
        CheckGoalRequirements();
    }

    private void OnBusinessUpgradedHandler(IUpgradeable upgradable)
    {
        CheckGoalRequirements();
    }

    /// <summary>
    /// The order of steps matters. Handlers come off the old content's cards and businesses first.
    /// UpdateGoals then reads the goal states through UserData.current, and the new content's
    /// handlers are attached last. If the old content has no progress data, nothing is detached.
    /// </summary>
    public void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        // remove from old userProgressData
        UserProgressData oldUserProgressData = UserData.current.GetUserProgressDataFromContent(oldContent);
        if (oldUserProgressData != null)
        {
            if (oldUserProgressData.cards != null)
            {
                oldUserProgressData.cards.onCardsChanged -= CheckGoalRequirements;
            }

            if (oldUserProgressData.businesses != null)
            {
                foreach (Business business in oldUserProgressData.businesses)
                {
                    business.onAutoCollectPurchased -= OnBusinessActionPerformedHandler;
                    business.onUpgraded -= OnBusinessUpgradedHandler;
                    business.onBusinessBuilt -= OnBusinessActionPerformedHandler;
                    business.onCustomersAdded -= OnBusinessActionPerformedHandler;
                }
            }
        }



        // Called with false, so switching content never sends GoalBegin mentor events even when
        // the slots change.
        UpdateGoals(false);

        if (UserData.current.cards != null)
        {
            UserData.current.cards.onCardsChanged += CheckGoalRequirements;
        }

        if (UserData.current.businesses != null)
        {
            foreach (Business business in UserData.current.businesses)
            {
                business.onAutoCollectPurchased += OnBusinessActionPerformedHandler;
                business.onUpgraded += OnBusinessUpgradedHandler;
                business.onBusinessBuilt += OnBusinessActionPerformedHandler;
                business.onCustomersAdded += OnBusinessActionPerformedHandler;
            }
        }

        Debug.Log("Content changed to " + newContent + ": GoalService updated.");
    }
    

    /// <summary>
    /// Runs on ascension. It drops any pending character reveal and any deferred check, but leaves
    /// the goal slots for UpdateGoals to replace.
    /// </summary>
    private void HandleNewSeason()
    {
        _newlyAddedCharacter = null;
        _checkRequirementsWhenPossible = false;
    }

    /// <summary>
    /// Checks if the goals have enough cash to be claimed.  This function whtich may be a bit expensive, should only be called
    /// when needed.  A good alternative is to use a timer in a major MonoBehaviour.  Compare localTime to an old one, and update.
    /// </summary>
    public void CheckGoalRequirements()
    {
        // Example: with the last check at 3.0 s, a call at 3.25 s runs the checks, while a call at
        // 3.1 s only sets the deferred flag.
        if ((Time.realtimeSinceStartup - _lastCheckRequirementsTime) >= _timeBetweenRequirementsChecks)
        {
            // Each slot is tested on its own, so when both easy and medium are claimable,
            // listeners receive two calls. With no listeners nothing is raised, but the timestamp
            // still moves forward.
            if (_easyGoalTargetData != null && _easyGoalTargetData.CanClaimGoal() && onGoalReady != null)
            {
                onGoalReady.Invoke(_easyGoalTargetData);
            }

            if (_mediumGoalTargetData != null && _mediumGoalTargetData.CanClaimGoal() && onGoalReady != null)
            {
                onGoalReady.Invoke(_mediumGoalTargetData);
            }

            if (_hardGoalTargetData != null && _hardGoalTargetData.CanClaimGoal() && onGoalReady != null)
            {
                onGoalReady.Invoke(_hardGoalTargetData);
            }

            // Stamped only when the checks actually ran, so deferred requests measure their wait
            // from this point.
            _lastCheckRequirementsTime = Time.realtimeSinceStartup;
        }
        else
        {
            // Deferred rather than dropped. Update runs it once the interval has elapsed.
            _checkRequirementsWhenPossible = true;
        }
    }

    private void Update()
    {
        // The flag is cleared before the call, and the interval has already passed at that point,
        // so the call runs the checks instead of deferring again.
        if (_checkRequirementsWhenPossible && (Time.realtimeSinceStartup - _lastCheckRequirementsTime) >= _timeBetweenRequirementsChecks)
        {
            _checkRequirementsWhenPossible = false;
            CheckGoalRequirements();
        }
    }

    /// <summary>
    /// Returns the first claimable slot in easy, medium, hard order, or null when none can be
    /// claimed.
    /// </summary>
    public GoalTargetData GetClaimableGoalTargetData()
    {
        if (_easyGoalTargetData != null && _easyGoalTargetData.CanClaimGoal())
        {
            return _easyGoalTargetData;
        }
        else if (_mediumGoalTargetData != null && _mediumGoalTargetData.CanClaimGoal())
        {
            return _mediumGoalTargetData;
        }
        else if (_hardGoalTargetData != null && _hardGoalTargetData.CanClaimGoal())
        {
            return _hardGoalTargetData;
        }
        return null;
    }

    /// <summary>
    /// Used for Tutorials.  Determines whether or not the goal button will appear when able to be claimed.
    /// Or if it must be called otherwise.
    /// </summary>
    /// <param name="automate"></param>
    public void AutomateDisplay(bool automate)
    {
        // Only stores the flag, which is exposed through automateDisplay. Nothing else in this
        // class reads it.
        _automateDisplay = automate;
    }

    /// <summary>
    /// Raises onGoalReady for the given goal without testing CanClaimGoal and without the throttle.
    /// </summary>
    public void ShowGoalReady(GoalTargetData goalTargetData)
    {
        if (onGoalReady != null)
        {
            onGoalReady.Invoke(goalTargetData);
        }
    }

    public void HideGoal()
    {
        if (onHideGoal != null)
        {
            onHideGoal.Invoke();
        }
    }

    /// <summary>
    /// Marks the goal complete in the tier whose season list contains it, by its index in that
    /// list. Separately, it resets progress on whichever goal state tracks it. Because of the
    /// fallback search, these can be different tiers. Example: a medium goal sitting in the easy
    /// slot calls mediumGoalState.CompleteGoalIndex and easyGoalState.ResetGoalProgress. A goal
    /// found in no list is not marked at all.
    /// </summary>
    private void IncrementGoal(GoalTargetData goalTargetData)
    {
        if (SeasonService.instance.currentSeasonData.easyGoals.Contains(goalTargetData))
        {
            UserData.current.easyGoalState.CompleteGoalIndex(SeasonService.instance.currentSeasonData.easyGoals.IndexOf(goalTargetData));
        }
        else if (SeasonService.instance.currentSeasonData.mediumGoals.Contains(goalTargetData))
        {
            UserData.current.mediumGoalState.CompleteGoalIndex(SeasonService.instance.currentSeasonData.mediumGoals.IndexOf(goalTargetData));
        }
        else if (SeasonService.instance.currentSeasonData.hardGoals.Contains(goalTargetData))
        {
            UserData.current.hardGoalState.CompleteGoalIndex(SeasonService.instance.currentSeasonData.hardGoals.IndexOf(goalTargetData));
        }

        // Only the first state found tracking the goal is reset, because the tests form an else-if
        // chain.
        if (UserData.current.easyGoalState.GetTrackedGoal() == goalTargetData)
        {
            UserData.current.easyGoalState.ResetGoalProgress();
        }
        else if (UserData.current.mediumGoalState.GetTrackedGoal() == goalTargetData)
        {
            UserData.current.mediumGoalState.ResetGoalProgress();
        }
        else if (UserData.current.hardGoalState.GetTrackedGoal() == goalTargetData)
        {
            UserData.current.hardGoalState.ResetGoalProgress();
        }
    }

    /// <summary>
    /// Begin events go out only when sendMentorEvent is true, and only for goals that were not
    /// already in their slot, either newly tracked or newly picked.
    /// </summary>
    public void UpdateGoals(bool sendMentorEvent = false)
    {
        GoalTargetData easyGoal, mediumGoal, hardGoal;

        easyGoal = UserData.current.easyGoalState.GetTrackedGoal();
        mediumGoal = UserData.current.mediumGoalState.GetTrackedGoal();
        hardGoal = UserData.current.hardGoalState.GetTrackedGoal();

        // A tracked goal that differs from the cached slot is treated as newly begun.
        if (sendMentorEvent && easyGoal != null && _easyGoalTargetData != easyGoal)
        {
            SendGoalBeginMentorEvent(easyGoal);
        }

        if (sendMentorEvent && mediumGoal != null && _mediumGoalTargetData != mediumGoal)
        {
            SendGoalBeginMentorEvent(mediumGoal);
        }

        if (sendMentorEvent && hardGoal != null && _hardGoalTargetData != hardGoal)
        {
            SendGoalBeginMentorEvent(hardGoal);
        }

        // The slots are assigned before empty ones are filled, because the GetFirstAvailable
        // searches skip any goal already in one of the three slots. This stops the same goal from
        // landing in two slots.
        _easyGoalTargetData = easyGoal;
        _mediumGoalTargetData = mediumGoal;
        _hardGoalTargetData = hardGoal;

        // The easy slot is filled whenever it is empty, whatever maxSimultaneousGoals says.
        // SetCurrentGoal is called even when the search returns null.
        if (_easyGoalTargetData == null)
        {
            _easyGoalTargetData = GetFirstAvailableEasyGoal(false);
            UserData.current.easyGoalState.SetCurrentGoal(_easyGoalTargetData);

            if (sendMentorEvent && _easyGoalTargetData != null)
            {
                SendGoalBeginMentorEvent(_easyGoalTargetData);
            }
        }

        // Example: with maxSimultaneousGoals at 2, empty easy and medium slots are filled, and the
        // hard slot keeps whatever its state already tracks.
        if (SeasonService.instance.currentSeasonData.maxSimultaneousGoals > 1 && _mediumGoalTargetData == null)
        {
            _mediumGoalTargetData = GetFirstAvailableMediumGoal(false);
            UserData.current.mediumGoalState.SetCurrentGoal(_mediumGoalTargetData);

            if (sendMentorEvent && _mediumGoalTargetData != null)
            {
                SendGoalBeginMentorEvent(_mediumGoalTargetData);
            }
        }

        // Filled only when the season allows three or more goals at once.
        if (SeasonService.instance.currentSeasonData.maxSimultaneousGoals > 2 && _hardGoalTargetData == null)
        {
            _hardGoalTargetData = GetFirstAvailableHardGoal(false);
            UserData.current.hardGoalState.SetCurrentGoal(_hardGoalTargetData);

            if (sendMentorEvent && _hardGoalTargetData != null)
            {
                SendGoalBeginMentorEvent(_hardGoalTargetData);
            }
        }

        // Runs on every update, whether or not any slot changed.
        PromoService.instance.Refresh();
    }

    /// <summary>
    /// Any GoalType other than Easy, Medium or Hard returns false.
    /// </summary>
    public bool IsGoalCompleted(GoalType goalType, int goalIndex)
    {
        switch (goalType)
        {
            case (GoalType.Easy): return UserData.current.easyGoalState.IsGoalIndexComplete(goalIndex);
            case (GoalType.Medium): return UserData.current.mediumGoalState.IsGoalIndexComplete(goalIndex);
            case (GoalType.Hard): return UserData.current.hardGoalState.IsGoalIndexComplete(goalIndex);
        }
        return false;
    }

    private void SendGoalBeginMentorEvent(GoalTargetData goal)
    {
        // Season numbers are 1-based in the event text. Example: seasonIndex 0 and a medium goal
        // give "Season 1 - Medium".
        int seasonNumber   = UserData.current.seasonIndex + 1;
        GoalType goalType  = SeasonService.instance.GetTypeForGoal(goal);
        string eventString = string.Format("Season {0} - {1}", seasonNumber, goalType);
        int goalIndex      = SeasonService.instance.GetGoalIndexForChain(goal, goalType);
        int totalGoals     = SeasonService.instance.GetTotalGoalsForType(goalType);
        GoalBeginEvent goalBeginEvent = new GoalBeginEvent(goal, eventString, goalIndex, totalGoals);
        Mentor.Instance.SendEvent(goalBeginEvent);
    }

    /// <summary>
    /// Mirrors SendGoalBeginMentorEvent, but sends a GoalCompleteEvent.
    /// </summary>
    private void SendGoalCompleteEvent(GoalTargetData goal)
    {
        int seasonNumber    = UserData.current.seasonIndex + 1;
        GoalType goalType   = SeasonService.instance.GetTypeForGoal(goal);
        string eventString = string.Format("Season {0} - {1}", seasonNumber, goalType);
        int goalIndex       = SeasonService.instance.GetGoalIndexForChain(goal, goalType);
        int totalGoals      = SeasonService.instance.GetTotalGoalsForType(goalType);
        GoalCompleteEvent goalCompleteEvent = new GoalCompleteEvent(goal, eventString, goalIndex, totalGoals);
        Mentor.Instance.SendEvent(goalCompleteEvent);
    }

    /// <summary>
    /// Returns the first easy goal that is neither complete nor already in any slot. If none is
    /// left and skipOthers is false, it tries medium and then hard with skipOthers true, so the
    /// fallback never recurses more than one level. Example: easy goals 0 and 1 are complete and
    /// goal 2 is in the medium slot, so the easy search finds nothing and the medium search is
    /// used.
    /// </summary>
    private GoalTargetData GetFirstAvailableEasyGoal(bool skipOthers)
    {
        GoalTargetData newGoalTargetData = null;

        for (int i = 0; i < SeasonService.instance.currentSeasonData.easyGoals.Count; i++)
        {
            if (!UserData.current.easyGoalState.IsGoalIndexComplete(i) &&
                _easyGoalTargetData != SeasonService.instance.currentSeasonData.easyGoals[i] &&
                _mediumGoalTargetData != SeasonService.instance.currentSeasonData.easyGoals[i] &&
                _hardGoalTargetData != SeasonService.instance.currentSeasonData.easyGoals[i])
            {
                newGoalTargetData = SeasonService.instance.currentSeasonData.easyGoals[i];

                break;
            }
        }

        if (!skipOthers && newGoalTargetData == null)
        {
            newGoalTargetData = GetFirstAvailableMediumGoal(true);
        }

        if (!skipOthers && newGoalTargetData == null)
        {
            newGoalTargetData = GetFirstAvailableHardGoal(true);
        }

        return newGoalTargetData;
    }

    /// <summary>
    /// Same search over the medium list, falling back to easy and then hard.
    /// </summary>
    private GoalTargetData GetFirstAvailableMediumGoal(bool skipOthers)
    {
        GoalTargetData newGoalTargetData = null;
        for (int i = 0; i < SeasonService.instance.currentSeasonData.mediumGoals.Count; i++)
        {
            if (!UserData.current.mediumGoalState.IsGoalIndexComplete(i) &&
                _easyGoalTargetData != SeasonService.instance.currentSeasonData.mediumGoals[i] &&
                _mediumGoalTargetData != SeasonService.instance.currentSeasonData.mediumGoals[i] &&
                _hardGoalTargetData != SeasonService.instance.currentSeasonData.mediumGoals[i])
            {
                newGoalTargetData = SeasonService.instance.currentSeasonData.mediumGoals[i];
                break;
            }
        }

        if (!skipOthers && newGoalTargetData == null)
        {
            newGoalTargetData = GetFirstAvailableEasyGoal(true);
        }

        if (!skipOthers && newGoalTargetData == null)
        {
            newGoalTargetData = GetFirstAvailableHardGoal(true);
        }

        return newGoalTargetData;
    }

    /// <summary>
    /// Same search over the hard list, falling back to medium and then easy.
    /// </summary>
    private GoalTargetData GetFirstAvailableHardGoal(bool skipOthers)
    {
        GoalTargetData newGoalTargetData = null;
        for (int i = 0; i < SeasonService.instance.currentSeasonData.hardGoals.Count; i++)
        {
            if (!UserData.current.hardGoalState.IsGoalIndexComplete(i) &&
                _easyGoalTargetData != SeasonService.instance.currentSeasonData.hardGoals[i] &&
                _mediumGoalTargetData != SeasonService.instance.currentSeasonData.hardGoals[i] &&
                _hardGoalTargetData != SeasonService.instance.currentSeasonData.hardGoals[i])
            {
                newGoalTargetData = SeasonService.instance.currentSeasonData.hardGoals[i];
                break;
            }
        }

        if (!skipOthers && newGoalTargetData == null)
        {
            newGoalTargetData = GetFirstAvailableMediumGoal(true);
        }

        if (!skipOthers && newGoalTargetData == null)
        {
            newGoalTargetData = GetFirstAvailableEasyGoal(true);
        }

        return newGoalTargetData;
    }

    /// <summary>
    /// Completes the current goal by forcing the needed requirements to be set.
    /// </summary>
    public void ForceCompleteCurrentGoal(GoalTargetData goalTargetData, string source, string subsource)
    {
        // cash collection
        if (goalTargetData.cashRequired > 0)
        {
            // Example: 300 cash held against a requirement of 1000 adds 700 cash.
            double userCash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);
            double goalCash = goalTargetData.cashRequired;

            if (userCash < goalCash)
            {
                double addMoney = goalCash - userCash;
                UserData.current.AddCurrency(UserData.Currency.Cash, addMoney, true,  source, subsource);
            }
        }
        else if (goalTargetData.cashCollectRequired > 0)
        {
            // Tops up Cash currency by the gap between the goal's collected cash and
            // cashCollectRequired.
            double cashCollected = UserData.current.GetGoalCashCollected(goalTargetData);

            if (cashCollected < goalTargetData.cashCollectRequired)
            {
                double difference = goalTargetData.cashCollectRequired - cashCollected;
                UserData.current.AddCurrency(UserData.Currency.Cash, difference, true, source, subsource);
            }
        }
        else if (UserData.current.GetGoalDynamicCashRequired(goalTargetData) > 0)
        {
            // The dynamic requirement is read through UserData up to three times in this branch.
            double cashCollected = UserData.current.GetGoalCashCollected(goalTargetData);
            if (cashCollected < UserData.current.GetGoalDynamicCashRequired(goalTargetData))
            {
                double difference = UserData.current.GetGoalDynamicCashRequired(goalTargetData) - cashCollected;
                UserData.current.AddCurrency(UserData.Currency.Cash, difference, true, source, subsource);
            }
        }
        //liquor collection
        else if (goalTargetData.liquorCollectRequired > 0)
        {
            double liquorCollected = UserData.current.GetGoalLiquorCollected(goalTargetData);
            if (liquorCollected < goalTargetData.liquorCollectRequired)
            {
                double liquorDifference = goalTargetData.liquorCollectRequired - liquorCollected;
                UserData.current.AddCurrency(UserData.Currency.Liquor, liquorDifference, true, source, subsource);
            }
        }
        else if (goalTargetData.spendLiquorRequired > 0)
        {
            //Note:  Impossible to implement due to the history of Galaxy.
        }
        else if (goalTargetData.spendHashCoinsRequired > 0)
        {
            //NOTE:  Impossible to implement due to the history of Galaxy.
        }
        else if (goalTargetData.cardsCollectRequired > 0)
        {
            //NOTE:  Impossible due to the history of Galaxy.
        }
        else if (goalTargetData.businessDataForLevelGoal != null)
        {
            // Does nothing unless the map screen has a panel for the business. Purchasing comes
            // before upgrading because both helpers act through the map panel.
            MapPanelItem mapItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessDataForLevelGoal);
            if (mapItem != null)
            {
                Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, goalTargetData.businessDataForLevelGoal);
                PurchaseBusinessHelper(business, mapItem, source, subsource);
                // Upgrade business - since no multibuy in the Map context we need to upgrade here - assume cash is and resources are good:)
                UpgradeBusinessHelper(business, mapItem, goalTargetData.businessLevelToReach, source, subsource);
            }
        }
        else if (goalTargetData.numberOfBusinessLevelToReach > 0)
        {
            // Counts the active businesses already at businessLevelToReach, then upgrades
            // under-level businesses in activeBusinesses order until the count is met. Example: 3
            // are needed and 1 is already there, so the first two under-level businesses in the
            // list are bought and upgraded, and the loop stops.
            List<ActiveBusinessData> businessData = SeasonService.instance.currentSeasonData.activeBusinesses;
            int numBusinessesWithFinalLevel = 0;
            foreach (ActiveBusinessData activeBusinessData in businessData)
            {
                Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, activeBusinessData.businessData);
                if (business.level >= goalTargetData.businessLevelToReach) numBusinessesWithFinalLevel++;
            }
            if (numBusinessesWithFinalLevel < goalTargetData.numberOfBusinessLevelToReach)
            {
                // We need to upgrade some businesses - do em lowest to highest and assume we can cover the costs for each one before complete
                foreach (ActiveBusinessData activeBusinessData in businessData)
                {
                    Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, activeBusinessData.businessData);
                    // If this base business doesn't have a high enough level - upgrade it
                    if (business.level < goalTargetData.businessLevelToReach)
                    {
                        MapPanelItem mapItem = ScreenManager.instance.mapScreen.GetMapPanelItem(activeBusinessData.businessData);
                        // Purchase.. upgrade.. and increment the number of upgraded businesses
                        PurchaseBusinessHelper(business, mapItem, source, subsource);
                        UpgradeBusinessHelper(business, mapItem, goalTargetData.businessLevelToReach, source, subsource);
                        numBusinessesWithFinalLevel++;
                    }
                    // Make sure we don't go beyond the required upgrade level!
                    if (numBusinessesWithFinalLevel >= goalTargetData.numberOfBusinessLevelToReach) break;
                }
            }
        }
        else if (goalTargetData.numberOfBusinessUpgradesRequired > 0)
        {
            //NOTE:  Since this goal is not used (actually bribes are used), this requirement has no force to implement.
        }
        // Upgrade character to specific level
        else if (goalTargetData.characterToUpgrade != null)
        {
            // UpgradeCharacterHelper returns without effect when the lookup yields null.
            Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, goalTargetData.characterToUpgrade);
            UpgradeCharacterHelper(character, goalTargetData.characterCardLevelToReach, source, subsource);
        }
        // Upgrade X number of characters to specific level
        else if (goalTargetData.numberOFCharactersToUpgrade > 1)
        {
            // Same pattern as the business-count branch, over UserData.current.characters in
            // enumeration order, stopping once numberOFCharactersToUpgrade characters are at
            // characterCardLevelToReach.
            IEnumerable<Character> characterData = UserData.current.characters;
            int numCharactersWithFinalLevel = 0;
            foreach (Character character in characterData)
            {
                if (character.level >= goalTargetData.characterCardLevelToReach) numCharactersWithFinalLevel++;
            }
            if (numCharactersWithFinalLevel < goalTargetData.numberOFCharactersToUpgrade)
            {
                // We need to upgrade some business - do em lowest to highest and assume we can cover the costs for each one before complete
                foreach (Character character in characterData)
                {
                    // If character doesn't have a high enough level - upgrade it
                    if (character.level < goalTargetData.characterCardLevelToReach)
                    {
                        // Don't need to purchase - just upgrade
                        UpgradeCharacterHelper(character, goalTargetData.characterCardLevelToReach, source, subsource);
                        numCharactersWithFinalLevel++;
                    }
                    // Make sure we don't go beyond the required upgrade level!
                    if (numCharactersWithFinalLevel >= goalTargetData.numberOFCharactersToUpgrade) break;
                }
            }
        }
        // Upgrade business to specific cards level
        else if (goalTargetData.businessToUpgrade != null)
        {            
            // Uses the card-upgrade helper, which reads GetUpgradeLevel, after purchasing the
            // business when it is not yet owned or built.
            Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, goalTargetData.businessToUpgrade);
            MapPanelItem mapItem = ScreenManager.instance.mapScreen.GetMapPanelItem(business.businessData);
            // Purchase business if not already
            PurchaseBusinessHelper(business, mapItem, source, subsource);         
            UpgradeBusinessCardHelper(business, goalTargetData.businessCardLevelToReach, source, subsource);
        }
        // Upgrade X businesses to specific cards level
        else if (goalTargetData.numberOFBusinessesToUpgrade > 0)
        {
            // Counts the active businesses whose level is at least businessCardLevelToReach, then
            // buys and card-upgrades under-level ones in list order until
            // numberOFBusinessesToUpgrade is reached.
            List<ActiveBusinessData> businessData = SeasonService.instance.currentSeasonData.activeBusinesses;
            int numBusinessesWithFinalLevel = 0;
            foreach (ActiveBusinessData activeBusinessData in businessData)
            {
                Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, activeBusinessData.businessData);
                if (business.level >= goalTargetData.businessCardLevelToReach) numBusinessesWithFinalLevel++;
            }
            if (numBusinessesWithFinalLevel < goalTargetData.numberOFBusinessesToUpgrade)
            {
                // We need to upgrade some business - do em lowest to highest and assume we can cover the costs for each one before complete
                foreach (ActiveBusinessData activeBusinessData in businessData)
                {
                    Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, activeBusinessData.businessData);                    
                    // Make sure business can be upgraded
                    if (business.level < goalTargetData.businessCardLevelToReach)
                    {
                        // Purchase business & upgrade
                        MapPanelItem mapItem = ScreenManager.instance.mapScreen.GetMapPanelItem(business.businessData);
                        PurchaseBusinessHelper(business, mapItem, source, subsource);
                        UpgradeBusinessCardHelper(business, goalTargetData.businessCardLevelToReach, source, subsource);
                        numBusinessesWithFinalLevel++;
                    }
                    // Make sure we don't go beyond the required upgrade level!
                    if (numBusinessesWithFinalLevel >= goalTargetData.numberOFBusinessesToUpgrade) break;
                }
            }
        }
        else if (goalTargetData.numberOfCharacterUpgradesRequired > 0)
        {
        }
        else if (goalTargetData.businessToCollect != null)
        {
            // Buys the business, collects production for the collects still missing, then sets the
            // counter. Example: 10 needed and 7 done gives three CollectProduction calls. When the
            // counter is already at or above the goal, the loop does not run, and the counter
            // still ends up equal to numberOfCollect.
            Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, goalTargetData.businessToCollect);
            MapPanelItem mapItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessToCollect);
            double userCash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);
            // Purchase business
            PurchaseBusinessHelper(business, mapItem, source, subsource);
            // Collect goal num amount
            int collectsRemaining = goalTargetData.numberOfCollect - business.numberOfCollect;
            for (int i = 0; i < collectsRemaining; i++)
            {
                business.CollectProduction(true);
            }
            business.numberOfCollect = goalTargetData.numberOfCollect;

        }
        else if (goalTargetData.businessToOwn != null)
        {            
            // Buying is the whole requirement; the purchase helper skips businesses that are
            // already purchased and built.
            MapPanelItem mapItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessToOwn);
            Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, goalTargetData.businessToOwn);             
            // Purchase business
            PurchaseBusinessHelper(business, mapItem, source, subsource);
        }
        else if (goalTargetData.businessToPurchaseAutoCollect != null)
        {            
            // Skipped entirely when the map has no panel for the business.
            MapPanelItem automationItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessToPurchaseAutoCollect);
            if (automationItem != null)
            {
                Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, goalTargetData.businessToPurchaseAutoCollect);
                // Purchase business                
                PurchaseBusinessHelper(business, automationItem, source, subsource);
                // Purchase automation
                PurchaseAutoCollectHelper(business, source, subsource);
             }
        }
        else if (goalTargetData.customersToPurchase > 0)
        {
            // Doesn't work post introducing multi buy.  Forget
        }        
        else if (goalTargetData.totalCustomersRequired > 0)
        {  
            // Doesn't work post introducing multi buy.  Forget. If we really need to fix this we can just do a whole bunch of IF calcs
            // for things that were previously multi buy purchases.
        }
        else if (goalTargetData.crateTypeToOpen != CrateType.None & goalTargetData.numberOfCratesToOpen >0)
        {
            // Assuming first trunk goal is just to get player a trunk
            int cratesOfTypeSpecified = UserData.current.GetCrateTypeAmount(goalTargetData, goalTargetData.crateTypeToOpen);
            // Adds only the missing crates of the required type. Example: 1 held against 3
            // required adds 2.
            if (cratesOfTypeSpecified < goalTargetData.numberOfCratesToOpen)
            {
                int cratesToAdd = (goalTargetData.numberOfCratesToOpen - cratesOfTypeSpecified);
                UserData.current.AddCrate(goalTargetData.crateTypeToOpen, cratesToAdd);
            }

        }
        else if (goalTargetData.numberOfTradesRequired > 0)
        {
        }   
        
    }

    /// <summary>
    /// Grants the rewards of every incomplete goal in each tier without marking those goals
    /// complete. It then grants the crate of the last finale reward bar, resets the user for
    /// ascension and shows the new season dialog.
    /// </summary>
    public void ForceCompleteCurrentSeason(string source, string subsource)
    {
        // Force complete the easy first...
        for (int i = 0; i < SeasonService.instance.currentSeasonData.easyGoals.Count; i++)
        {
            if (!UserData.current.easyGoalState.IsGoalIndexComplete(i))
            {
                GiveAwardsForGoal(SeasonService.instance.currentSeasonData.easyGoals[i], source, subsource);
            }
        }
        // Medium goals
        for (int i = 0; i < SeasonService.instance.currentSeasonData.mediumGoals.Count; i++)
        {
            if (!UserData.current.mediumGoalState.IsGoalIndexComplete(i))
            {
                GiveAwardsForGoal(SeasonService.instance.currentSeasonData.mediumGoals[i], source, subsource);                
            }
        }        
        // Hard goals
        for (int i = 0; i < SeasonService.instance.currentSeasonData.hardGoals.Count; i++)
        {
            if (!UserData.current.hardGoalState.IsGoalIndexComplete(i))
            {
                GiveAwardsForGoal(SeasonService.instance.currentSeasonData.hardGoals[i], source, subsource);                
            }
        }
        // Finale boss rewards
        SeasonData currentSeasonData = SeasonService.instance.currentSeasonData;
        if (currentSeasonData != null)
        {
            // Reward all crates up to and including the last crate
            int numRewardCrates = currentSeasonData.finaleBossData.rewardBars.Count;
            int lastBarIndex = numRewardCrates - 1;
            CrateData lastCrateData = currentSeasonData.finaleBossData.rewardBars[lastBarIndex].rewardCrate;
            GiveAwardsForCrate(lastCrateData, source, subsource);

            // This runs before the dialog callbacks, so those callbacks read
            // SeasonService.instance.currentSeasonData as it stands after the reset.
            UserData.current.ResetOnAscension();

            // Show the new season dialog
            ScreenManager.instance.ShowDialogAsync<NewSeasonDialog>("NewSeasonDialog",
                true,
                false,
                newSeasonDialog =>
                {
                    // Runs once the dialog has loaded asynchronously.
                    newSeasonDialog.Show(SeasonService.instance.currentSeasonData);
                    // Setup a callback for when the cutscene is over so that we can play a plot point :)                    
                    newSeasonDialog.onClosed += closedDialog =>
                    {
                        // Only seasons with an intro plot point queue a sequence. The sequence's
                        // onSequenceEnd goes to the overlay so the sequence queue can move on when
                        // it finishes.
                        if (SeasonService.instance.currentSeasonData.introPlotPointSequenceData != null)
                        {                            
                            SequenceService.instance.QueueSequence(onSequenceEnd =>
                            {
                                PlotPointDialog.ShowOverlaySequence(SeasonService.instance.currentSeasonData.introPlotPointSequenceData, null, onSequenceEnd, true);
                            });                            
                        }
                    };
                });

        }
    }

    /// <summary>
    /// A precalculatedRewardAmount of double.MinValue means no amount was supplied. With
    /// alreadySimulated true, no reward is granted, no animation runs and no GoalComplete mentor
    /// event is sent; progress is recorded and the slots are refreshed at once. Otherwise the
    /// reward sequence runs as a coroutine.
    /// </summary>
    public void CompleteGoal(GoalTargetData goalTargetData, bool alreadySimulated = false, Vector2 lootExplosionPosition = new Vector2(), double precalculatedRewardAmount = double.MinValue)
    {
        if (goalTargetData.cashCollectRequired > 0 || (goalTargetData.dynamicCashCollectRequired != null && goalTargetData.dynamicCashCollectRequired.Evaluate() > 0))
        {
            // Only Permanent and TimeLimitedEvent modes cancel a notification here, while
            // ScheduleGoalNotification uses "EventCashGoalReady" for every non-Permanent mode.
            if (UserData.current.contentMode == UserData.Content.Permanent)
            {
                LocalNotificationService.instance.CancelNotification("CashGoalReady");
            }
            else if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
            {
                LocalNotificationService.instance.CancelNotification("EventCashGoalReady");
            }
        }

        if (alreadySimulated)
        {
            IncrementGoal(goalTargetData);
            // Called with false, so the simulated path sends no GoalBegin mentor events for the
            // newly picked goals.
            UpdateGoals(false);

            // inform the goalService that another goal was completed -- used mostly by reactions
            if (onGoalCompleted != null)
            {
                onGoalCompleted.Invoke(goalTargetData);
            }

        }
        else
        {            
            if (goalTargetData.rewardCharacter != null)
            {
                // Stored before the coroutine starts, so the reveal step inside it finds the
                // character.
                _newlyAddedCharacter = goalTargetData.rewardCharacter;
            }

            // Buttons stay disabled until EnableScreenButtons runs at the end of
            // CompleteGoalSequence, either directly or through the plot point overlay.
            HudManager.instance.DisableScreenButtons();

            this.StartCoroutine(CompleteGoalSequence(goalTargetData, lootExplosionPosition, precalculatedRewardAmount));
        }
    }

    public void ClearAddedCharacter()
    {
        _newlyAddedCharacter = null;
    }

    /// <summary>
    /// Passed to RewardAndShowCrateDialog so the completion sequence can stop waiting.
    /// </summary>
    private void CrateDialogClosed(CrateDialog crateDialog)
    {
        _crateDialogCompleted = true;
    }

    /// <summary>
    /// Runs in this order: record progress, grant one reward and wait for its dialog or animation,
    /// wait for any character reveal, send the complete event and refresh goals, notify listeners,
    /// then play the goal's plot point or re-enable buttons.
    /// </summary>
    private IEnumerator CompleteGoalSequence(GoalTargetData goalTargetData, Vector2 lootExplosionPosition, double precalculatedRewardAmount)
    {
        // Progress is recorded before the plot point lookup, which reads UserData.current.goal.
        IncrementGoal(goalTargetData);

        if (SeasonService.instance.currentSeasonData.GetGoalPlotPointSequenceData(UserData.current.goal) != null)
        {
            _goalPlotPointPending = true;
        }
        else
        {
            _goalPlotPointPending = false;
        }

        // Reward kinds are exclusive and tried in the order character, crate, asset, currency;
        // only the first one set is granted.
        if (goalTargetData.rewardCharacter != null)
        {
            string greenSource = "Goal Reward";
            // Grants either the whole character or a card amount for it taken from the core
            // configuration.
            if (!goalTargetData.characterRewardIsCards)
            {
                UserData.current.AddUpgradeable(new Character(goalTargetData.rewardCharacter), true,  greenSource, goalTargetData.name);
            }
            else
            {
                int cardReward       = DataManager.instance.coreConfigurationData.GetCardRewardForUnlockedCharacter(goalTargetData.rewardCharacter);
                string characterName = goalTargetData.rewardCharacter.displayName;
                UserData.current.cards.AddCards(goalTargetData.rewardCharacter, cardReward, true, greenSource, characterName, "goal", goalTargetData.name);
            }
        }
        else if (goalTargetData.rewardCrate != null)
        {
            // open crate provides crate goal links interms of source
            _crateDialogCompleted = false;
            ScreenManager.instance.RewardAndShowCrateDialog(goalTargetData.rewardCrate, "Goal", goalTargetData.name, "Crate Reward", string.Empty, string.Empty, false, CrateDialogClosed);

            // Yields one frame at a time until CrateDialogClosed runs.
            while (!_crateDialogCompleted)
            {
                yield return null;
            }
        }
        else if (goalTargetData.rewardAsset != null)
        {
            bool complete = false;

            // Example: a caller that passes 250 gets 250 as the quantity; with the default
            // double.MinValue, the asset computes its own quantity.
            bool hasPrecalculatedAmount = precalculatedRewardAmount != double.MinValue;
            double rewardQuantity       = hasPrecalculatedAmount ? precalculatedRewardAmount : goalTargetData.rewardAsset.GetRewardItemQuantity();

            // The completion callback sets the local flag that the loop below waits on.
            LootExplosion.Explode(LootType.card,
                                  new LootCardData(goalTargetData.rewardAsset, rewardQuantity),
                                  new LootExplosion.SpawnParameters(lootExplosionPosition, "Products"),
                                  new LootExplosion.MentorParameters(true, "Goal Reward", goalTargetData.name),
                                  new LootExplosion.OffsetParameters(false, -1),
                                  complete: () => complete = true);

            while (!complete)
            {
                yield return null;
            }
        }
        else if (goalTargetData.rewardCurrency != UserData.Currency.None && goalTargetData.rewardAmount != null)
        {
            bool complete = false;
            double rewardAmount;

            if (goalTargetData.rewardCurrency == UserData.Currency.Cash)
            {
                // The balance is credited at once, and an offset of minus the same amount is
                // registered under groupId. The two cancel out until the explosion's completion
                // callback clears the offset.
                rewardAmount = goalTargetData.rewardAmount.Evaluate();
                UserData.current.AddCurrency(UserData.Currency.Cash, rewardAmount);
                int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -rewardAmount);
                LootExplosion.Explode(LootType.cash,
                                      rewardAmount,
                                      new LootExplosion.SpawnParameters(lootExplosionPosition, "Products"),
                                      new LootExplosion.MentorParameters(true, "Goal Reward", goalTargetData.name),
                                      new LootExplosion.OffsetParameters(true, groupId),
                                      complete: () =>
                                      {
                                          complete = true;
                                          UserData.current.ClearCurrencyOffset(groupId);
                                      });
            }
            else if (goalTargetData.rewardCurrency == UserData.Currency.HashCoins)
            {
                rewardAmount = goalTargetData.rewardAmount.Evaluate();
                UserData.current.AddCurrency(UserData.Currency.HashCoins, rewardAmount);
                int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.HashCoins, -rewardAmount);
                LootExplosion.Explode(LootType.hashcoins,
                                      rewardAmount,
                                      new LootExplosion.SpawnParameters(lootExplosionPosition, "Products"),
                                      new LootExplosion.MentorParameters(true, "Goal Reward", goalTargetData.name),
                                      new LootExplosion.OffsetParameters(true, groupId),
                                      complete: () =>
                                      {
                                          complete = true;
                                          UserData.current.ClearCurrencyOffset(groupId);
                                      });
            }
            else if (goalTargetData.rewardCurrency == UserData.Currency.Liquor)
            {
                rewardAmount = goalTargetData.rewardAmount.Evaluate();
                UserData.current.AddCurrency(UserData.Currency.Liquor, rewardAmount);
                int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, -rewardAmount);
                LootExplosion.Explode(LootType.liquor,
                                      rewardAmount,
                                      new LootExplosion.SpawnParameters(lootExplosionPosition, "Products"),
                                      new LootExplosion.MentorParameters(true, "Goal Reward", goalTargetData.name),
                                      new LootExplosion.OffsetParameters(true, groupId),
                                      complete: () =>
                                      {
                                          complete = true;
                                          UserData.current.ClearCurrencyOffset(groupId);
                                      });
            }
            else
            {
                // Any other currency grants nothing and does not wait.
                complete = true;
            }

            while (!complete)
            {
                yield return null;
            }
        }

        // The reveal plays only for whole-character rewards. The wait ends when
        // ClearAddedCharacter, the reveal's callback, sets the field back to null.
        if (null != _newlyAddedCharacter && !goalTargetData.characterRewardIsCards)
        {
            ScreenManager.instance.StartCharacterRevealSequence(_newlyAddedCharacter, ClearAddedCharacter);
            while (null != _newlyAddedCharacter)
            {
                yield return null;
            }
        }

        // Goals are refreshed with mentor events on, so goals picked to replace this one send
        // GoalBegin events right after its GoalComplete event.
        SendGoalCompleteEvent(goalTargetData);
        UpdateGoals(true);

        // inform the goalService that another goal was completed -- used mostly by reactions
        if (onGoalCompleted != null)
        {
            onGoalCompleted.Invoke(goalTargetData);
        }

        // Disabled again because listeners of onGoalCompleted run before the plot point.
        HudManager.instance.DisableScreenButtons();
        _goalPlotPointPending = false;

        if (ScreenManager.instance.currentScreenID == ScreenID.Map)
        {
            ScreenManager.instance.mapScreen.UpdateAllMapPanelsGoalComplete();
        }

        // Looked up again after UpdateGoals, so it reads UserData.current.goal as it stands after
        // the refresh.
        PlotPointSequenceData plotPointSequenceData = SeasonService.instance.currentSeasonData.GetGoalPlotPointSequenceData(UserData.current.goal);

        if (plotPointSequenceData != null)
        {
            bool complete = false;
            // EnableScreenButtons is handed to the overlay, and the completion callback ends the
            // wait loop below.
            PlotPointDialog.ShowOverlaySequence(plotPointSequenceData, EnableScreenButtons, () => complete = true, true);

            while (!complete)
            {
                yield return null;
            }
        }
        else
        {
            EnableScreenButtons();
        }
    }

    private void EnableScreenButtons()
    {
        // Leaves it to HudManager to decide whether the buttons come back.
        HudManager.instance.ConditionalEnableScreenButtons();
    }

    /// <summary>
    /// Every five seconds, cancels the current cash-goal notification and schedules a new one for
    /// the soonest completion among the three goal states. Example: 120 s, 45 s and
    /// TimeSpan.MaxValue schedule one notification 45 s out. Nothing is scheduled while no progress
    /// data exists.
    /// </summary>
    private IEnumerator ScheduleGoalNotification()
    {
        while (true)
        {
            if (UserData.current.currentUserDataProgress != null)
            {
                // Content mode Permanent uses "CashGoalReady". Every other mode uses
                // "EventCashGoalReady".
                string goalKey = UserData.current.contentMode == UserData.Content.Permanent ? "CashGoalReady" : "EventCashGoalReady"; 
                LocalNotificationService.instance.CancelNotification(goalKey);

                TimeSpan ts1 = UserData.current.easyGoalState.GetTimeUntilGoalIsComplete();
                TimeSpan ts2 = UserData.current.mediumGoalState.GetTimeUntilGoalIsComplete();
                TimeSpan ts3 = UserData.current.hardGoalState.GetTimeUntilGoalIsComplete();

                TimeSpan ts = GetMinTimeSpan(ts1, ts2, ts3);

                // MaxValue means no goal had a time. Times of five seconds or less leave the
                // notification cancelled. The cast to long drops fractions, so 45.8 s becomes 45.
                if (ts != TimeSpan.MaxValue && ts.TotalSeconds > NOTIFICATION_INTERVAL)
                {
                    LocalNotificationService.instance.ScheduleNotification(goalKey, (long)ts.TotalSeconds);
                }
            }

            yield return new WaitForSeconds(NOTIFICATION_INTERVAL);
        }
    }

    /// <summary>
    /// Returns TimeSpan.MaxValue for a null or empty array; otherwise it does a linear scan for the
    /// smallest value.
    /// </summary>
    private TimeSpan GetMinTimeSpan(params TimeSpan[] elements)
    {
        if (elements == null || elements.Length == 0)
        {
            return TimeSpan.MaxValue;
        }

        TimeSpan tsMin = elements[0];

        for (int i = 1; i < elements.Length; i++)
        {
            if (elements[i] < tsMin)
            {
                tsMin = elements[i];
            }
        }

        return tsMin;
    }

    /// <summary>
    /// Returns without effect when the business, its data or its map panel is null. Otherwise, when
    /// the business is not purchased or not built, it tops cash up to buyingCost and buys through
    /// the panel's buy handler.
    /// </summary>
    private void PurchaseBusinessHelper(Business business, MapPanelItem mapItem, string source, string subsource)
    {
        if (business == null || business.businessData == null || mapItem == null) return;

        if (!business.purchased || !business.isBuilt)
        {
            double costToBuy = business.businessData.buyingCost;
            double userCash = UserData.current.cash;
            if (costToBuy > userCash)
            {
                double amountToPurchaseBusiness = costToBuy - userCash;
                UserData.current.AddCurrency(UserData.Currency.Cash, amountToPurchaseBusiness, true, source, subsource);
            }
            mapItem.BuyButtonTapped();
        }
    }

    /// <summary>
    /// Loops one level at a time. For each level it tops cards, liquor and cash up to that level's
    /// costs and then calls Upgrade(false). The loop ends only when character.level reaches
    /// targetLevel.
    /// </summary>
    private void UpgradeCharacterHelper(Character character, int targetLevel, string source, string subsource)
    {
        if (character == null) return;

        while (character.level < targetLevel)
        {
            UpgradeCosts upgradeCost = character.GetUpgradeCosts();
            IProgressData characterData = character.GetDataAsset();
            // Make sure we have cards
            int cardsForCharacter = UserData.current.cards.GetCardAmount(characterData.GetLegacyCardType());
            if (cardsForCharacter < upgradeCost.cards)
            {
                int differenceInCards = upgradeCost.cards - cardsForCharacter;
                UserData.current.cards.AddCards(characterData, differenceInCards, true, source, subsource);
            }
            // Make sure we have liquor to upgrade
            double liquor = UserData.current.GetCurrencyQuantity(UserData.Currency.Liquor);
            if (liquor < upgradeCost.liquor)
            {
                double liquorDifference = upgradeCost.liquor - liquor;
                UserData.current.AddCurrency(UserData.Currency.Liquor, liquorDifference, true, source, subsource);
            }
            // Make sure we have cash to upgrade
            double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);
            if (cash < upgradeCost.cash)
            {
                double cashDifference = upgradeCost.cash - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, cashDifference, true, source, subsource);
            }
            // Upgrade
            character.Upgrade(false);
        }
    }

    /// <summary>
    /// The number of upgrades is fixed up front from targetLevel minus the current level. Example:
    /// level 4 with target 7 gives three iterations, each topping cash up to the cost from
    /// MultiBuyService and then pressing the panel's upgrade handler.
    /// </summary>
    private void UpgradeBusinessHelper(Business business, MapPanelItem mapItem, int targetLevel, string source, string subsource)
    {
        if (business == null || business.businessData == null || mapItem == null) return;

        if (business.level < targetLevel)
        {
            int upgradesRemaining = targetLevel - business.level;
            for (int i = 0; i < upgradesRemaining; i++)
            {
                int unused = 0;
                double cost = MultiBuyService.instance.GetCost(business, false, ref unused);

                double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);

                if (cash < cost)
                {
                    double amountToUpgradeBusiness = cost - cash;                                    
                    UserData.current.AddCurrency(UserData.Currency.Cash, amountToUpgradeBusiness, true, source, subsource);
                }
                mapItem.UpgradeButtonTapped();
            }
        }
    }

    private void UpgradeBusinessCardHelper(Business business, int targetLevel, string source, string subsource)
    {
        if (business == null) return;

        // Uses GetUpgradeLevel rather than level; a target at or below the current upgrade level
        // means no iterations.
        int upgradesRemaining = targetLevel - business.GetUpgradeLevel();

        for (int i = 0; i < upgradesRemaining; i++)
        {
            // Costs are read fresh on every iteration because each upgrade changes them.
            UpgradeCosts upgradeCost = business.GetUpgradeCosts();
            IProgressData businessData = business.businessData;
            // Make sure we have cards
            int cardsForBusiness = UserData.current.cards.GetCardAmount(businessData.GetLegacyCardType());
            if (cardsForBusiness < upgradeCost.cards)
            {
                int differenceInCards = upgradeCost.cards - cardsForBusiness;
                UserData.current.cards.AddCards(businessData, differenceInCards, true, source, subsource);
            }
            // Make sure we have liquor
            double liquor = UserData.current.GetCurrencyQuantity(UserData.Currency.Liquor);
            if (liquor < upgradeCost.liquor)
            {
                double liquorDifference = upgradeCost.liquor - liquor;
                UserData.current.AddCurrency(UserData.Currency.Liquor, liquorDifference, true, source, subsource);
            }
            // Make sure we have cash
            double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);
            if (cash < upgradeCost.cash)
            {
                double cashDifference = upgradeCost.cash - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, cashDifference, true, source, subsource);
            }
            business.Upgrade(false);
        }
    }

    /// <summary>
    /// When canAutoCollect is false, it tops cash up to the evaluated auto-collect cost and raises
    /// the required character to its required level first. PurchaseAutoCollect is called either
    /// way.
    /// </summary>
    private void PurchaseAutoCollectHelper(Business business, string source, string subsource)
    {
        if (business == null || business.businessData == null) return;

        ActiveBusinessData activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(business.businessData);
        if (!activeBusinessData.canAutoCollect)
        {
            double cash     = UserData.current.cash;
            double costToBuy = activeBusinessData.autoCollectCost.Evaluate();
            if (cash < costToBuy)
            {
                double difference = costToBuy - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, difference, true, source, subsource);
            }

            int requiredLevel   = activeBusinessData.requiredCharacterLevel;
            int currentLevel    = activeBusinessData.requiredCharacter.level;
            if (currentLevel < requiredLevel)
            {
                Character requiredCharacter = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, 
                                                                                                  activeBusinessData.requiredCharacter);
                UpgradeCharacterHelper(requiredCharacter, requiredLevel, source, subsource);
            }
        }

        business.PurchaseAutoCollect();
    }

    /// <summary>
    /// Grants one reward with the same precedence as CompleteGoalSequence, without animation and
    /// without marking the goal complete. A character is added only if it can be unlocked. Asset
    /// rewards need rewardAmount, and the cast to int truncates, so 12.9 gives 12 cards.
    /// </summary>
    private void GiveAwardsForGoal(GoalTargetData goal, string source, string subsource)
    {
        if (goal == null)
        {
            return;
        }

        if (goal.rewardCharacter != null)
        {
            if (goal.rewardCharacter.CanUnlock())
            {
                UserData.current.AddUpgradeable(new Character(goal.rewardCharacter), true, source, subsource);
            }
        }
        else if (goal.rewardCrate != null)
        {
            GiveAwardsForCrate(goal.rewardCrate, source, subsource);
        }
        else if (goal.rewardAsset != null && goal.rewardAmount != null)
        {
            UserData.current.cards.AddCards(goal.rewardAsset, (int)goal.rewardAmount.Evaluate(), true, source, subsource);
        }
        else if (goal.rewardCurrency != UserData.Currency.None && goal.rewardAmount != null)
        {
            UserData.current.AddCurrency(goal.rewardCurrency, goal.rewardAmount.Evaluate(), true, source, subsource);
        }
    }

    /// <summary>
    /// Cash is uniform between the evaluated minimum and maximum. Example: min 100, max 500 and
    /// Random.value 0.25 give 100 + 0.25 × 400 = 200. Each weighted item then generates and grants
    /// its reward, and the generated items are collected for the TrunkOpenedEvent. That event is
    /// sent even when the cash amount is 0.
    /// </summary>
    private void GiveAwardsForCrate(CrateData crate, string source, string subsource)
    {
        if (crate != null)
        {
            List<CrateItemDataBase> rewardList = new List<CrateItemDataBase>();
            
            // Handle Cash reward
            double cashRewardAmount = 0;

            if (crate.minimumCashReward != null && crate.maximumCashReward != null && crate.maximumCashReward.Evaluate() >= 0)
            {
                cashRewardAmount = (UnityEngine.Random.value * (crate.maximumCashReward.Evaluate() - crate.minimumCashReward.Evaluate())) + crate.minimumCashReward.Evaluate();
                UserData.current.AddCurrency(UserData.Currency.Cash, cashRewardAmount, true, source, subsource);
            }
            // Handle other crate drops
            List<CrateItemDataBase> crateItems = crate.GetCrateWeightedContents();

            foreach (CrateItemDataBase crateItem in crateItems)
            {
                // Will also reward player with rewarding item..
                CrateItemDataBase item = crateItem.GenerateReward();

                rewardList.Add(item);

                double quantity = item.GetRewardItemQuantity();
                crateItem.RewardPlayer(quantity, source, subsource);
            }

            // Send Crate mentor event for aggregation
            Mentor.Instance.SendEvent(new TrunkOpenedEvent(source,
                                                           subsource,
                                                           crate.crateType.ToString(),
                                                           crate.name,
                                                           cashRewardAmount,
                                                           rewardList));
        }
    }
}
