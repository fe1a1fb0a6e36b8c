/// <summary>
/// The view of one crate reward inside the crate dialog.
/// </summary>
public interface ICrateItemDisplay
{
    void HandleAnimationComplete();
}
