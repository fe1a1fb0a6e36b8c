/*
 * Shows a shard reward as a shard card and opens the shard info dialog when pressed.
 */
using UnityEngine;
using SoltaVex;
using SoltaVex.Services.Mentor;

public class EventShardRewardCard : EventRewardCard
{
	[Header("Event Shard Reward Card Settings")]
	[SerializeField] private ShardCardDisplay _shardCard;

	protected override void OnInitialize(CrateItemDataBase crateItem, bool locked)
	{
		// Crate items that are not ShardCrateItemData fail the cast and leave the card as it was.
		ShardCrateItemData shardCrateItemData = crateItem as ShardCrateItemData;
		if(shardCrateItemData != null)
		{
			_shardCard.stackCount = (int)shardCrateItemData.GetRewardItemQuantity();
			_shardCard.Setup(shardCrateItemData.shardData, CardProgressDisplayMode.STACK);
			_shardCard.SetInfoIconVisibility(true);
		}
	}

	public void HandleCardPressed()
	{
		if (_shardCard != null) 
		{
			// The dialog is filled in its callback with whatever shard data the card currently
			// holds.
			ScreenManager.instance.ShowDialogAsync<ShardInfoDialog>("ShardInfoDialog", true, false, (ShardInfoDialog dialog) => {
				dialog.Setup(_shardCard.shardData);
				},0);
		}
	}
}
