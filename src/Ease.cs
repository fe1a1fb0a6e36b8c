/// <summary>
/// Easing of the Auto tweens.
/// </summary>
public enum Ease
{
    Linear,
    EaseIn,
    EaseOut,
    EaseInOut
}
