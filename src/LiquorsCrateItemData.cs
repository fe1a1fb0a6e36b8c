/*
 * Defines a crate item that pays out liquor currency and has a serialized rarity. It serves as its
 * own reward, with a fixed name, icon and currency type, and the timed liquor item extends it.
 */
using SoltaVex.Core;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Crate Item/Liquor Crate Item Data")]
public class LiquorsCrateItemData : CrateItemDataBase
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
		return CrateContentType.Liquors;
	}

	public override CrateItemDataBase GenerateReward()
	{
		return this;
	}

	public override void RewardPlayer(double quantity, string source, string subsource, string itemType="", string itemName="", int itemAmount=0, UserData.Content contentMode = UserData.Content.None)
	{
		// The caller's contentMode is forwarded to AddCurrency along with the source and item
		// tracking arguments.
		UserData.current.AddCurrency(UserData.Currency.Liquor, quantity, true, source: source, subsource: subsource, itemType: itemType, itemName: itemName, itemAmount: itemAmount, contentMode: contentMode);
	}

	public override string GetRewardName()
	{
		return "Liquors!";
	}

	public override Sprite GetRewardIcon()
	{
		return DataManager.instance.coreConfigurationData.liquorCurrencySettings.icon;
	}

	public override bool CanRewardForEvent()
	{
		return true;
	}

	public override UserData.Currency GetCurrencyType()
	{
		return UserData.Currency.Liquor;
	}

	public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
	{
		// A negative offset of the quantity is registered under a group id, and the explosion's
		// completion callback clears that offset by the same id.
		var groupId = UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, -quantity, -1);
		LootExplosion.Explode(LootType.liquor, quantity, new LootExplosion.SpawnParameters(worldPoint, "Products"),
		        new LootExplosion.MentorParameters(false), new LootExplosion.OffsetParameters(true, groupId), null, null,
		        () => { UserData.current.ClearCurrencyOffset(groupId);});
	}
}
