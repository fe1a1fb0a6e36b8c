/// <summary>
/// The buttons of a dialog a plot point can act on.
/// </summary>
public enum ActionableDialogButtons
{
    Confirm,
    Cancel,
    Close
}
