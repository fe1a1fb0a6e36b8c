/// <summary>
/// Marks a dialog that belongs to the time-limited event, so the plot point dim can find the
/// event dialog it must lift (DimScreen, DimEventDialogButton).
/// </summary>
public interface IEventDialog
{
}
