/*
 * A HUD button that opens a friends or event leaderboard dialog, chosen by connectivity and the
 * user's content mode, and shows a notification badge and an online or offline sprite. Start hooks
 * the content-change and connection-status events, and OnDestroy removes the same two handlers.
 * Every handler calls RefreshView, which recomputes both visuals from the current state.
 * HandlePress picks a dialog from the same two inputs. On the event leaderboard it also marks the
 * leaderboard as viewed and may chain a first-time plot point sequence.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Mentor;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The leaderboards button that appears on the HUD and allows access to the leaderboards.
/// </summary>
public class LeaderboardButton : MonoBehaviour
{
    [SerializeField]
    Transform _notification;
    [SerializeField]
    [WeakReference]
    AssetReferenceSprite _onlineStateSprite;
    [SerializeField]
    [WeakReference]
    AssetReferenceSprite _offlineStateSprite;
    [SerializeField]
    Image _image;

    /// <summary>
    /// Called on instantiation.
    /// </summary>
    void Start()
    {
        // Subscribing before the first RefreshView keeps the view current for changes that arrive
        // later; the handlers ignore their arguments.
        UserData.current.onContentChanged += OnContentChangedHandler;
        ConnectionTester.OnConnectionStatusUpdate += OnConnectionStatusUpdate;
        RefreshView();
    }

    private void OnConnectionStatusUpdate(bool isconnected)
    {
        RefreshView();
    }

    /// <summary>
    /// Unsubscribe from events.
    /// </summary>
    void OnDestroy()
    {
        UserData.current.onContentChanged -= OnContentChangedHandler;
        // The connection event is a static member, so without this removal it would keep calling
        // RefreshView on a destroyed component.
        ConnectionTester.OnConnectionStatusUpdate -= OnConnectionStatusUpdate;
    }

    /// <summary>
    /// Called when priority and/or timed content has changed.
    /// </summary>
    void OnContentChangedHandler(UserData.Content newContent,UserData.Content oldContent)
    {
        RefreshView();
    }

    /// <summary>
    /// Refresh the data to update the View.
    /// </summary>
    void RefreshView()
    {
        bool notificationBadgeVisible = UserData.current.eventSummaryState.hasViewedLeaderboard == false;
        notificationBadgeVisible |= ConnectionTester.isConnected == false;
        // The badge shows only in TimeLimitedEvent mode, and there only when the leaderboard is
        // unviewed or the device is offline. For example, viewed and offline shows it, viewed and
        // online hides it, and Permanent mode always hides it.
        notificationBadgeVisible &= UserData.current.contentMode == UserData.Content.TimeLimitedEvent;
        _notification.gameObject.SetActive(notificationBadgeVisible);

        bool isOnHard = ConnectionTester.isConnected == false;
        // Offline selects the offline sprite; any connected state uses the online sprite.
        Sprite sprite = isOnHard ? _offlineStateSprite.asset : _onlineStateSprite.asset;
        _image.sprite = sprite;
    }

    /// <summary>
    /// Called when the button is pressed.
    /// </summary>
    public void HandlePress()
    {
        // The event is sent on every press, before any branch, including the offline presses that
        // only show a message.
        Mentor.Instance.SendEvent(new TPBContentModeEvent("leaderboardButton"));

        bool isOnHard = ConnectionTester.isConnected == false;
        bool isOnTimed = UserData.current.contentMode == UserData.Content.TimeLimitedEvent;

        if(isOnHard)
        {
            // Offline presses only report the missing connection, with leaderboard wording in
            // event mode and friends wording in any other mode.
            if (isOnTimed)
            {
                ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
                {
                    dialog.Initialize(DataManager.instance.leaderboardConfigurationData.noInternetConnectionTitle,
                        DataManager.instance.leaderboardConfigurationData.noInternetConnectionBody,
                       DataManager.instance.uiLocalizationSettings.okButton, null, null);
                });
            }
            else
            {
                ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
                {
                    dialog.Initialize(DataManager.instance.facebookFriendsConfigurationData.noConnectionTitle,
                        DataManager.instance.facebookFriendsConfigurationData.noConnectionBody,
                       DataManager.instance.uiLocalizationSettings.okButton, null, null);
                });
            }
            
            
        }
        else
        {
            // Content modes other than Permanent and TimeLimitedEvent show no dialog.
            if (UserData.current.contentMode == UserData.Content.Permanent)
            {
                FacebookFriendsDialog.ShowDialog(null);
            }
            else if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
            {
                // Setting the flag before RefreshView clears the badge, because online and viewed
                // makes the badge condition false.
                UserData.current.eventSummaryState.hasViewedLeaderboard = true;
                EventLeaderboardDialog.ShowDialog(null);
                RefreshView();
                bool shouldPlotPointSequence = !UserData.current.hasSeenRewardedLeaderboardFTUE;
                shouldPlotPointSequence &= UserData.current.eventSummaryState.HasLeaderboardRewards();
                if (shouldPlotPointSequence) /* If this is the first time we have show them the leaderboard and there are rewards launch the plot point. */
                {
                    PlotPointDialog.ShowPlotPointSequence(DataManager.instance.leaderboardConfigurationData.rewardedLeaderboardFTUEData,
                        null,
            () =>
            {
                // The flag is set only in the sequence's completion callback, so the first-time
                // sequence repeats on later presses until one run completes.
                UserData.current.hasSeenRewardedLeaderboardFTUE = true;
            }, false, false);
                }
            }
        }
    }
}
