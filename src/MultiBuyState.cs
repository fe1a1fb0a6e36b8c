/// <summary>
/// How many levels a business buy button buys. MultiBuyService.Next steps through the values in
/// order and wraps, so they run from 0 without gaps.
/// </summary>
public enum MultiBuyState
{
    x1 = 0,
    Max = 1
}
