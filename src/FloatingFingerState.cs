/// <summary>
/// The gesture the floating finger of a tutorial step plays (its animator trigger).
/// </summary>
public enum FloatingFingerState
{
	NormalTap,
	FastTap,
	Swipe
}
