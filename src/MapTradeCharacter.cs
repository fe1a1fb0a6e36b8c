/*
 * Adds a trade bubble to a map character that shows while this character owns the user's current
 * trade. Setup hides the bubble, shows it again if the current trade already belongs to this
 * character, and subscribes to trade service events. Cleanup unsubscribes and hides it, so each
 * Setup needs a matching Cleanup. ShowTrade wires the bubble's click to the trading dialog.
 * HideTrade either only hides the bubble or also clears the active flag, the click handler and the
 * notification state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapTradeCharacter : MapCharacter {
    /// <summary>
    /// Not serialized, so it stays null until set through tradeBubble; while null, showing and
    /// hiding the bubble is skipped.
    /// </summary>
    [NonSerialized][Header("Map Trade Character Settings")]
    // Trading Indicator
    Button _tradeBubble;
    /// <summary>
    /// Records that the bubble was shown for a trade, so ShowTrade(true) can bring it back after a
    /// hide that kept trade data.
    /// </summary>
    [NonSerialized]
    bool _tradeBubbleActive;


    // Properties
    public Button tradeBubble {
        get { return _tradeBubble; }
        set { _tradeBubble = value; }
    }


    #region MapTradeCharacter
    public override void Setup() {
        base.Setup();

        // Clear Bubble
        HideTrade();

        // Hide trade indicator
        if (null != _tradeBubble) {
            _tradeBubble.gameObject.SetActive(false);
        }

        // Setup trade indicator using current trade data
        if (null != UserData.current.tradeState.currentTradeData && UserData.current.tradeState.currentTradeData.tradeCharacter == characterData) {
            ShowTrade();
        }

        // Listen to trade events
        TradeService.instance.onTradeAvailable += HandleTradeAvailable;
        // Completion and cancellation both go to the parameterless HideTrade, which clears trade
        // state on every subscribed character, not only the trading one.
        TradeService.instance.onTradeComplete += HideTrade;
        TradeService.instance.onTradeCancelled += HideTrade;
    }

    public override void Cleanup() {
        base.Cleanup();

        // Stop handling trade events
        TradeService.instance.onTradeAvailable -= HandleTradeAvailable;
        TradeService.instance.onTradeComplete -= HideTrade;
        TradeService.instance.onTradeCancelled -= HideTrade;

        // Remove notification object
        HideTrade();
    }

    public void RefreshTrade() {
        if (null != _tradeBubble) {
            // Activate trade if current trade
            if (null != UserData.current.tradeState.currentTradeData && UserData.current.tradeState.currentTradeData.tradeCharacter == characterData) {
                ShowTrade();
            }
            else {
                // Deactivate trade if not current trade
                HideTrade();
            }
        }
    }

    /// <summary>
    /// Shows the bubble only for the matching character, but refreshes notifications on every
    /// instance, where ShouldShowNotification decides from the current trade.
    /// </summary>
    void HandleTradeAvailable(CharacterData characterData) {
        // Set trade active if this is the new character
        if (characterData != null && this.characterData == characterData) {
            ShowTrade();
        }

        RefreshNotifications();
    }

    protected override bool ShouldShowNotification() {
        return null != UserData.current.tradeState.currentTradeData && 
            UserData.current.tradeState.currentTradeData.tradeCharacter == characterData;
    }

    public void ShowTrade(bool showOnlyActive = false) {
        if (null != _tradeBubble) {
            if (showOnlyActive) {
                if (_tradeBubbleActive) {
                    _tradeBubble.gameObject.SetActive(true);
                }
            }
            else {
                _tradeBubble.gameObject.SetActive(true);
                _tradeBubbleActive = true;

                // Setup callback
                _tradeBubble.onClick.RemoveAllListeners();
                // Listeners were just cleared, so repeated calls leave a single click handler. The
                // dialog reads the current trade when clicked, not when shown, and gets
                // TradeService.CancelTrade as its third argument.
                _tradeBubble.onClick.AddListener(() => {
                    // Show trading dialog with Current Trade Data
                    ScreenManager.instance.ShowDialogAsync<TradingDialog>(
                        "TradingDialog", true, false, (TradingDialog dialog) => {
                            dialog.Initialize(UserData.current.tradeState.currentTradeData, null, TradeService.instance.CancelTrade);
                        });
                });
            }
        }
    }

    public void HideTrade() {
        HideTrade(true);
    }

    /// <summary>
    /// With clearTradeData false, the bubble is only hidden; the active flag and click handler
    /// survive for ShowTrade(true), and notifications are refreshed only when clearing.
    /// </summary>
    public void HideTrade(bool clearTradeData) {
        if (null != _tradeBubble) {
            if (clearTradeData) {
                _tradeBubbleActive = false;

                // Clear Callback
                _tradeBubble.onClick.RemoveAllListeners();
            }

            // Hide Bubble
            _tradeBubble.gameObject.SetActive(false);
        }

        // Remove notification object
        if (clearTradeData) {
            RefreshNotifications();
        }
    }
    #endregion
}
