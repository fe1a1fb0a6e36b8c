/// <summary>
/// Marks a dialog ScreenManager can show.
/// </summary>
public interface IDialog
{
}
