/*
 * Rebuilds the list of reward tier displays. Each RenderTiers call empties the container, asks the
 * rewards data for the tiers active at the given bucket size, and renders one template clone per
 * tier. The template is detached in Awake, so OnDestroy must destroy it explicitly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SRF;

public class RewardsTiersDisplay : MonoBehaviour
{
	[SerializeField] private GameObject _rewardTierDisplaySource;
	[SerializeField] private Transform _rewardsContainer;
	
	private RewardsTiersData _rewards;

	void Awake()
	{
		_rewardTierDisplaySource.transform.SetParent(null);
	}

	public void RenderTiers(LeaderboardEntryRenderData activePlayerEntryRenderData, RewardsTiersData rewards, int totalBucketSize)
	{
		_rewardsContainer.DestroyChildren();
		_rewards = rewards;
		IEnumerable<ActiveRewardTier> activeRewardTiers = _rewards.GetActiveRewardTiers(totalBucketSize);
		foreach(ActiveRewardTier activeRewardTier in activeRewardTiers)
			RenderTier(activePlayerEntryRenderData, activeRewardTier);
	}

	void OnDestroy()
	{
		Destroy(_rewardTierDisplaySource);
	}

	private void RenderTier(LeaderboardEntryRenderData activePlayerEntryRenderData, ActiveRewardTier rewardTier)
	{
		GameObject tierSource = Instantiate(_rewardTierDisplaySource, _rewardsContainer);
		// Detaching the template turns its world scale into its local scale, so each clone resets
		// its scale to one.
		tierSource.transform.localScale = Vector3.one;
		tierSource.SetActive(true);

		RewardTierDisplay rewardTierDisplay = tierSource.GetComponent<RewardTierDisplay>();
		rewardTierDisplay.Render(activePlayerEntryRenderData, rewardTier);
	}	
}
