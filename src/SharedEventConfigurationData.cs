/*
 * Holds the prefabs for shared events and maps crate item types to reward card prefabs. Each
 * prefab property returns the asset held by its reference. GetRewardCardPrefab walks the reward
 * list in order and returns the prefab of the first entry whose type is the same as the one asked
 * for.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName="Settings/Shared Event")]
public class SharedEventConfigurationData : ScriptableObject
{
    /// <summary>
    /// Pairs a type, limited in the inspector to CrateItemDataBase types, with the prefab used to
    /// show a reward of that type.
    /// </summary>
    [Serializable]
    private class RewardDisplay
    {
        [SerializeField] [TypeReferenceFilter(typeof(CrateItemDataBase))] private TypeReference _type;
        [SerializeField] [WeakReference] private AssetReferencePrefab _prefab;

        public System.Type type { get { return _type.type; } }
        public GameObject prefab { get { return _prefab.asset; } }
    }

    [Header("Event Prefabs")]
    [SerializeField, WeakReference] private AssetReferencePrefab _eventComingSoonButton;
    [SerializeField, WeakReference] private AssetReferencePrefab _eventComingSoonDialog;
    [SerializeField, WeakReference] private AssetReferencePrefab _collectPreviousRewardsButton;
    [SerializeField, WeakReference] private AssetReferencePrefab _waitingForEventResultsButton;
    [SerializeField, WeakReference] private AssetReferencePrefab _collectPreviousRewardsDialog;

    [Header("Rewards")]
    [SerializeField] private List<RewardDisplay> _rewardCards;

    public GameObject eventComingSoonButton { get { return _eventComingSoonButton.asset; } }
    public GameObject eventComingSoonDialog { get { return _eventComingSoonDialog.asset; } }
    public GameObject collectPreviousRewardsButton { get { return _collectPreviousRewardsButton.asset; } }
    public GameObject waitingForEventResultsButton { get { return _waitingForEventResultsButton.asset; } }
    public GameObject collectPreviousRewardsDialog { get { return _collectPreviousRewardsDialog.asset; } }
    /// <summary>
    /// Uses exact type equality, so a subclass of a listed type gets no prefab. Returns null when
    /// no entry matches.
    /// </summary>
    public GameObject GetRewardCardPrefab(Type type)
    {
        GameObject prefab = null;
        foreach (RewardDisplay reward in _rewardCards)
        {
            if (reward.type == type)
            {
                prefab = reward.prefab;
                // Stops at the first match, so a later entry with the same type is never used.
                break;
            }
        }

        return prefab;
    }
}
