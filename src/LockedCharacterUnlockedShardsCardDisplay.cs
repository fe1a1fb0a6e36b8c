/*
 * Extends the unlocked-costume card for a locked character that is collecting shards. It adds a
 * shard count, a progress bar that pulses once enough shards are owned, and badges for new and
 * affordable shards. Refresh caches the shard data and the owned amount. The pulse and the
 * new-shard badge read those caches, so they show nothing until Refresh has run, and Cleanup
 * clears the caches again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LockedCharacterUnlockedShardsCardDisplay : UnlockedCostumeCardDisplay
{
    #region Inspector Data
    [Header("LockedCharacterUnlockedShardsCardDisplay Settings")]
    [SerializeField]
    private TextMeshProUGUI _cardCountText;
    
    [SerializeField]
    private Slider _cardCountProgressBar;

    [SerializeField]
    private PulseUI _cardCountPulseUI;

    [SerializeField]
    private Image _newShardBadge;

    [SerializeField]
    private Image _affordableBadge;

    [SerializeField]
    private Image _shardIcon;
    #endregion
    
    /// <summary>
    /// Filled by Refresh and cleared by Cleanup; null means no shard data is cached yet.
    /// </summary>
    [System.NonSerialized]
    private ShardData _cachedShardData;

    [System.NonSerialized]
    private int _cachedShardAmount;

    /// <summary>
    /// Reapplies the pulse from the cached values each time the card is enabled. It does nothing
    /// before the first Refresh.
    /// </summary>
    private void OnEnable()
    {
        UpdateProgressBarPulse();
    }

    public override void Cleanup()
    {
        base.Cleanup();
        _cachedShardData = null;
        _cachedShardAmount = 0;
    }

    public override void Refresh()
    {
        // The caches are filled before base.Refresh because that call reaches the overridden
        // UpdateNewNotificationState, which reads _cachedShardData.
        _cachedShardData = _characterData.shardData;

        if(_cachedShardData != null)
        {
            _cachedShardAmount = ShardUtilities.GetShardAmount(_cachedShardData.GetShardType());

            int requiredShards = _cachedShardData.characterUnlockData.requiredShards;
            _cardCountText.text = string.Format("{0}/{1}", _cachedShardAmount, requiredShards);

            // Example: owning 3 of 10 shards shows "3/10" with the bar at 0.3. Owning 12 of 10
            // shows "12/10", clamps the bar to 1 and plays the pulse.
            float percentComplete = (float)_cachedShardAmount / (float)requiredShards;
            _cardCountProgressBar.value = Mathf.Clamp01(percentComplete);

            UpdateProgressBarPulse();
        }

        base.Refresh();
    }

    public override void UpdateNewNotificationState()
    {
        // The base call sets the costume badge; this method then sets the separate shard badge.
        base.UpdateNewNotificationState();

        bool shardIsNew = false;

        if (_cachedShardData != null)
        {
            Shard shard = ShardUtilities.GetShard(_cachedShardData.GetShardType());

            if (shard != null)
            {
                shardIsNew |= BadgeNotificationService.instance.IsNewShard(shard);
            }
        }

        SetNewShardNotificationState(shardIsNew);
    }

    /// <summary>
    /// Only the shard badge is driven from outside; the costume badge is left as it is.
    /// </summary>
    public override void SetNewNotificationState(bool show)
    {
        SetNewShardNotificationState(show);
    }

    protected void SetNewShardNotificationState(bool show)
    {
        _newShardBadge.enabled = show;
    }

    public void UpdateAffordableNotificationState()
    {
        // Reads the character's shard data directly rather than the cache, so it also works before
        // Refresh.
        ShardData shardData = _characterData.shardData;

        bool canAfford = ShardUtilities.CanAfford(shardData);
        SetAffordableNotificationState(canAfford);
    }

    public override void SetAffordableNotificationState(bool state)
    {
        _affordableBadge.enabled = state;
    }

    public override void Setup(IProgressData progressData)
    {
        // base.Setup assigns _characterData, which Refresh needs.
        base.Setup(progressData);

        _shardIcon.sprite = DataManager.instance.coreConfigurationData.artConfigurationData.shardsMiniWhiteOutlineIcon;

        Refresh();
    }

    private void UpdateProgressBarPulse()
    {
        if(_cachedShardData != null && _cardCountPulseUI != null)
        {
            // The pulse plays once owned shards reach or exceed the requirement, and stops
            // otherwise.
            if(_cachedShardAmount >= _cachedShardData.characterUnlockData.requiredShards)
            {
                _cardCountPulseUI.Play();
            }
            else
            {
                _cardCountPulseUI.Stop();
            }
        }
    }   
}
