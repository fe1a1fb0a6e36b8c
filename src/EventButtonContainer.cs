/*
 * Keeps exactly one event button prefab under this object, chosen by the current EventService
 * state. The button is rebuilt when a state is entered, when the event manifest changes, when an
 * event unload is requested, and when the content mode changes during Playing. Leaving a state
 * clears the button. Clicks from the shown button, and from this object's own Button, are raised
 * as onEventButtonPressed. The subscriptions made in Start are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

[RequireComponent(typeof(Button))]
public class EventButtonContainer : MonoBehaviour
{
    /// <summary>
    /// The only button instance that is currently displayed; it is replaced on every rebuild.
    /// </summary>
    private EventButton _eventButton;
    private Button _button;

    public event Action onEventButtonPressed;

    void Start()
    {
        EventService.main.OnEnterState += OnEnterState;
        EventService.main.OnLeaveState += OnLeaveState;
        EventService.main.onEventManifestChange += OnManifestChange;
        EventService.main.onEventUnloadRequested += OnEventUnloadRequested;
        UserData.current.onContentChanged += OnContentChanged;

        _button = GetComponent<Button>();
        // A click on the container's own Button raises the same event as a click on the child
        // button.
        _button.onClick.AddListener(OnButtonClick);
        // Draws the current state right away, because the service may already be in a state before
        // these handlers were attached.
        DisplayState(EventService.main.currentState);
    }

    void OnDestroy()
    {
        EventService.main.OnEnterState -= OnEnterState;
        EventService.main.OnLeaveState -= OnLeaveState;
        EventService.main.onEventManifestChange -= OnManifestChange;
        EventService.main.onEventUnloadRequested -= OnEventUnloadRequested;
        UserData.current.onContentChanged -= OnContentChanged;
    }

    private void ClearDisplay()
    {
        if (_eventButton != null)
        {
            Destroy(_eventButton.gameObject);
        }
    }

    void OnEventUnloadRequested()
    {
        ClearDisplay();
        DisplayState(EventService.main.currentState);
    }

    void OnManifestChange(EventService.EventManifest manifest)
    {
        ClearDisplay();
        DisplayState(EventService.main.currentState);
    }

    /// <summary>
    /// Both content arguments are ignored; only the Playing state's prefab depends on the content
    /// mode, so other states are left as they are.
    /// </summary>
    void OnContentChanged(UserData.Content content, UserData.Content content1)
    {
        if (EventService.main.currentState == EventGameState.Playing)
        {
            DisplayPlayingEventButton();
        }
    }

    void OnLeaveState(EventGameState eventGameState)
    {
        ClearDisplay();
    }

    void OnEnterState(EventGameState eventGameState)
    {
        DisplayState(eventGameState);
    }

    void DisplayState(EventGameState eventGameState)
    {
        // Any state not listed shows nothing new; the previous button is removed only by
        // OnLeaveState or by the clear calls.
        switch (eventGameState)
        {
            case EventGameState.Upcoming:
                DisplayEventButton(DataManager.instance.coreConfigurationData.sharedEventConfigurationData.eventComingSoonButton);
                break;
            case EventGameState.Playable:
                DisplayEventButton(DataManager.instance.eventData.uiSettings.eventEnterButton);
                break;
            case EventGameState.Playing:
                DisplayPlayingEventButton();
                break;
            case EventGameState.WaitingForLeaderboardRewards:
                DisplayEventButton(DataManager.instance.coreConfigurationData.sharedEventConfigurationData.waitingForEventResultsButton);
                break;
            case EventGameState.RewardsUnavailable:
            // All three reward-collection states share the collect-previous-rewards prefab.
            case EventGameState.CollectRewards:
            case EventGameState.CollectLeaderboardRewards:
                DisplayEventButton(DataManager.instance.coreConfigurationData.sharedEventConfigurationData.collectPreviousRewardsButton);
                break;
            default:
                break;
        }
    }

    void DisplayPlayingEventButton()
    {
        // In permanent content mode the enter button is shown, and otherwise the leave button.
        GameObject eventButton = 
            (UserData.current.contentMode == UserData.Content.Permanent) ? 
            DataManager.instance.eventData.uiSettings.eventEnterButton : 
            DataManager.instance.eventData.uiSettings.eventLeaveButton;
        DisplayEventButton(eventButton);
    }

    void DisplayEventButton(GameObject buttonPrefab)
    {
        //make sure current button is destroyed before creating a new one
        if (_eventButton != null)
        {
            Destroy(_eventButton.gameObject);
        }

        // The prefab is parented here and keeps its local layout; it must carry an EventButton,
        // since that component is initialized right away.
        GameObject button = Instantiate(buttonPrefab, transform, false) as GameObject;
        _eventButton = button.GetComponent<EventButton>();
        _eventButton.Initialize(OnButtonClick);
    }

    void OnButtonClick()
    {
        if (onEventButtonPressed != null)
        {
            onEventButtonPressed();
        }
    }
}
