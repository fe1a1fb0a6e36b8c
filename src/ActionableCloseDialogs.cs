/// <summary>
/// Dialogs a plot point can wait on to close.
/// </summary>
public enum ActionableCloseDialogs
{
    AutoCollectBusinessDialog
}
