/*
 * A repeater upgrade perk: a weakly referenced crate reward plus a speed multiplier that combines
 * additively. The reward always counts as present, while timer reduction counts only above 1x.
 */
using System;
using UnityEngine;

[Serializable]
public class RepeaterUpgradePerk : IUpgradePerk
{
    [SerializeField, SoltaVex.Services.AssetManagement.WeakReference] private AssetReferenceCrateItemDataBase _reward;
    [SerializeField] private float _speedMultiplier = 1f;

    public CrateItemDataBase reward => _reward.asset;
    public float speedMultiplier => _speedMultiplier;

    public void Add(IUpgradePerk other)
    {
        RepeaterUpgradePerk perk = other as RepeaterUpgradePerk;
        
        // Only the excess over 1x is added, so 1.2 plus 1.3 gives 1.5, not 1.56. The other perk
        // must be a RepeaterUpgradePerk.
        _speedMultiplier += perk.speedMultiplier - 1f;
    }

    public void ClampToMinimumAdditiveValues()
    {
        _speedMultiplier = Mathf.Max(_speedMultiplier, 1f);
    }

    public bool HasUpgradePerk(UpgradePerkType upgradePerkType)
    {
        bool result = false;
        
        if(upgradePerkType == UpgradePerkType.TimerReduction)
        {
            result = speedMultiplier > 1;
        }
        else if (upgradePerkType == UpgradePerkType.Reward)
        {
            result = true;
        }

        return result;
    }

    public double GetMultiplier(UpgradePerkType upgradePerkType)
    {
        // Every type except timer reduction gets a neutral 1x.
        double result = 1;

        if(upgradePerkType == UpgradePerkType.TimerReduction)
        {
            result = speedMultiplier;
        }

        return result;
    }

    public CrateItemDataBase GetReward()
    {
        return reward;
    }
}
