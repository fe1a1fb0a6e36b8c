/// <summary>
/// A reward tier placed in one bucket: the tier and the ranks (top to bottom, 1-based) it covers
/// there. The default value is "no tier": its tier is the empty RewardTier.none, it has no reward
/// and contains no placement.
/// </summary>
public struct ActiveRewardTier
{
    public struct Placement
    {
        public readonly int top;
        public readonly int bottom;

        public Placement(int top, int bottom)
        {
            this.top = top;
            this.bottom = bottom;
        }
    }

    private readonly RewardTier _rewardTier;
    public readonly Placement groupPlacement;

    public ActiveRewardTier(RewardTier rewardTier, int top, int bottom)
    {
        _rewardTier = rewardTier;
        groupPlacement = new Placement(top, bottom);
    }

    public RewardTier rewardTier
    {
        get { return _rewardTier ?? RewardTier.none; }
    }

    public bool hasReward
    {
        get { return rewardTier.hasReward; }
    }

    public bool IsSingleRankGroup()
    {
        return groupPlacement.top == groupPlacement.bottom;
    }

    public bool DoesContainsPlacement(int placement)
    {
        return _rewardTier != null && placement >= groupPlacement.top && placement <= groupPlacement.bottom;
    }
}
