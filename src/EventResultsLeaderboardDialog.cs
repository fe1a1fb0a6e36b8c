/*
 * Final-results leaderboard dialog for a finished event. Both views are pointed at the event's end
 * time. Setup works out whether the active player earned a reward in order to label the continue
 * button. The layout field decides whether the close button or the continue button is shown.
 * Continue raises OnCollect with the world positions of the reward transforms, then closes through
 * the same handler as the close button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventResultsLeaderboardDialog : AbstractLeaderboardDialog {

    /// <summary>
    /// View shows only the close button; CollectRewards shows only the continue button.
    /// </summary>
    public enum Layout {
        View,
        CollectRewards
    }

    #region Data

    [Header("Leaderboards")]
    [SerializeField]
    private FacebookResultsLeaderboard _friendsLeaderboard;
    [SerializeField]
    private GlobalResultsLeaderboard _globalResultsLeaderboard;

    [Header("Event Results Leaderboard UI")]
    [SerializeField]
    private TextMeshProUGUI _eventResultsHeaderText;
    [SerializeField]
    private Button _closeButton;
    [SerializeField]
    private Button _rewardsButton;
    [SerializeField]
    private TextMeshProUGUI _rewardsButtonText;
    /// <summary>
    /// Transforms whose world positions are passed with OnCollect.
    /// </summary>
    [SerializeField]
    protected Transform[] _rewardExplosionTransforms;

    [SerializeField, Tooltip("Collect Rewards layout hides the X button and shows the Continue To Rewards button. View layout is the opposite.")]
    private Layout _layout = Layout.CollectRewards;

    #endregion

    #region Events

    /// <summary>
    /// Receives one world position for each reward transform, in array order.
    /// </summary>
    public event Action<Vector2[]> OnCollect;

    #endregion

    #region Properties

    public Transform[] rewardExplosionTransforms {
        get { return _rewardExplosionTransforms; }
    }

    protected override ILeaderboardView friendsLeaderboard {
        get { return _friendsLeaderboard; }
    }

    protected override ILeaderboardView globalLeaderboard {
        get { return _globalResultsLeaderboard; }
    }

    #endregion

    #region Methods

    public static void ShowDialog(Action<DialogBase> onClose = null) {
        ShowLeaderboardDialog<EventResultsLeaderboardDialog>("EventResultsLeaderboardDialog", onClose);
    }

    /// <summary>
    /// Checks for null because the buttons may already be destroyed.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();

        if (_closeButton != null) {
            _closeButton.onClick.RemoveListener(HandleCloseButtonPress);
        }

        if(_rewardsButton != null) {
            _rewardsButton.onClick.RemoveListener(HandleCloseButtonPress);
        }
    }

    /// <summary>
    /// The reward is looked up only when results exist and a reward list is present; otherwise
    /// hasRewards stays false and the button reads "done". The lookup uses the count of ranked
    /// entries and the active entry's rank.
    /// </summary>
    public override void Setup() {        
        bool hasRewards = false;

        LeaderboardResults leaderboardResults = EventService.main.GetLeaderboardResults();
        RewardsTiersData rewardsTiersData = UserData.current.eventSummaryState.leaderboardRewardList;
        if (leaderboardResults.HasResults() && rewardsTiersData != null) {
            hasRewards = rewardsTiersData.GetReward(leaderboardResults.numberOfRankedEntries, leaderboardResults.activeEntry.rank).rewardTier.hasReward;
        }

        _eventResultsHeaderText.text = DataManager.instance.leaderboardConfigurationData.leaderboardFinalResultsTitle;
        _rewardsButtonText.text = hasRewards ? DataManager.instance.leaderboardConfigurationData.continueToRewards : DataManager.instance.uiLocalizationSettings.done;

        _closeButton.onClick.AddListener(HandleCloseButtonPress);
        _rewardsButton.onClick.AddListener(HandleContinueButtonPress);

        // Each layout shows exactly one of the two buttons; Setup has already attached listeners
        // to both.
        switch (_layout) {
            case Layout.View:
                _closeButton.gameObject.SetActive(true);
                _rewardsButton.gameObject.SetActive(false);
                break;

            case Layout.CollectRewards:
                _closeButton.gameObject.SetActive(false);
                _rewardsButton.gameObject.SetActive(true);
                break;
        }

        // Results are read at the event end time rather than now; this must happen before
        // base.Setup loads the views.
        _friendsLeaderboard.dateTargets = LeaderboardDateTargets.EventEndTime;
        _globalResultsLeaderboard.dateTargets = LeaderboardDateTargets.EventEndTime;

        base.Setup();
    }

    /// <summary>
    /// Copies each transform's position into a Vector2, so z is dropped; the array is as long as
    /// the transform array.
    /// </summary>
    protected Vector2[] CreateWorldPointsForRewards() {
        Vector2[] points = new Vector2[_rewardExplosionTransforms.Length];
        for (int i = 0; i < points.Length; ++i) {
            points[i] = _rewardExplosionTransforms[i].position;
        }

        return points;
    }

    /// <summary>
    /// Listeners get the points before the dialog closes.
    /// </summary>
    private void HandleContinueButtonPress() {
        if (OnCollect != null) {
            OnCollect(CreateWorldPointsForRewards());
        }

        HandleCloseButtonPress();
    }

    #endregion
}
