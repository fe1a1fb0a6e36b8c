/// <summary>
/// A reward entry with a primary reward and an alternate, as an event milestone or a featured or
/// tier reward holds them. GetReward picks the one to grant: the primary when it can be rewarded,
/// else the alternate, else the backup crate.
/// </summary>
public interface IRewardable
{
    CrateItemDataBase reward { get; }

    CrateItemDataBase altReward { get; }

    CrateItemDataBase GetReward();

    CrateItemDataBase GetRewardAsset();

    CrateItemDataBase GetAltRewardAsset();
}
