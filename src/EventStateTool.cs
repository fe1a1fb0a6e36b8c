/*
 * Debug panel that evaluates the event service state once, in Awake. It shows the game state and
 * lists every declared field of the state input as a name/value row. Rows are clones of a
 * template, and each takes a running index so the rows alternate in colour. The refresh button
 * requests a delayed re-evaluation and shows a notification, but it does not rebuild the rows or
 * the text shown here.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Reflection;

public class EventStateTool : MonoBehaviour
{
    [SerializeField] private GameObject _eventStateInputDisplaySource;
    [SerializeField] private Transform _eventInputContainer;

    [SerializeField] private TextMeshProUGUI _eventGameStateText;
    [SerializeField] private Button _refreshButton;

    [SerializeField] private SettingsNotification _notifications;

    public void Awake()
    {
        // Detaching keeps the template out of the row container and turns its world scale into its
        // local scale, which is why each clone resets its scale to one.
        _eventStateInputDisplaySource.transform.SetParent(null);
        _eventStateInputDisplaySource.SetActive(false);
        var typeFlags = BindingFlags.Public |
            BindingFlags.NonPublic |
            BindingFlags.Instance |
            BindingFlags.Static |
            BindingFlags.DeclaredOnly;

        var eventState = EventService.main.EvalulateState();

        _eventGameStateText.text = "Event Game State: " + eventState.gameState;

        Type inputType = typeof(EventStateInput);
        FieldInfo[] props = inputType.GetFields(typeFlags);

        int i = 0;
        foreach (FieldInfo prop in props)
        {
            var inputeState = eventState.eventStateInput;
            DisplayInputValue(prop.Name, prop.GetValue(inputeState).ToString(), i++);
        }

        _refreshButton.onClick.AddListener(OnRefreshButtonClick);
    }

    private void OnRefreshButtonClick()
    {
        EventService.main.DelayedEvalulateState();
        _notifications.ShowMessage(SettingsNotification.NotificationTypes.FEEDBACK, "Event Service State has refreshed");
    }

    void OnDestroy()
    {
        Destroy(_eventStateInputDisplaySource);
        _refreshButton.onClick.RemoveListener(OnRefreshButtonClick);
    }

    private void DisplayInputValue(string input, string value, int index)
    {
        GameObject fieldSource = Instantiate(_eventStateInputDisplaySource, _eventInputContainer);
        fieldSource.transform.localScale = Vector3.one;
        fieldSource.SetActive(true);

        FieldRowDisplay fieldRowDisplay = fieldSource.GetComponent<FieldRowDisplay>();
        fieldRowDisplay.Render(input, value, index);
    }
}
