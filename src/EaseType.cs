/// <summary>
/// Easing of Auto.MoveTo.
/// </summary>
public enum EaseType
{
    Linear,
    EaseIn,
    EaseOut,
    EaseInOut
}
