/*
 * Holds the lifecycle shared by the breakpoint rewards. Setup binds a sequence, registers this
 * reward with it, and then calls CreateTrigger followed by OnSetup. Subclasses supply those two
 * methods plus OnTriggerComplete and Move. InterruptSequence cancels any pending timer and move
 * coroutine, and it also runs when the object is destroyed.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class BreakpointRewardBase : MonoBehaviour {

    [Header("Breakpoint Card Base Settings")]
    [SerializeField]
    protected TextMeshProUGUI _amountText = null;
    
    // timer before we play the move to the target icon animation
    [SerializeField]    
    protected float _actionDelay = 1.0f;

    // Time to move from the explode location to the target space
    [SerializeField]
    protected float _moveDuration = 1.0f;
    
    protected TimerService.TimerEventRequest _eventTrigger = null;
    protected Coroutine _moveCoroutine = null;
    protected BreakpointSequenceData _sequence = null;

    protected Animator _animator = null;
    protected Vector2 _moveTowardsPosition;

    protected virtual void OnDestroy() {
        InterruptSequence();
    }

    public void Setup(BreakpointSequenceData sequence) {

        _animator = GetComponent<Animator>();
        // The field is assigned before the abstract calls because the overrides read _sequence
        // rather than their parameter.
        _sequence = sequence;
        _sequence.AddReward(this);

        CreateTrigger(sequence);
        OnSetup(sequence);
    }

    public void InterruptSequence() {

        // Skips cancelling when no TimerService instance exists, but the fields are still cleared
        // below.
        if (_eventTrigger != null && TimerService.instance != null) {
            TimerService.instance.CancelTrigger(ref _eventTrigger);
        }

        if (_moveCoroutine != null)
            StopCoroutine(_moveCoroutine);

        // Clearing both fields makes repeated calls harmless and stops OnTriggerComplete from
        // starting Move afterwards.
        _eventTrigger = null;
        _moveCoroutine = null;
    }

    protected abstract void CreateTrigger(BreakpointSequenceData sequence);
    protected abstract void OnSetup(BreakpointSequenceData sequence);
    protected abstract void OnTriggerComplete();
    protected abstract IEnumerator Move();

}
