/*
 * Fills the event info dialog with localized rules text and builds one reward card per threshold
 * in the live milestone settings. Each card is marked achieved if its reward is among the
 * collected rewards, and locked otherwise. Unlike the complete dialog, this loop does not stop
 * early on a missing reward.
 */
using UnityEngine;
using TMPro;
using SoltaVex.Services.AssetManagement;
using System.Collections.Generic;

public class EventInfoDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;    

    [SerializeField]
    private TextMeshProUGUI _rulesHeaderText;    

    [SerializeField]
    private TextMeshProUGUI _rulesContentText;    

    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    [SerializeField]
    private RectTransform _rewardsContainer;

    [SerializeField]
    private RewardTrackerDisplay _rewardTracker = null;

    public void Initialize()
    {
        SetTextValues();
        CreateRewardCards();
    }

    private void OnDestroy()
    {
    }

    void SetTextValues()
    {
        EventLocalizationSettings localizationSettings = DataManager.instance.eventData.localizationSettings;

        _titleText.text = localizationSettings.displayName;
        _rulesHeaderText.text = localizationSettings.eventRules;
        _rulesContentText.text = localizationSettings.eventRulesContent;
        _okButtonText.text = UILocalizationSettings.main.gotIt;
    }

    void CreateRewardCards()
    {
        EventMilestoneSettings milestoneSettings = DataManager.instance.eventMilestoneSettings;
        SharedEventConfigurationData sharedEventConfigurationData = DataManager.instance.coreConfigurationData.sharedEventConfigurationData;
        List<CrateItemDataBase> achievedRewards = milestoneSettings.GetCollectedRewards();

        // The thresholds are copied into a new list before the loop, so the loop does not walk the
        // settings' own list.
        List<EventMilestoneList.MilestoneThreshold> thresholds = new List<EventMilestoneList.MilestoneThreshold>(milestoneSettings.milestones.thresholds);          
        foreach (EventMilestoneList.MilestoneThreshold threshold in thresholds)
        {
            CrateItemDataBase item = threshold.GetReward();
            // Every threshold must have a reward, because the type is read from it without a null
            // check.
            System.Type type = item.GetType();
            GameObject rewardCardPrefab = sharedEventConfigurationData.GetRewardCardPrefab(type);

            if (rewardCardPrefab != null)
            {
                GameObject go = Instantiate(rewardCardPrefab);
                go.transform.SetParent(_rewardsContainer, false);
                EventRewardCard rewardCard = go.GetComponent<EventRewardCard>();

                if (rewardCard != null)
                {
                    // The locked and achieved flags are always opposites, both taken from the same
                    // Contains check.
                    rewardCard.Initialize(item, !achievedRewards.Contains(item), achievedRewards.Contains(item));
                }
            }
        }
    }
}
