/*
 * Drives the goal panel on the HUD: it shows up to three goal items (easy, medium and hard), plus
 * a season-progress display or an event reward tracker depending on the content mode. Setup
 * subscribes to user-data, goal-service and per-business events, and every one of those handlers
 * funnels into UpdateHud. UpdateHud is throttled: calls that come too soon only set a flag, and
 * Update replays that flag later. Cleanup must be called before Setup can run again, because the
 * _isSetup flag makes a second Setup do nothing. A content-mode change does this pairing itself,
 * tearing down and rebuilding the subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class GoalDisplay : MonoBehaviour
{
    [Header("Goals")]
    [SerializeField] [FormerlySerializedAs("_animator")] private Animator _goalPanelAnimator;
    [SerializeField] private GoalDisplayItem _easyGoalItem;
    [SerializeField] private GoalDisplayItem _mediumGoalItem;
    [SerializeField] private GoalDisplayItem _hardGoalItem;
    [SerializeField] private GameObject _goalPanel;

    [Header("Permanent Content Progress")] [SerializeField] private SeasonProgressDisplay _seasonProgress;
    [Header("Event Progress")] [SerializeField] private RewardTrackerDisplay _rewardTracker;
    
    /// <summary>
    /// Exposes the serialized event tracker and the boss button owned by the season display, so
    /// callers do not need their own references to those children.
    /// </summary>
    public RewardTrackerDisplay rewardTracker { get { return _rewardTracker; } }
    public Button bossFightButton {get { return _seasonProgress.bossFightButton; } }

    /// <summary>
    /// Guards Setup against running twice, which would attach every event handler a second time and
    /// double each HUD refresh.
    /// </summary>
    private bool _isSetup = false;
    private float _lastHudUpdateTime;
    private bool _updateHudWhenPossible;
    /// <summary>
    /// Minimum gap in seconds between two HUD refreshes, measured on Time.realtimeSinceStartup.
    /// </summary>
    private float _timeBetweenHudUpdates = .2f;

    /// <summary>
    /// Only acts when not already set up, so repeated calls are harmless until Cleanup clears the
    /// flag.
    /// </summary>
    public void Setup()
    {
        if (!_isSetup)
        {
            UserData.current.onContentChanged += OnContentChangedHandler;
            GoalService.instance.onHideGoal += HideGoal;
            GoalService.instance.onGoalReady += HandleGoalReady;
            GoalService.instance.onGoalCompleted += HandleGoalChange;
            // Goal requirements are rechecked only when the service already holds goals, before
            // the panel is drawn.
            if (GoalService.instance.hasCurrentGoals)
            {
                GoalService.instance.CheckGoalRequirements();
                GoalService.instance.AutomateDisplay(true);
            }

            UserData.current.onCashChanged += HandleUserValueChanged;
            UserData.current.onLiquorsChanged += HandleUserValueChanged;
            UserData.current.onGlobalBonusChanged += UpdateHud;
            UserData.current.onCharacterAdded += HandleCharacterAdded;
            UserData.current.cards.onCardsChanged += UpdateHud;
            UserData.current.onAscensionStarted += HandleNewSeason;

            // Handlers are attached to the businesses of the content that is current at this
            // moment, and HandleContentChanged depends on that to know which list to detach from
            // later.
            foreach (Business business in UserData.current.businesses)
            {
                business.onAutoCollectPurchased += HandleBusinessChange;
                business.onUpgraded += HandleIUpgradableChange;
                business.onBusinessBuilt += HandleBusinessChange;
                business.onCustomersAdded += HandleBusinessChange;
            }

            // Content mode is applied before the first UpdateHud, so the matching progress child
            // is active when it refreshes.
            SetupContentMode();
            UpdateHud();

            _goalPanelAnimator.SetTrigger("GoalPanelOpen");

            // Items without goal data ignore SetState, so only items that already hold a goal
            // receive the trigger.
            _easyGoalItem.SetState("Opened");
            _mediumGoalItem.SetState("Opened");
            _hardGoalItem.SetState("Opened");

            _isSetup = true;
        }
    }
    
    /// <summary>
    /// Handlers were attached to the businesses of the previous content, so they are removed from
    /// that content's list here, because Cleanup only walks UserData.current.businesses. Cleanup
    /// then clears _isSetup so that Setup can subscribe again for the new mode.
    /// </summary>
    private void OnContentChangedHandler(UserData.Content newMode, UserData.Content oldMode)
    {
        try
        {
            var previousState = UserData.current.GetUserProgressDataFromContent(oldMode);

            if (previousState != null)
            {
                foreach (Business business in previousState.businesses)
                {
                    business.onAutoCollectPurchased -= HandleBusinessChange;
                    business.onUpgraded -= HandleIUpgradableChange;
                    business.onBusinessBuilt -= HandleBusinessChange;
                    business.onCustomersAdded -= HandleBusinessChange;
                }
            }

            Cleanup();
            Setup();

            Debug.Log("GoalDisplay is refreshing since content changed.");
        }
        catch (Exception e)
        {
            Debug.LogError("GoalDisplay.OnContentChangedHandler:\n" + e);
        }
    }

    /// <summary>
    /// Switches between the season display (permanent content) and the reward tracker (time-limited
    /// event). Any other mode leaves both objects as they were.
    /// </summary>
    private void SetupContentMode()
    {
        switch (UserData.current.contentMode) {
            case UserData.Content.Permanent:
                _rewardTracker.gameObject.SetActive(false);
                _seasonProgress.gameObject.SetActive(true);
                break;
                
            case UserData.Content.TimeLimitedEvent:
                _rewardTracker.gameObject.SetActive(true);
                _rewardTracker.Setup(DataManager.instance.eventMilestoneSettings);
                _seasonProgress.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Removing a handler that was never added is a no-op for C# events, so this is safe to call
    /// even when Setup did not run.
    /// </summary>
    public void Cleanup()
    {
        UserData.current.onContentChanged -= OnContentChangedHandler;
        GoalService.instance.onHideGoal -= HideGoal;
        GoalService.instance.onGoalReady -= HandleGoalReady;
        GoalService.instance.onGoalCompleted -= HandleGoalChange;
        
        UserData.current.onCashChanged -= HandleUserValueChanged;
        UserData.current.onLiquorsChanged -= HandleUserValueChanged;
        UserData.current.onGlobalBonusChanged -= UpdateHud;
        UserData.current.onCharacterAdded -= HandleCharacterAdded;
        UserData.current.cards.onCardsChanged -= UpdateHud;
        UserData.current.onAscensionStarted -= HandleNewSeason;
        
        foreach (Business business in UserData.current.businesses)
        {
            business.onAutoCollectPurchased -= HandleBusinessChange;
            business.onUpgraded -= HandleIUpgradableChange;
            business.onBusinessBuilt -= HandleBusinessChange;
            business.onCustomersAdded -= HandleBusinessChange;
        }
        
        _rewardTracker.Cleanup();
        _easyGoalItem.Cleanup();
        _mediumGoalItem.Cleanup();
        _hardGoalItem.Cleanup();

        _isSetup = false;
    }

    /// <summary>
    /// Replays a refresh that UpdateHud deferred, once the throttle gap has passed.
    /// </summary>
    private void Update()
    {
        if (_updateHudWhenPossible && Time.realtimeSinceStartup - _lastHudUpdateTime >= _timeBetweenHudUpdates)
        {
            _updateHudWhenPossible = false;
            UpdateHud();
        }
    }

    /// <summary>
    /// Example: a refresh at t=1.00 s runs and stores 1.00. A call at t=1.10 s is only 0.10 s
    /// later, so it sets _updateHudWhenPossible instead. Update then runs the deferred refresh on
    /// the first frame at or after t=1.20 s.
    /// </summary>
    public void UpdateHud()
    {
        if (Time.realtimeSinceStartup - _lastHudUpdateTime >= _timeBetweenHudUpdates)
        {
            // For now only permanent needs season progress, will need to update for whatever non permanent situations
            // use season goal progress (like events)
            if (UserData.current.contentMode == UserData.Content.Permanent)
            {
                _seasonProgress.UpdateHud();
            }

            UpdateGoals();

            _lastHudUpdateTime = Time.realtimeSinceStartup;
        }
        else
        {
            _updateHudWhenPossible = true;
        }
    }

    /// <summary>
    /// The panel is first shown only while the user's goal index is below the season total. It is
    /// then forced hidden if the service offers no target at all.
    /// </summary>
    private void UpdateGoals()
    {
        int goalsUntilComplete = SeasonService.instance.currentSeasonData.goalsUntilComplete;
        int totalGoals = SeasonService.instance.currentSeasonData.totalGoalsInSeason;
        int currentGoal = UserData.current.goal;

        _goalPanel.SetActive(currentGoal < totalGoals);
        UpdateGoal(_easyGoalItem, GoalService.instance.easyGoalTargetData);
        UpdateGoal(_mediumGoalItem, GoalService.instance.mediumGoalTargetData);
        UpdateGoal(_hardGoalItem, GoalService.instance.hardGoalTargetData);
        
        if (GoalService.instance.easyGoalTargetData == null 
            && GoalService.instance.mediumGoalTargetData == null 
            && GoalService.instance.hardGoalTargetData == null)
        {
            _goalPanel.SetActive(false);
        }
    }
    
    /// <summary>
    /// When the item is empty or holds different data, it is cleared and then either rebuilt for
    /// the new target or hidden when there is no target. When the data is unchanged, the item only
    /// refreshes its progress.
    /// </summary>
    private void UpdateGoal(GoalDisplayItem goalItem, GoalTargetData targetData)
    {
        if (goalItem.goalTargetData == null || goalItem.goalTargetData != targetData)
        {
            goalItem.Cleanup();
            if (targetData != null)
            {
                goalItem.gameObject.SetActive(true);
                goalItem.Setup(targetData);
            }
            else
            {
                goalItem.gameObject.SetActive(false);
            }
        }
        else
        {
            goalItem.Refresh();
        }
    }
    
    /// <summary>
    /// Checks the items in easy, medium, hard order and returns the first match, or null. A null
    /// argument matches the first item that holds no data.
    /// </summary>
    public GoalDisplayItem GetGoalDisplayFromData(GoalTargetData goalData)
    {
        if (goalData == _easyGoalItem.goalTargetData)
        {
            return _easyGoalItem;
        }
        
        if (goalData == _mediumGoalItem.goalTargetData)
        {
            return _mediumGoalItem;
        }
        
        if (goalData == _hardGoalItem.goalTargetData)
        {
            return _hardGoalItem;
        }

        return null;
    }

    public void SetGoalActive(bool state)
    {
        gameObject.SetActive(state);
    }

    /// <summary>
    /// Plays the panel's hidden animation and leaves the goal items' state as it is.
    /// </summary>
    public void HideGoal()
    {
        _goalPanelAnimator.SetTrigger("Hidden");
    }

    // ### Handlers

    private void HandleNewSeason()
    {
        _seasonProgress.HandleNewSeason();
        UpdateHud();
    }

    private void HandleCharacterAdded(Character obj)
    {
        UpdateHud();
    }

    private void HandleGoalReady(GoalTargetData obj)
    {
        UpdateHud();
    }

    private void HandleGoalChange(GoalTargetData obj)
    {
        UpdateHud();
    }

    private void HandleUserValueChanged(UserData user, double value)
    {
        UpdateHud();
    }

    private void HandleBusinessChange(Business obj)
    {
        UpdateHud();
    }

    private void HandleIUpgradableChange(IUpgradeable obj)
    {
        UpdateHud();
    }
}
