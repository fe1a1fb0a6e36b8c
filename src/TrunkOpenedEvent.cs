using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Generates data for the trunkOpened client custom event.
/// </summary>
public class TrunkOpenedEvent : TPBMentorEvent
{
	/// <summary>
	/// These strings can be no greater than 64 characters long
	/// </summary>
	public const int SOURCE_SIZE = 64;
	public const int SUBSOURCE_SIZE = 64;
	public const int ITEM_TYPE_SIZE = 64;
	public const int ITEM_NAME_SIZE = 64;

	/// <summary>
	/// This size is an assumption this will need to be updated if the games
	/// gets bigger. 256 is the largest size that a custom event in mentor can be.
	/// 
	/// Rewards include cash and all items contained in the crate.
	/// </summary>
	public const int REWARDS_SIZE = 256;

	private string _source;
	private string _subSource;
	private string _itemType;
	private string _itemName;
	private double _cashReward;
	private string _rewards;

	/// <summary>
	/// All strings are formatted once at construction. The reward string covers cash and every
	/// crate item and is limited to REWARDS_SIZE, so a long item list can be cut short.
	/// </summary>
	public TrunkOpenedEvent(string source, string subSource, string itemType, string itemName, double cashReward, List<CrateItemDataBase> rewards) : base("trunkOpened")
	{
		_source = FormatString(source, SOURCE_SIZE);
		_subSource = FormatString(subSource, SUBSOURCE_SIZE);
		_itemType = FormatString(itemType, ITEM_TYPE_SIZE);
		_itemName = FormatString(itemName, ITEM_NAME_SIZE);
		_cashReward = cashReward;
		_rewards = FormatString(GenerateRewardString(_cashReward, rewards), REWARDS_SIZE);
	}
	public override void AddEventData(Hashtable data)
	{
		base.AddEventData(data);

		data["source"] = _source;
		data["subsource"] = _subSource;
		// These keys are snake_case, unlike the camelCase keys in UnlockEvent; the names here are
		// what the analytics side receives.
		data["item_name"] = _itemName;
		data["item_type"] = _itemType;
		data["reward"] = _rewards;
	}
}
