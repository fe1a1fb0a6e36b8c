/*
 * Trading slot on the map. Initialize finds the notifications panel under the map screen and seeds
 * the shared random generator. Pressing the button opens the trading dialog once the spawn timer
 * reaches zero and no trade is running. Each frame, the trade timer's remaining time and progress
 * are shown. RefreshNotifications adds or removes the speech bubble button on the notifications
 * panel only when the wanted state differs from the registered one.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradingItem : MonoBehaviour {
    [SerializeField]
    GameObject _characterContainer;
    [SerializeField]
    Button _characterButton;
    [SerializeField]
    Image _characterImage;
    [SerializeField]
    GameObject _timer;
    [SerializeField]
    ProgressBar _timerProgressBar;
    [SerializeField]
    TextMeshProUGUI _timerText;
    [SerializeField]
    GameObject _speechBubble;
    [SerializeField]
    Button _speechBubbleButton;
    [SerializeField]
    Image _speechBubbleImage;
    [SerializeField]
    Sprite _notificationSprite;

    TimerService.TimerEventRequest _spawningTimerRequest;
    TimerService.TimerEventRequest _tradingTimerRequest;

    Character _currentCharacter;
    TradeData _currentTradingData;

    bool _isTrading;
    bool _isCollectReady;

    MapNotificationsPanel _notificationsPanel;
    /// <summary>
    /// Static, so every TradingItem shares one generator, and each Initialize replaces it.
    /// </summary>
    static System.Random rnd;

    public void Initialize(MapScreen mapScreen) {
        _notificationsPanel = mapScreen.GetComponentInChildren<MapNotificationsPanel>();
        rnd = new System.Random();
        QueueForNewCharacter();
        UpdateDisplay();
    }

    void QueueForNewCharacter() {
    }

    void ShowRandomCharacter() {
    }

    public void HandleTradingButtonPressed() {
        // Opens the dialog only when the spawn wait has reached exactly zero and no trade is
        // running; the dialog gets StartTrading and QueueForNewCharacter as its second and third
        // arguments.
        if (_spawningTimerRequest.remainingTime == TimeSpan.Zero && !_isTrading) {

            ScreenManager.instance.ShowDialogAsync<TradingDialog>("TradingDialog", true, false, (TradingDialog dialog) => {
                dialog.Initialize(_currentTradingData, StartTrading, QueueForNewCharacter);
            });
        }
    }

    void StartTrading() {
    }

    void CollectReady() {
        _isTrading = false;
        _isCollectReady = true;
        UpdateDisplay();
    }

    public void HandleClaimButtonPressed() {
    }

    void Update() {
        // Nothing is shown until a trade timer exists.
        if (_tradingTimerRequest != null) {
            _timerText.text = FormattingUtilities.GetFormattedFriendlyTime(_tradingTimerRequest.remainingTime);
            _timerProgressBar.progress = _tradingTimerRequest.progressionPercent;
        }
    }

    void UpdateDisplay() {

    }

    void RefreshNotifications() {
        if (_notificationsPanel == null) {
            return;
        }

        bool showNotification = (_spawningTimerRequest.remainingTime == TimeSpan.Zero) && (!_isTrading);

        // Check if notification needs to change
        bool isNotificationUpdated = (showNotification != _notificationsPanel.IsNotificationRegistered(_speechBubbleButton));
        if (isNotificationUpdated) {
            if (showNotification) {
                _notificationsPanel.AddNotification(_speechBubbleButton, gameObject, _speechBubbleButton.GetComponent<RectTransform>());
            }
            else {
                _notificationsPanel.RemoveNotification(_speechBubbleButton);
            }
        }
    }
}
