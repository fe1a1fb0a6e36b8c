/*
 * Defines a crate item that unlocks one random costume of its rarity. GenerateReward picks
 * uniformly among costumes of that rarity that can still be unlocked. It wraps the pick in a
 * CostumeCrateItemData with this item's quantity settings and keeps it for the name, icon and
 * RewardPlayer calls that follow; RewardPlayer clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Core;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

[CreateAssetMenu(menuName = "Data/Crate Item/Random Costume Crate Item Data")]
public class RandomCostumeCrateItemData : CrateItemDataBase
{
    [SerializeField] private ItemRarity _rarity;

    private CostumeCrateItemData _lastGeneratedReward;

    public ItemRarity rarity
    {
        get { return _rarity; }
    }

    public override ItemRarity GetRarity()
    {
        return _rarity;
    }

    public override bool IsRarityEqualOrBetter(ItemRarity rarity)
    {
	    return this._rarity >= rarity;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Costume;
    }

    public IList<CostumeData> GetAvailableUnlocks(ItemRarity rarity)
    {
        return DataManager.instance.allCostumeDatas.Where(x => x.rarity == rarity && x.CanUnlock()).ToList();
    }

    public override CrateItemDataBase GenerateReward()
    {
        var available = GetAvailableUnlocks(_rarity);
        if (available.Count > 0)
        {
            var costumeCrateItemData = CreateInstance<CostumeCrateItemData>();
            costumeCrateItemData.SetRewardQuantityEquations(_rewardQuantityMin, _rewardQuantityMax);
            // Integer Random.Range excludes the maximum, so each index from 0 to Count - 1 is
            // equally likely.
            costumeCrateItemData.costumeData = available[UnityEngine.Random.Range(0, available.Count)];
            _lastGeneratedReward = costumeCrateItemData;
            return costumeCrateItemData;
        }

        // With no unlockable costume of the rarity, the result is null and any earlier kept reward
        // stays.
        return null;
    }

    public override string GetRewardName()
    {
	    if (_lastGeneratedReward != null)
	    {
		    return _lastGeneratedReward.GetRewardName();
	    }
	    
	    // Name and icon are only available between GenerateReward and RewardPlayer.
	    throw new Exception("Tried to get reward name before generating reward");
    }

    public override Sprite GetRewardIcon()
    {
	    if (_lastGeneratedReward != null)
	    {
		    return _lastGeneratedReward.GetRewardIcon();
	    }
	    
	    throw new Exception("Tried to get reward icon before generating reward");
    }

    public override void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None)
    {
        if (_lastGeneratedReward != null)
        {
            // Content.None is always passed here, whatever contentMode the caller gave.
            _lastGeneratedReward.RewardPlayer(quantity, source, subsource, itemType, itemName, itemAmount, UserData.Content.None);
        }
        else
        {
            Debug.LogError("Tried rewarding player without generating reward! Call GenerateReward() first!");
        }
        // Cleared even when nothing was generated, so each payout needs its own GenerateReward.
        _lastGeneratedReward = null;
    }

    public override bool CanRewardForEvent()
    {
	    return true;
    }

	/// <summary>
	/// No reward effect is played for random costumes.
	/// </summary>
	public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
	{
	}
}
