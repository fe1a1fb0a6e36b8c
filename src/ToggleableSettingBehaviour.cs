/// <summary>
/// Lists three ways a toggleable setting can combine: override, additive or multiplicative.
/// </summary>
public enum ToggleableSettingBehaviour
{
	Override,
	Additive,
	Multiplicative
}
