/*
 * Builds an end-of-event reward dialog. Initialize lets the subclass fill its texts and supply an
 * EventResult, then creates reward cards from that result. The collect button stays disabled until
 * EnableCollectButton is called. The first accepted press reports the world positions of the
 * reward explosion transforms through onCollect and closes the dialog. Closing while the map
 * screen is current restarts business production.
 */
using System;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.AssetManagement;

public abstract class AbstractEventCompleteDialog : DialogBase 
{
    [Header("Abstract Event Complete Dialog Settings")]
    [SerializeField]
    protected TextMeshProUGUI _titleText;
    
    [SerializeField]
    protected TextMeshProUGUI _eventLiquorCountText;
    
    [SerializeField]
    protected TextMeshProUGUI _permanentLiquorCountText;
    
    [SerializeField]
    protected RectTransform _rewardsContainer;
    
    [SerializeField]
    protected TextMeshProUGUI _collectButtonText;
    
    [SerializeField]
    protected Button _collectButton;
    
    [SerializeField]
    protected Transform[] _rewardExplosionTransforms;
    
    /// <summary>
    /// Both flags are set by the first accepted press, so any later press is ignored.
    /// </summary>
    private bool _hasCollected;
    private bool _collectingRewards;

    /// <summary>
    /// Receives one point per entry of _rewardExplosionTransforms, in the same order.
    /// </summary>
    public event Action<Vector2[]> onCollect;
    
    public Transform[] rewardExplosionTransforms
    {
        get
        {
            return _rewardExplosionTransforms;
        }
    }
    
    protected abstract void UpdateUI();

    protected abstract EventResult CreateEventResult();
    
    public void Initialize()
    {
        UpdateUI();
        EventResult eventResult = CreateEventResult();
        AddRewardsToContainer(eventResult);
        // The button stays disabled until EnableCollectButton runs, for example when the
        // conversion animation state exits.
        _collectButton.interactable = false;
        _collectButton.onClick.AddListener(OnCollectButtonPressed);
    }
    
    void OnCollectButtonPressed()
    {
        // Once collection has started or finished, repeated clicks fall through and do nothing.
        if (_hasCollected == false && _collectingRewards == false)
        {
            _collectingRewards = true;
            _collectButton.interactable = false;
            // The points are read before Close runs, while the transforms are still in place.
            Vector2[] worldPoints = CreateWorldPointsForRewards();

            if (onCollect != null)
            {
                onCollect(worldPoints);
            }
            
            _hasCollected = true;
            Close();
        }
    }
    
    protected Vector2[] CreateWorldPointsForRewards()
    {
        // With three explosion transforms there are three points; each world Vector3 position
        // loses its z when it is stored as a Vector2.
        Vector2[] points = new Vector2[_rewardExplosionTransforms.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = _rewardExplosionTransforms[i].position;
        }
        return points;
    }
    
    void AddRewardsToContainer(EventResult eventResult)
    {
        SharedEventConfigurationData sharedEventConfigurationData = DataManager.instance.coreConfigurationData.sharedEventConfigurationData;
        
        // Thresholds are walked in list order; the first threshold with no reward ends the loop,
        // so no cards are made for the thresholds after it.
        foreach (EventMilestoneList.MilestoneThreshold threshold in eventResult.milestoneThresholds)
        {
            CrateItemDataBase item = threshold.GetReward();

            if (item == null)
            {
                break;
            }

            Type type = item.GetType();
            // The reward's runtime type selects the card prefab; a type with no prefab gets no
            // card and the loop moves on.
            GameObject rewardCardPrefab = sharedEventConfigurationData.GetRewardCardPrefab(type);
            
            if (rewardCardPrefab != null)
            {
                GameObject go = Instantiate(rewardCardPrefab);
                go.transform.SetParent(_rewardsContainer, false);
                EventRewardCard rewardCard = go.GetComponent<EventRewardCard>();
                
                if (rewardCard != null)
                {
                    // A card is shown unlocked only when its item is found by List.Contains in the
                    // unlocked rewards; otherwise it is marked locked.
                    bool unlockedReward = eventResult.unlockedRewards.Contains(item);
                    bool isLocked = !unlockedReward;
                    rewardCard.Initialize(item, isLocked, unlockedReward);
                }
            }
        }
    }
    
    public void EnableCollectButton()
    {
        _collectButton.interactable = true;
    }
    
    protected override void OnClosed(DialogBase dialog)
    {
        // Production is restarted only when the dialog closes over the map screen.
        if (ScreenManager.instance.currentScreenID == ScreenID.Map)
        {
            ScreenManager.instance.mapScreen.StartBusinessProduction();
        }

        base.OnClosed(dialog);
    }

    /// <summary>
    /// Pairs the rewards the player unlocked with the full milestone threshold list that drives
    /// card creation.
    /// </summary>
    protected struct EventResult
    {
        public List<CrateItemDataBase> unlockedRewards;
        public List<EventMilestoneList.MilestoneThreshold> milestoneThresholds;

        public EventResult(List<CrateItemDataBase> unlockedRewards, List<EventMilestoneList.MilestoneThreshold> milestoneThresholds)
        {
            this.unlockedRewards = unlockedRewards;
            this.milestoneThresholds = milestoneThresholds;
        }
    }
}
