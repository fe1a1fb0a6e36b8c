/*
 * Defines a crate item that pays out hash coins and has a serialized rarity. It is its own reward,
 * so GenerateReward returns the instance, and its reward name, icon and currency type are fixed.
 */
using SoltaVex.Core;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Crate Item/Hash Coins Crate Item Data")]
public class HashCoinsCrateItemData : CrateItemDataBase
{
	[SerializeField]
	protected ItemRarity _rarity;
	
	public override ItemRarity GetRarity()
	{
		return _rarity;
	}

	/// <summary>
	/// Compares by the enum's numeric order, so an equal or higher value counts as equal or better.
	/// </summary>
	public override bool IsRarityEqualOrBetter(ItemRarity rarity)
	{
		return this._rarity >= rarity;
	}

	public override CrateContentType GetCrateContentType()
	{
		return CrateContentType.HashCoins;
	}

	/// <summary>
	/// A fixed currency needs no random pick, so the configured item itself is the reward.
	/// </summary>
	public override CrateItemDataBase GenerateReward()
	{
		return this;
	}

	public override void RewardPlayer(double quantity, string source, string subsource, string itemType="", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None)
	{
		UserData.current.AddCurrency(UserData.Currency.HashCoins, quantity, true, source: source, subsource: subsource, itemType: itemType, itemName: itemName, itemAmount: itemAmount);
	}

	public override string GetRewardName()
	{
		return "Hash Coins!";
	}

	public override Sprite GetRewardIcon()
	{
		return DataManager.instance.coreConfigurationData.hashcoinCurrencySettings.icon;
	}

	public override UserData.Currency GetCurrencyType()
	{
		return UserData.Currency.HashCoins;
	}

	public override bool CanRewardForEvent()
	{
		return true;
	}

	public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
	{
		// A negative offset of the quantity is registered under a group id, and the explosion's
		// completion callback clears that offset by the same id.
		var groupId = UserData.current.AddCurrencyOffset(UserData.Currency.HashCoins, -quantity, -1);
		LootExplosion.Explode(LootType.hashcoins, quantity, new LootExplosion.SpawnParameters(worldPoint, "Products"),
		        new LootExplosion.MentorParameters(false), new LootExplosion.OffsetParameters(true, groupId), null, null,
		        () => { UserData.current.ClearCurrencyOffset(groupId); });
	}
}
