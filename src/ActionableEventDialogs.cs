/// <summary>
/// Event dialogs whose buttons a plot point can dim, highlight or point at.
/// </summary>
public enum ActionableEventDialogs
{
    EventLeaveDialog,
    LeaveDialog,
    LeaveEventTracker
}
