/*
 * Shows a leaderboard dialog with two tabs, friends and global, whose views are supplied by
 * subclasses through the two abstract properties. Setup must run once after the dialog is shown.
 * It clears both views' caches, subscribes to logout and error events, adds any event background,
 * and then picks the starting tab from two feature flags. Focusing a tab resets the other tab's
 * view, then loads and refreshes the focused one. Error dialogs raise a counted overlay, and
 * closing one resets the failed view. OnDestroy undoes every subscription made in Setup.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using TMPro;
using SoltaVex.Services.Mentor;

public abstract class AbstractLeaderboardDialog : DialogBase {

    #region Data
    /// <summary>
    /// Action name sent to Mentor when the user switches tabs; the tab name ("global" or "social")
    /// goes with it as the value.
    /// </summary>
    private static string LeaderboardSwitchMentorAction = "switchLeaderboard";

    [Space, Header("UI")]
    [SerializeField,FormerlySerializedAs("_backgroundImageContainer")]
    protected RectTransform _eventBackgroundContainer;
    [SerializeField]
    protected GameObject _overlay;
    [SerializeField]
    protected TabGroup _tabGroup;
    [SerializeField]
    protected SingleTab _globalTab;
    [SerializeField]
    protected TextMeshProUGUI _globalTabText;
    [SerializeField]
    protected SingleTab _friendsTab;
    [SerializeField]
    protected TextMeshProUGUI _friendsTabText;
    /// <summary>
    /// Number of open requests for the overlay; the overlay stays active while this is above zero.
    /// </summary>
    private int _numOfOverlayRequests = 0;

    #endregion
    
    #region Properties

    protected abstract ILeaderboardView friendsLeaderboard { get; }
    protected abstract ILeaderboardView globalLeaderboard { get; }

    #endregion
    /// <summary>
    /// Cleared by the first tab focus, which happens during Setup, so that only later, user-driven
    /// switches send a Mentor event.
    /// </summary>
    private bool isFirstFocus = true;

    #region Methods

    /// <summary>
    /// Setup is called only on a newly shown dialog, after onClose is attached. If an instance
    /// already exists, only onClose is attached and Setup is not run again.
    /// </summary>
    protected static void ShowLeaderboardDialog<T>(string dialogLookupKey, Action<DialogBase> onClose) where T : AbstractLeaderboardDialog {
        T dialog = ScreenManager.instance.GetDialog<T>();

        if (dialog == null) {
            ScreenManager.instance.ShowDialogAsync<T>(dialogLookupKey, false, false, shownDialog => {
                if (onClose != null) {
                    shownDialog.onClosed += onClose;
                }

                shownDialog.Setup();
            });
        } else {
            if (onClose != null) {
                dialog.onClosed += onClose;
            }
        }
    }

    /// <summary>
    /// Null checks let a subclass return null views. Removing the logout handler is harmless even
    /// if Setup never added it.
    /// </summary>
    protected virtual void OnDestroy() {
        if (friendsLeaderboard != null) {
            friendsLeaderboard.RemoveErrorListener(HandleFriendsLeaderboardError);
            friendsLeaderboard.Reset();
        }

        if (globalLeaderboard != null) {
            globalLeaderboard.RemoveErrorListener(HandleGlobalLeaderboardError);
            globalLeaderboard.Reset();
        }

        FacebookConnectService.instance.onLoggedOut -= HandleLoggedOut;

        if (_globalTab != null) {
            _globalTab.OnFocus -= HandleGlobalTabFocus;
        }

        if (_friendsTab != null) {
            _friendsTab.OnFocus -= HandleFriendsTabFocus;
        }
    }

    #region Leaderboard Management

    /// <summary>
    /// SetupTabs runs last because selecting a tab fires the focus handlers, which call Load.
    /// Caches are therefore cleared and error listeners attached before any load starts.
    /// </summary>
    public virtual void Setup() {
        globalLeaderboard.ClearLeaderboardCaches();
        friendsLeaderboard.ClearLeaderboardCaches();

        FacebookConnectService.instance.onLoggedOut += HandleLoggedOut;

        friendsLeaderboard.AddErrorListener(HandleFriendsLeaderboardError);
        globalLeaderboard.AddErrorListener(HandleGlobalLeaderboardError);

        SetupEventUI();
        SetupTabs();
    }

    /// <summary>
    /// The background prefab is added only while the summary state belongs to the current event,
    /// and only if the theme supplies one.
    /// </summary>
    private void SetupEventUI() {
        if (UserData.current.eventSummaryState.isForCurrentEvent) {
            GameObject eventBackgroundPrefab = DataManager.instance.eventData.themeSettings.leaderboardBackgroundPrefab;

            if (eventBackgroundPrefab != null) {
                Instantiate(eventBackgroundPrefab, _eventBackgroundContainer);
            }
        }
    }

    /// <summary>
    /// Focus handlers are subscribed before any tab is selected, so SelectTab reaches them. When
    /// the wanted tab is already selected, its handler is called directly. With both flags on, the
    /// global tab opens. With the feature enabled but hidden, the global view is loaded, the
    /// friends tab opens and the global tab is disabled. With the feature off, the friends tab
    /// opens and the global tab is disabled.
    /// </summary>
    private void SetupTabs() {
        _tabGroup.Setup();

        LeaderboardConfigurationData leaderboardConfigurationData = DataManager.instance.leaderboardConfigurationData;
        _globalTabText.text = leaderboardConfigurationData.globalLeaderboardTabName;
        _friendsTabText.text = leaderboardConfigurationData.friendsLeaderboardTabName;

        _globalTab.OnFocus += HandleGlobalTabFocus;
        _friendsTab.OnFocus += HandleFriendsTabFocus;

        bool isGlobalLeaderboardFeatureEnabled = FeatureSettings.instance.GetFeature(FeatureSettings.Feature.NonFriendLeaderboardEnabled);
        bool shouldGlobalLeaderboardBeDisplayed = FeatureSettings.instance.GetFeature(FeatureSettings.Feature.NonFriendLeaderboardShow);
              
        if (isGlobalLeaderboardFeatureEnabled) {
            if(shouldGlobalLeaderboardBeDisplayed) {
                if(_tabGroup.selected == _globalTab) {
                    HandleGlobalTabFocus();
                }
                else {
                     _tabGroup.SelectTab(_globalTab);
                }
            }
            else {
                globalLeaderboard.Load();

                if (_tabGroup.selected == _friendsTab) {
                    HandleFriendsTabFocus();
                }
                else {
                    _tabGroup.SelectTab(_friendsTab);
                }
                _globalTab.Enable(false);
            }
        }
        else {
            if (_tabGroup.selected == _friendsTab) {
                HandleFriendsTabFocus();
            }
            else {
                _tabGroup.SelectTab(_friendsTab);
            }

            _globalTab.Enable(false);
        }
    }

    /// <summary>
    /// Results are shown only when both global flags are on; otherwise RefreshEventProgress gets
    /// false. Load is skipped when the view is already loaded.
    /// </summary>
    private void HandleGlobalTabFocus() {
        friendsLeaderboard.Reset();

        bool isGlobalLeaderboardFeatureEnabled = FeatureSettings.instance.GetFeature(FeatureSettings.Feature.NonFriendLeaderboardEnabled);
        bool shouldGlobalLeaderboardBeDisplayed = FeatureSettings.instance.GetFeature(FeatureSettings.Feature.NonFriendLeaderboardShow);
        
        bool showGlobalEventResults = isGlobalLeaderboardFeatureEnabled && shouldGlobalLeaderboardBeDisplayed;

        if(!globalLeaderboard.isLoaded) {
            globalLeaderboard.Load();
        }
        globalLeaderboard.RefreshEventProgress(showGlobalEventResults);
        HandleLeaderboardSwitchMentorEvent("global");
    }

    /// <summary>
    /// Errors are ignored unless the global leaderboard is both enabled and shown. Otherwise the
    /// overlay is raised when the dialog is ready, then lowered and the global view reset when it
    /// closes.
    /// </summary>
    private void HandleGlobalLeaderboardError(LeaderboardServiceError leaderboardServiceError) {
        bool isGlobalLeaderboardFeatureEnabled = FeatureSettings.instance.GetFeature(FeatureSettings.Feature.NonFriendLeaderboardEnabled);
        bool shouldGlobalLeaderboardBeDisplayed = FeatureSettings.instance.GetFeature(FeatureSettings.Feature.NonFriendLeaderboardShow);
        
        if(isGlobalLeaderboardFeatureEnabled && shouldGlobalLeaderboardBeDisplayed) {
            ShowGlobalLeaderboardErrorDialog(
                leaderboardServiceError.message,
                ShowOverlay,
                dialog => {
                    HideOverlay();
                    ResetGlobalLeaderboard();
                }
            );
        }
    }

    protected void ResetGlobalLeaderboard() {
        if (globalLeaderboard != null) {
            globalLeaderboard.Reset();
        }
    }

    /// <summary>
    /// Unlike the global tab, the friends view always refreshes with true.
    /// </summary>
    private void HandleFriendsTabFocus() {
        globalLeaderboard.Reset();

        if(!friendsLeaderboard.isLoaded) {
            friendsLeaderboard.Load();
        }
        friendsLeaderboard.RefreshEventProgress(true);
        HandleLeaderboardSwitchMentorEvent("social");
    }

    /// <summary>
    /// The first call only clears isFirstFocus; each later call sends the switch event.
    /// </summary>
    private void HandleLeaderboardSwitchMentorEvent(string leaderboard)
    {
        if(!isFirstFocus){
            Mentor.Instance.SendEvent(new TPBActionEvent(LeaderboardSwitchMentorAction, leaderboard));
        }
        isFirstFocus = false;
    }

    private void HandleFriendsLeaderboardError(LeaderboardServiceError leaderboardServiceError) {
        ShowFriendsLeaderboardErrorDialog(leaderboardServiceError);
    }

    protected void ResetFriendsLeaderboard() {
        if (friendsLeaderboard != null) {
            friendsLeaderboard.Reset();
        }
    }

    /// <summary>
    /// After a Facebook logout the friends data is reset and the dialog leaves the friends tab.
    /// </summary>
    private void HandleLoggedOut() {
        ResetFriendsLeaderboard();
        ExitFriendsTab();
    }

    /// <summary>
    /// Falls back to the global tab when it is enabled. If it is not, no tab is left to show, so
    /// the whole dialog closes.
    /// </summary>
    private void ExitFriendsTab() {
        if (_globalTab.isEnabled) {
            _tabGroup.SelectTab(_globalTab);
        }
        else {
            Close();
        }
    }

    #endregion    

    #region Error Handling

    /// <summary>
    /// Closing the friends error dialog follows the same path as a logout: lower the overlay, reset
    /// the friends view, then leave the tab.
    /// </summary>
    protected void ShowFriendsLeaderboardErrorDialog(AbstractServiceError error) {
        FacebookFriendsDialogUtilities.ShowErrorDialog(
            error,
            ShowOverlay,
            dialog => {
                HideOverlay();
                ResetFriendsLeaderboard();
                ExitFriendsTab();
            }
        );
    }

    /// <summary>
    /// Both callbacks are optional. onDialogReady runs before Initialize, and onDialogClosed is
    /// attached after it. The title is the literal "ERROR", and the button uses the localized OK
    /// label.
    /// </summary>
    protected void ShowGlobalLeaderboardErrorDialog(string message, Action onDialogReady, Action<DialogBase> onDialogClosed) {

        ScreenManager.instance.ShowDialogAsync<BasicDialog>(
            "BasicDialog",
            true,
            false,
            dialog => {
                if (onDialogReady != null) {
                    onDialogReady.Invoke();
                }

                dialog.Initialize("ERROR", message, DataManager.instance.uiLocalizationSettings.okButton);
                if (onDialogClosed != null) {
                    dialog.onClosed += onDialogClosed;
                }
            }
        );
    }

    #endregion

    #region Overlay Management

    /// <summary>
    /// Example: two error dialogs open make the count 2. Closing one lowers it to 1 and the overlay
    /// stays; closing the second lowers it to 0 and hides it.
    /// </summary>
    protected void ShowOverlay() {
        ++_numOfOverlayRequests;

        if (_numOfOverlayRequests > 0 && _overlay != null) {
            _overlay.SetActive(true);
        }
    }

    /// <summary>
    /// The count is not clamped, so extra hides can push it below zero; the check is &lt;= for that
    /// reason.
    /// </summary>
    protected void HideOverlay() {
        --_numOfOverlayRequests;

        if (_numOfOverlayRequests <= 0 && _overlay != null) {
            _overlay.SetActive(false);
        }
    }

    #endregion

    #endregion
}
