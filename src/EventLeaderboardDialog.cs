/*
 * Leaderboard dialog for a running event. It supplies a Facebook friends view and a global view
 * and points both at the current UTC time. Setup does its own wiring first and calls base.Setup
 * last, so each view already has its date targets before the tab setup loads it. The rewards
 * button appears only when the event defines leaderboard rewards, and the bottom edge of the
 * global list moves to match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventLeaderboardDialog : AbstractLeaderboardDialog {

    #region Data

    [Header("Leaderboards")]
    [SerializeField]
    private FacebookEventLeaderboard _friendsLeaderboard;
    [SerializeField]
    private GlobalLeaderboard _globalLeaderboard;

    [Header("Event Leaderboard UI")]
    [SerializeField]
    private Button _closeButton;
    [SerializeField]
    private Button _rewardsButton;
    [SerializeField]
    private TextMeshProUGUI _rewardButtonText;
    [SerializeField]
    private FacebookLiquorBonusDisplay _liquorBonusDisplay;

    /// <summary>
    /// Bottom offsets, written to offsetMin.y of the global list, depending on whether the rewards
    /// button is shown.
    /// </summary>
    [SerializeField]
    private float _globalListBottomWithRewardsButton;
    [SerializeField]
    private float _globalListBottomWithoutRewardsButton;
    [SerializeField]
    private RectTransform _globalListTransform;

    #endregion

    #region Properties

    protected override ILeaderboardView friendsLeaderboard {
        get { return _friendsLeaderboard; }
    }

    protected override ILeaderboardView globalLeaderboard {
        get { return _globalLeaderboard; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Opens this dialog, or attaches onClose if it is already open.
    /// </summary>
    public static void ShowDialog(Action<DialogBase> onClose = null) {
        ShowLeaderboardDialog<EventLeaderboardDialog>("EventLeaderboardDialog", onClose);
    }

    /// <summary>
    /// The rewards button loses all of its listeners here, not only the one Setup added.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();

        UserData.current.facebookConnectState.onFriendsCountChanged -= HandleFriendsCountChanged;

        _rewardsButton.onClick.RemoveAllListeners();

        if (_closeButton != null) {
            _closeButton.onClick.RemoveListener(HandleCloseButtonPress);
        }
    }

    /// <summary>
    /// Must end with base.Setup: the base tab setup loads the views, so the date targets have to be
    /// set before it runs.
    /// </summary>
    public override void Setup() {

        UserData.current.facebookConnectState.onFriendsCountChanged += HandleFriendsCountChanged;      

        _closeButton.onClick.AddListener(HandleCloseButtonPress);

        _friendsLeaderboard.dateTargets = LeaderboardDateTargets.UtcNow;
        _globalLeaderboard.dateTargets = LeaderboardDateTargets.UtcNow;

        _rewardButtonText.text = DataManager.instance.uiLocalizationSettings.leaderboardRewards;
        _rewardsButton.onClick.AddListener(HandleRewardsPressed);

        // Without leaderboard rewards the button is hidden, and the list is given the offset meant
        // for the layout without it.
        if(!DataManager.instance.eventData.milestoneSettings.HasLeaderboardRewards()) {
            _globalListTransform.offsetMin = new Vector2( _globalListTransform.offsetMin.x, _globalListBottomWithoutRewardsButton );
            _rewardsButton.gameObject.SetActive( false );
        }
        else {
            _globalListTransform.offsetMin = new Vector2( _globalListTransform.offsetMin.x, _globalListBottomWithRewardsButton );
        }

        base.Setup();
    }

    /// <summary>
    /// Shows the configured bonus amount whenever the friends count changes.
    /// </summary>
    private void HandleFriendsCountChanged(int friendsCount) {
        int liquorBonus = DataManager.instance.facebookFriendsConfigurationData.liquorBonus;

        _liquorBonusDisplay.SetAmount(liquorBonus);
    }

    /// <summary>
    /// Shows the rewards dialog synchronously and sets it up in the callback.
    /// </summary>
    private void HandleRewardsPressed() {
        ScreenManager.instance.ShowDialogSync<LeaderboardRewardsDialog>(
             "LeaderboardRewardsDialog",
             true, true,
             dialog => {
                 dialog.Setup();
             });
    }

    #endregion
}
