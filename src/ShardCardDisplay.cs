/*
 * Shard card that shows progress toward the shard's reward. It supplies shard-specific values to
 * the inherited card-count widget: owned cards come from the player's shard amount, required cards
 * come from the character-unlock requirement, and the level is always 0. Setup stores the
 * ShardData first because these overrides and HandleCardPressed all read it. Cleanup, which also
 * runs on destroy, finishes any running count-up timer and drops the data. Pressing the card acts
 * only for character-unlock shards.
 */
using UnityEngine;
using TMPro;

using UnityEngine.UI;

public class ShardCardDisplay : UpgradableCardDisplay, ICardDisplay, IDuplicatable
{
    #region Inspector Data
    [Header("Shard Card Display Settings")]
    [SerializeField]
    protected Image _shardIcon;

    [SerializeField]
    protected Image _rewardIcon;
    #endregion

    [System.NonSerialized]
    protected ShardData _shardData;

    /// <summary>
    /// Called, when not null, with the character that a character-unlock shard grants when the card
    /// is pressed.
    /// </summary>
    protected System.Action<Character> _onCardPressed;

    public ShardData shardData
    {
        get{ return _shardData; }
    }

    /// <summary>
    /// The one-argument Setup uses no progress display mode.
    /// </summary>
    public void Setup(IProgressData progressData)
    {
        Setup(progressData, CardProgressDisplayMode.NONE);
    }

    public override void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        // Set before base.Setup and Refresh run, because the overrides below dereference it.
        _shardData = progressData as ShardData;

        base.Setup(progressData, progressDisplayMode);

        _shardIcon.sprite = DataManager.instance.coreConfigurationData.artConfigurationData.shardsIcon;
        _rewardIcon.sprite = _shardData.GetRewardIcon();

        Refresh();
    }

    protected void OnDestroy()
    {
        Cleanup();
    }

    protected override Sprite GetBackingImage(UserData.Content contentMode)
    {
        // The content mode is ignored: every shard card uses the legendary character backing for
        // permanent content.
        return DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character,ItemRarity.Legendary,UserData.Content.Permanent);
    }

    public override void DisplayCardCountOffset(int offset)
    {
        base.DisplayCardCountOffset(offset);
        // SetCardTimer runs after the base has applied the offset.
        SetCardTimer();
    }

    protected override int GetCardLevel()
    {
        return 0;
    }

    protected override int GetNumberOfOwnedCards()
    {
        return ShardUtilities.GetShardAmount(_shardData.GetShardType());
    }

    protected override int GetTotalRequiredCards()
    {
        // Reward types other than character unlock need 0 cards.
        int requiredCards = 0;

        if(_shardData.rewardType == ShardData.RewardType.CharacterUnlock)
        {
            requiredCards = _shardData.characterUnlockData.requiredShards;
        }

        return requiredCards;
    }

    protected override bool ShouldShowProgressBarCompleteLocalization()
    {
        bool progressComplete = false;

        // For character-unlock shards, the bar counts as complete once that character is unlocked;
        // for other reward types it never does.
        if(_shardData.rewardType == ShardData.RewardType.CharacterUnlock)
        {
            progressComplete = _shardData.characterUnlockData.characterData.IsUnlocked();
        }

        return progressComplete;
    }
    
    public override void HandleCardPressed()
    {
        if(_shardData.rewardType == ShardData.RewardType.CharacterUnlock)
        {
            // Looks up the player's own Character for the unlock's CharacterData before notifying
            // the listener.
            Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _shardData.characterUnlockData.characterData);

            SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);

            if (_onCardPressed != null)
            {
                _onCardPressed(character);
            }

            // Base press handling runs last and only for character-unlock shards; presses on other
            // reward types do nothing.
            base.HandleCardPressed();
        }
    }

    #region ICardDisplay
    public void Cleanup()
    {
        _ownedCardOffset = 0;

        // A running count-up is finished through CountupTimerDone rather than left running.
        if (_cardCountupTimer != null)
        {
            CountupTimerDone();
        }

        _shardData = null;
    }

    public void Refresh()
    {
        UpdateCardCountWidget();
    }

    /// <summary>
    /// Entering the screen only refreshes the count widget.
    /// </summary>
    public void OnScreenEnter()
    {
        Refresh();
    }

    public virtual void SetAffordableNotificationState(bool state)
    {
    }

    public virtual void SetNewNotificationState(bool state)
    {
    }
    #endregion
    
    #region IDuplicatable
    public bool IsReadyToDuplicate()
    {
        return true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // Same duplication as the other cards: a full copy with its ICardDisplay component
        // destroyed, so only the visuals remain.
        GameObject visualDuplicate = GameObject.Instantiate(this.gameObject) as GameObject;
        ICardDisplay newDisplay = visualDuplicate.GetComponent<ICardDisplay>();
        GameObject.Destroy(newDisplay as Component);
        
        return visualDuplicate;
    }
    #endregion
    
    #region ICardDisplay
    GameObject ICardDisplay.gameObject
    {
        get { return this.gameObject; }
    }

    Transform ICardDisplay.transform
    {
        get { return this.transform; }
    }
    #endregion
}
