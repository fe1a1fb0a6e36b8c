/*
 * Shows a shard card reward that flies from where it spawned to the HUD button matching the
 * shard's reward type. It is set up either from a breakpoint sequence through OnSetup or directly
 * through SetupFromEventReward. Both paths fill the card images, the amount text and the target
 * position. A timer trigger fires after _actionDelay, and OnTriggerComplete then starts Move. Move
 * glows the target button, plays a sound, removes the sequence from the map screen if one exists,
 * and destroys the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class BreakpointShardReward : BreakpointRewardBase
{
    #region Fields

    // References
    [Header("Breakpoint Shard Reward Settings")]
    [SerializeField] Image                  _iconImage = null;
    [SerializeField] Image                  _cardBackImage = null;

    ShardData.RewardType                    _rewardType;

    #endregion Fields

    #region Public Methods

    /// <summary>
    /// Used without a breakpoint sequence. It sets its own 0.25 second delay and animator, creates
    /// the trigger with no sequence, and then fills the card.
    /// </summary>
    public void SetupFromEventReward(double quantity, ShardCrateItemData crateItemData)
    {
        _actionDelay = 0.25f;

        _animator = GetComponent<Animator>();

        _amountText.fontMaterial.shader = Shader.Find(_amountText.fontMaterial.shader.name);
        _amountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(quantity));

        CreateTrigger(null);

        SetupCard(crateItemData);
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Ignores its parameter and reads the _sequence field instead. With no sequence, the trigger
    /// id ends in an empty name.
    /// </summary>
    protected override void CreateTrigger(BreakpointSequenceData sequence)
    {
        System.DateTime utcNow = TimerService.instance.now;

        // We do this so we have a "real time delay"
        _eventTrigger = TimerService.instance.CreateTrigger(utcNow, utcNow.AddSeconds(_actionDelay), OnTriggerComplete);
        _eventTrigger.id = "BREAKPOINT CARD CONSTRUCT: " + (_sequence != null ? _sequence.crateReward.GetRewardName() : string.Empty);
    }

    protected override void OnSetup(BreakpointSequenceData sequence)
    {
        // Reads the _sequence field, not the parameter, and casts that sequence's crate to
        // ShardCrateItemData for SetupCard.
        ShardCrateItemData rewardItem = _sequence.crateReward as ShardCrateItemData;
        
        SetupCard(rewardItem);

        _amountText.fontMaterial.shader = Shader.Find(_amountText.fontMaterial.shader.name);
        _amountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(_sequence.rewardAmount));
    }

    /// <summary>
    /// Both setup paths end here. The reward type saved here later decides which HUD button glows
    /// in Move, and the target's world position is captured only once, at setup.
    /// </summary>
    private void SetupCard(ShardCrateItemData crateItemData)
    {
        var shardData = crateItemData.shardData;

        _iconImage.sprite = shardData.GetMiniDisplayIcon();
        _cardBackImage.sprite = DataManager.instance.coreConfigurationData.GetCardBackingMiniForCrateItemData(crateItemData, UserData.Content.Permanent);

        _rewardType = shardData.rewardType;

        var target = HudManager.instance.GetScreenButtonTransfromForShardRewardType(_rewardType);
        _moveTowardsPosition = target.position;
    }

    /// <summary>
    /// The move starts only while _eventTrigger is set.
    /// </summary>
    protected override void OnTriggerComplete()
    {
        if (_eventTrigger != null)
        {
            _moveCoroutine = StartCoroutine(Move());
        }
    }

    protected override System.Collections.IEnumerator Move()
    {
        // Passing true keeps the card's world position while it is reparented under the HUD.
        transform.SetParent(HudManager.instance.transform, true);

        _animator.SetTrigger("ScaleDown");

        // Mathf.Sign returns 1 for zero, so a target directly above or below curves out to the
        // right. A target to the left gives -1.
        float dir = Mathf.Sign(_moveTowardsPosition.x - transform.position.x);
        StartCoroutine(Auto.CurveToWorld(transform, Vector2.right * dir, _moveTowardsPosition, _moveDuration, Ease.Linear));

        // The glow starts 0.25 seconds before the move's duration ends, and the final wait closes
        // that gap. For example, with a 1 second move the glow starts at 0.75 and the card is
        // destroyed at 1.0.
        yield return new WaitForSeconds(_moveDuration - 0.25f);

        switch(_rewardType)
        {
            case ShardData.RewardType.CharacterUnlock:
                HudManager.instance.PlayCharacterButtonGlow();
                break;
            case ShardData.RewardType.TrunkOpening:
                HudManager.instance.PlayStoreButtonGlow();
                break;
            default:
                // Any other reward type throws here, which ends the coroutine before the sound,
                // the sequence removal and the Destroy.
                throw new System.NotImplementedException();
        }

        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.cardHittingHUD.asset);

        yield return new WaitForSeconds(0.25f);

        if (_sequence != null)
        {
            ScreenManager.instance.mapScreen.RemoveBreakpointSequenceData(_sequence);
        }

        Destroy(gameObject);
    }

    #endregion Protected Methods
}
