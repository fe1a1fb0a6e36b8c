/// <summary>
/// Lists five upgrade perk kinds: payout, timer reduction, discount, tap power and reward.
/// </summary>
public enum UpgradePerkType
{
	Payout,
	TimerReduction,
	Discount,
	TapPower,
	Reward
}
