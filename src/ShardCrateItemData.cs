/*
 * Defines a crate item that awards shards of one ShardData, resolved lazily from a weak asset
 * reference and then cached. It is always Legendary and is its own reward, and it takes its name,
 * icon and event eligibility from the shard data.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Crate Item/Shard Crate Item Data")]
public class ShardCrateItemData : CrateItemDataBase
{
	[SerializeField] [WeakReference] private AssetReferenceShardData _dataAssetReference;

	[System.NonSerialized] private ShardData _shardDataCache;

	public AssetReferenceShardData dataAssetReference
	{
		get { return _dataAssetReference; }
	}

	public ShardData shardData
	{
		get
		{
			// The reference is resolved on the first read only; a value set through the setter
			// replaces the cache and is returned instead.
			if (_shardDataCache == null)
			{
				_shardDataCache = _dataAssetReference.asset;
			}
			return _shardDataCache;
		}
		set
		{
			_shardDataCache = value;
		}
	}

	public override ItemRarity GetRarity()
	{
		return ItemRarity.Legendary;
	}

	public override void RewardPlayer(double quantity, string source, string subsource, string itemType="", string itemName="", int itemAmount=0, UserData.Content contentMode = UserData.Content.None)
	{
		// Quantity is truncated to whole shards, so 2.9 awards 2.
		var shardCount = (int)quantity;
		var displayNotification = true;
		UserData.current.shards.AddShards(shardData, shardCount, displayNotification, source, subsource, itemName, itemAmount);
	}

	public override CrateContentType GetCrateContentType()
	{
		return CrateContentType.Shard;
	}

	public override bool IsRarityEqualOrBetter(ItemRarity rarity)
	{
		// Always Legendary, so this holds for any rarity not above Legendary in the enum's order.
		return this.GetRarity() >= rarity;
	}

	public override CrateItemDataBase GenerateReward()
	{
		return this;
	}

	public override string GetRewardName()
	{
		return shardData.GetDisplayName();
	}

	public override Sprite GetRewardIcon()
	{
		return shardData.GetDisplayIcon();
	}

	public override bool CanRewardForEvent()
	{
		return shardData.CanAwardCard();
	}

	public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
	{
		var shardPrefab = DataManager.instance.mapConfigurationData.shardBreakpointPrefab;
		var instance = UnityEngine.Object.Instantiate(shardPrefab);
		var trans = instance.transform;
		// Parented without keeping its world position, then moved to the given world point.
		trans.SetParent(ScreenManager.instance.mapScreen.transform, false);
		trans.position = worldPoint;
		
		var shard = instance.GetComponent<BreakpointShardReward>();
		shard.SetupFromEventReward(quantity, this);
	}
}
