/// <summary>
/// An upgrade perk that can merge in another perk, clamp its additive values, report a multiplier
/// per perk type and give a reward.
/// </summary>
public interface IUpgradePerk
{
    void Add( IUpgradePerk other );

    void ClampToMinimumAdditiveValues();

    bool HasUpgradePerk( UpgradePerkType upgradePerkType );
    double GetMultiplier( UpgradePerkType upgradePerkType );

    CrateItemDataBase GetReward();
}
