/*
 * Shows a cash or liquor amount at a breakpoint, keeps the label inside the canvas, and after
 * _actionDelay either bursts cash into loot or flies liquor to the HUD. The sequence's
 * rewardIsCash flag selects the branch at every step. Every method reads _sequence, so this reward
 * works only through the base Setup. The cash path explodes, glows the cash bar and is destroyed
 * at once. The liquor path runs Move, which glows the liquor bar, plays a sound, clears offsets,
 * removes the sequence data and then destroys the object.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BreakpointCurrencyReward : BreakpointRewardBase {

    [SerializeField]
    private Image _currencyImage;

    // Liquor Currency sometimes uses a different image than what is shown on the HUD.
    [SerializeField]
    private bool _useAltCurrencyImage = false;

    [Header("Breakpoint Currency Reward Settings")]
    [SerializeField]
    private float _insetPixels = 20.0f;

    protected override void CreateTrigger(BreakpointSequenceData sequence) {

        var time = TimerService.instance.now;
        _eventTrigger = TimerService.instance.CreateTrigger(time, time.AddSeconds(_actionDelay), () => OnTriggerComplete(), false);
        // Gives ids such as "BREAKPOINT CASH CONSTRUCT"; it relies on the base Setup having
        // assigned _sequence first.
        _eventTrigger.id = "BREAKPOINT " + (_sequence.rewardIsCash ? "CASH" : "LIQUOR") + " CONSTRUCT";
    }

    protected override void OnSetup(BreakpointSequenceData sequence) {

        string formattedAmount = string.Empty;
        if (_sequence.rewardIsCash) {
            
            // The magnitude symbol is not added here; it is appended below as a separate part.
            formattedAmount = FormattingUtilities.GetFormattedNumber(sequence.rewardAmount, true, false, 3, true);

        } else {

            // Liquor is handled differently.  It always goes through the specific view as we clearly have a special setup.
            int liquorRounded = (int)sequence.rewardAmount;
            // The cast truncates, so 12.9 becomes 12 and prints as "12".
            formattedAmount = string.Format("{0:F0}", (double)liquorRounded);
        }

        // The symbol is computed from the full amount on both paths and drawn at 60% size after
        // the number, as "{number} <size=60%>{symbol}</size>".
        string powerSymbol = FormattingUtilities.GetSymbol(_sequence.rewardAmount, true);
        _amountText.text = string.Format("{0} <size=60%>{1}</size>", formattedAmount, powerSymbol);
        _amountText.fontMaterial.shader = Shader.Find(_amountText.fontMaterial.shader.name);

        // Force the layout to rebuild on this so we can get an accurate pixel size.
        RectTransform rectTransform = transform as RectTransform;
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);

        // Handle cases where the reward would be DAMN close (like within standard inset) to the edge of the canvas.
        Canvas canvas = GetComponentInParent<Canvas>();
        RectTransform canvasRectTransform = canvas.transform as RectTransform;
        // The checks below compare against plus and minus half the canvas width, treating the
        // canvas's local origin as its horizontal centre.
        Bounds rectBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(canvasRectTransform, rectTransform);
        float minX = rectBounds.center.x - rectBounds.extents.x;
        float maxX = rectBounds.center.x + rectBounds.extents.x;

        // Only one side is corrected; a label wider than the canvas is pushed in from the left
        // only.
        if (minX < -canvasRectTransform.rect.width / 2) {

            // With a canvas 1080 wide the edge is at -540. If minX is -560 and the inset is 20,
            // overSize is 40, which moves the left edge to -520.
            float overSize = -(canvasRectTransform.rect.width / 2) - minX + _insetPixels;
            Vector2 leftAdjust = rectTransform.anchoredPosition;
            leftAdjust.x += overSize;
            rectTransform.anchoredPosition = leftAdjust;

        } else if (maxX > canvasRectTransform.rect.width / 2) {

            Vector2 rightAdjust = rectTransform.anchoredPosition;
            // This mirrors the left case: maxX 550 on the same canvas shifts the label left by 550
            // - 540 + 20 = 30, so its right edge ends at 520.
            rightAdjust.x -= maxX - (canvasRectTransform.rect.width / 2) + _insetPixels;
            rectTransform.anchoredPosition = rightAdjust;
        }

        _currencyImage.sprite = GetCurrencySprite();
    }

    protected override void OnTriggerComplete() {

        if (_sequence.rewardIsCash) {

            // These listeners come from the sequence and are handed to the explosion, so the
            // sequence is told when the burst finishes and when all loot is collected.
            System.Action onExplosionComplete = _sequence.GetExplosionCompleteListener();
            System.Action onAllLootCollected = _sequence.GetAllLootCollectedAction();

            LootExplosion explosion = LootExplosion.Explode(LootType.cash, _sequence.rewardAmount, new LootExplosion.SpawnParameters(transform.position, "Products"), new LootExplosion.MentorParameters(false), new LootExplosion.OffsetParameters(true, -1), null, onExplosionComplete, onAllLootCollected);
            _sequence.TrackExplosion(explosion);

            HudManager.instance.cashBar.PlayGlow();
            // The cash path does not call RemoveBreakpointSequenceData itself and never starts
            // Move.
            Destroy(gameObject);

        } else { // Liquor Type

            if (_eventTrigger != null) {
                StartCoroutine(Move());
            }
        }
    }

    protected override IEnumerator Move() {

        transform.SetParent(HudManager.instance.transform, true);

        _animator.SetTrigger("ScaleDown");
        // Read at move time, unlike the card reward, which fixes its target during setup.
        _moveTowardsPosition = HudManager.instance.liquorBar.liquorIcon.transform.position;

        float sign = Mathf.Sign(_moveTowardsPosition.x - transform.position.x);
        StartCoroutine(Auto.CurveToWorld(transform, (Vector2.right * sign), _moveTowardsPosition, _moveDuration, Ease.Linear));

        // Glows the bar 0.25 s before arrival; the sound plays only after the final 0.25 s wait.
        yield return new WaitForSeconds(_moveDuration - 0.25f);
        HudManager.instance.liquorBar.PlayGlow();
        yield return new WaitForSeconds(0.25f);
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.liquorHittingWallet.asset);

        _sequence.ClearAnyOffsets();
        ScreenManager.instance.mapScreen.RemoveBreakpointSequenceData(_sequence);
        Destroy(gameObject);
    }

    private Sprite GetCurrencySprite() {
        // A false rewardIsCash is treated as liquor.
        UserData.Currency curCurrency = _sequence.rewardIsCash ? UserData.Currency.Cash : UserData.Currency.Liquor;

        if (_useAltCurrencyImage) {
            return DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(curCurrency);
        }
        else {
            return DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(curCurrency);
        }
    }
}
