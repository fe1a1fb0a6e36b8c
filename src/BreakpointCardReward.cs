/*
 * Shows a card reward that waits briefly and then flies to the HUD button for its upgradeable type
 * before destroying itself. It is set up either by the base Setup, which reads the card from the
 * bound sequence, or by SetupFromEventReward, which has no sequence. Both paths call CreateTrigger
 * and SetupCard. When the timer fires, OnTriggerComplete starts Move. Move reads the
 * _upgradeableType and _moveTowardsPosition that SetupCard stored, so SetupCard must run before
 * the trigger fires.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BreakpointCardReward : BreakpointRewardBase {

    [Header("Breakpoint Card Reward Settings")]
    [SerializeField]
    private Image _iconImage = null;

    [SerializeField]
    private Image _cardBackImage = null;

    private UpgradeableType _upgradeableType;

    /// <summary>
    /// Used when there is no breakpoint sequence. _sequence stays null, so the trigger id gets an
    /// empty suffix and Move skips removing sequence data. The animator is fetched here because the
    /// base Setup is not called.
    /// </summary>
    public void SetupFromEventReward(double quantity, CardCrateItemData crateItemData) {

        // Replaces the serialized delay, so this path always fires after a quarter second.
        _actionDelay = 0.25f;
        _animator = GetComponent<Animator>();
        _amountText.fontMaterial.shader = Shader.Find(_amountText.fontMaterial.shader.name);
        _amountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(quantity, true, false, 0, true));

        // Passes null because this override reads only the _sequence field, which is null on this
        // path.
        CreateTrigger(null);
        SetupCard(crateItemData);
    }

    protected override void CreateTrigger(BreakpointSequenceData sequence) {

        var time = TimerService.instance.now;
        // Fires at now plus _actionDelay, for example 0.25 s on the event path or 1 s with the
        // base default, and then calls OnTriggerComplete.
        _eventTrigger = TimerService.instance.CreateTrigger(time, time.AddSeconds(_actionDelay), () => OnTriggerComplete(), false);
        _eventTrigger.id = "BREAKPOINT CARD CONSTRUCT: " + (_sequence != null ? _sequence.crateReward.GetRewardName() : string.Empty);
    }

    protected override void OnSetup(BreakpointSequenceData sequence) {

        // The `as` cast gives null unless the sequence's crate reward is a CardCrateItemData, and
        // SetupCard reads its asset directly.
        var cardCrateItemData = _sequence.crateReward as CardCrateItemData;
        SetupCard(cardCrateItemData);
        _amountText.fontMaterial.shader = Shader.Find(_amountText.fontMaterial.shader.name);
        _amountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(_sequence.rewardAmount, true, false, 0, true));
    }

    /// <summary>
    /// Rarity starts as None. Business assets are cast without a check. Character and costume
    /// assets only supply a rarity when they are the matching concrete class. Any other type throws
    /// before the backing or target is set.
    /// </summary>
    private void SetupCard(CardCrateItemData crateItemData) {

        IProgressData asset = crateItemData.asset;

        _upgradeableType = asset.GetAssociatedUpgradeableType();
        ItemRarity itemRarity = ItemRarity.None;
        switch (_upgradeableType) {

            case UpgradeableType.Business:
                BusinessData businessData = asset as BusinessData;
                itemRarity = businessData.businessRarity;
                _iconImage.sprite = businessData.smallIconSprite;
                break;
            case UpgradeableType.Character:
                CharacterData characterData = null;
                // An asset of another class still gets its icon from GetDisplayIcon but keeps
                // rarity None when the card backing is chosen.
                if (asset is CharacterData) {
                    characterData = asset as CharacterData;
                    itemRarity = characterData.characterRarity;
                }
                _iconImage.sprite = asset.GetDisplayIcon();
                break;
            case UpgradeableType.Costume:
                CostumeData costumeData = null;
                if (asset is CostumeData) {
                    costumeData = asset as CostumeData;
                    itemRarity = costumeData.rarity;
                }
                _iconImage.sprite = asset.GetDisplayIcon();
                break;
            default:
                throw new System.NotImplementedException();
        }
        _cardBackImage.sprite = DataManager.instance.coreConfigurationData.GetCardBackingMiniForRarity(_upgradeableType, itemRarity);

        RectTransform targetTransform = HudManager.instance.GetScreenButtonTransfromForUpgradeableType(_upgradeableType);
        // Captured at setup time, so Move flies to where the button was then; assigning to a
        // Vector2 drops z.
        _moveTowardsPosition = targetTransform.position;
    }

    protected override void OnTriggerComplete() {

        // InterruptSequence nulls _eventTrigger, so an interrupted reward never starts moving.
        if (_eventTrigger != null) {
            // Kept so that InterruptSequence, which runs from OnDestroy, can stop the coroutine.
            _moveCoroutine = StartCoroutine(Move());
        }
    }

    protected override IEnumerator Move() {

        // worldPositionStays is true, so the reward keeps its screen position while it is
        // reparented under the HUD.
        transform.SetParent(HudManager.instance.transform, true);

        _animator.SetTrigger("ScaleDown");

        // Gives +1 when the target is to the right or directly level, because Mathf.Sign(0) is 1,
        // and -1 when it is to the left; this horizontal vector goes in as the curve's direction
        // argument.
        float sign = Mathf.Sign(_moveTowardsPosition.x - transform.position.x);
        StartCoroutine(Auto.CurveToWorld(transform, (Vector2.right * sign), _moveTowardsPosition, _moveDuration, Ease.Linear));

        // With _moveDuration 1 this waits 0.75 s, so the glow and sound start 0.25 s before
        // arrival; the later 0.25 s wait covers the rest of the flight.
        yield return new WaitForSeconds(_moveDuration - 0.25f);
        switch (_upgradeableType) {
            case UpgradeableType.Business:
                HudManager.instance.PlayBusinessButtonGlow();
                break;
            case UpgradeableType.Character:
            // Costume cards share the character button glow.
            case UpgradeableType.Costume:
                HudManager.instance.PlayCharacterButtonGlow();
                break;
            default:
                throw new System.NotImplementedException();
        }
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.cardHittingHUD.asset);
        yield return new WaitForSeconds(0.25f);

        // Null on the event-reward path.
        if (_sequence != null) {
            ScreenManager.instance.mapScreen.RemoveBreakpointSequenceData(_sequence);
        }

        // Destroying the object also stops the CurveToWorld coroutine running on it.
        Destroy(gameObject);
    }
}
