/*
 * Defines a crate item that unlocks one random character of its rarity. GenerateReward picks
 * uniformly among characters of that rarity that can still be unlocked. It wraps the pick in a
 * CharacterCrateItemData carrying this item's quantity settings and keeps it. Name, icon and
 * RewardPlayer then delegate to that kept item, and RewardPlayer clears it, so GenerateReward must
 * be called first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Core;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

[CreateAssetMenu(menuName = "Data/Crate Item/Random Character Crate Item Data")]
public class RandomCharacterCrateItemData : CrateItemDataBase
{
    [SerializeField] private ItemRarity _rarity;

    private CharacterCrateItemData _lastGeneratedReward;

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
        return CrateContentType.Character;
    }

    /// <summary>
    /// Characters of the rarity for which CanUnlock holds.
    /// </summary>
    public IList<CharacterData> GetAvailableUnlocks(ItemRarity rarity)
    {
        return DataManager.instance.allCharacterDatas.Where(x => x.characterRarity == rarity && x.CanUnlock()).ToList();
    }

    /// <summary>
    /// Characters of the rarity that are already unlocked.
    /// </summary>
    public IList<CharacterData> GetAvailableCards(ItemRarity rarity)
    {
        return DataManager.instance.allCharacterDatas
            .Where(x => x.characterRarity == rarity && x.IsUnlocked())
            .ToList();
    }

    public override CrateItemDataBase GenerateReward()
    {
        var available = GetAvailableUnlocks(_rarity);

        if (available.Count > 0)
        {
            var characterCrateItemData = CreateInstance<CharacterCrateItemData>();
            characterCrateItemData.SetRewardQuantityEquations(_rewardQuantityMin, _rewardQuantityMax);
            // Integer Random.Range excludes the maximum, so the index runs from 0 to Count - 1
            // with equal odds.
            characterCrateItemData.characterData = available[UnityEngine.Random.Range(0, available.Count)];
            _lastGeneratedReward = characterCrateItemData;
            return characterCrateItemData;
        }

        // Returns null when no character of the rarity can be unlocked, and any earlier kept
        // reward stays as it was.
        return null;
    }

    public override string GetRewardName()
    {
	    if (_lastGeneratedReward != null)
	    {
		    return _lastGeneratedReward.GetRewardName();
	    }
	    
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
            // The caller's contentMode is passed on to the generated item.
            _lastGeneratedReward.RewardPlayer(quantity, source, subsource, itemType, itemName, itemAmount, contentMode);
        }
        else
        {
            Debug.LogError("Tried rewarding player without generating reward! Call GenerateReward() first!");
        }
        // Cleared even after a failed call, so every payout needs its own GenerateReward.
        _lastGeneratedReward = null;
    }

    public override bool CanRewardForEvent()
    {
	    return true;
    }

	/// <summary>
	/// No reward effect is played for random characters.
	/// </summary>
	public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
	{
	}
}
