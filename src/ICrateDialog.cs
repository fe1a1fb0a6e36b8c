/// <summary>
/// A dialog that opens a crate and shows its rewards.
/// </summary>
public interface ICrateDialog
{
}
