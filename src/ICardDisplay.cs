/*
 * Contract for a card view that is set up from progress data, refreshed, cleaned up and flagged as
 * new or affordable; its gameObject and transform match the members of a Unity component.
 */
using UnityEngine;

public interface ICardDisplay
{
    void Setup(IProgressData progressData);
    void Cleanup();
    void Refresh();
    void OnScreenEnter();
    void SetAffordableNotificationState(bool state);
    void SetNewNotificationState(bool state);
    GameObject gameObject { get; }
    Transform transform { get; }
}
