/// <summary>
/// Marks a HUD bar showing one currency of the current user.
/// </summary>
public interface ICurrencyBar
{
}
