/*
 * Adds repeater behaviour to a map character: a countdown timer, an info button that opens the
 * upgrade dialog, and a collect button that claims the repeater's reward. Setup wires timer,
 * button, map-screen and collection events only when the character is a repeater, and Cleanup
 * removes them all. UpdateRepeaterCollectButtonVisibility is the central refresh: it starts an
 * unstarted repeater, and otherwise shows the timer while running or the collect button once
 * ready. If a reveal, plot point or sparkle sequence is active, the button is deferred by a
 * coroutine that waits for those to end.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Core;

public class MapRepeaterCharacter : MapCharacter
{
    /// <summary>
    /// Trigger names sent to the costume's Animator.
    /// </summary>
    private static readonly string ANIMATION_TRIGGER_RUN = "run";
    private static readonly string ANIMATION_TRIGGER_COLLECT = "collect";

    [Header("Map Repeater Settings")]
    [SerializeField]
    private RectTransform _repeaterTimerContainer;
    [SerializeField]
    private RepeaterTimer _repeaterTimer;
    [SerializeField]
    private Button _repeaterInfoButton;
    [SerializeField]
    private Button _repeaterCollectButton;
    [SerializeField]
    private Image _repeaterCollectButtonIcon;

    /// <summary>
    /// Found in the costume added through HandleCostumeAdded; while null, animation triggers are
    /// skipped.
    /// </summary>
    [NonSerialized]
    private Animator _repeaterAnimator;
    /// <summary>
    /// Handle of the pending deferred show, kept so at most one wait runs and Cleanup can stop it.
    /// </summary>
    [NonSerialized]
    private Coroutine _showRepeaterCollectCoroutine;
    /// <summary>
    /// Set while a collect request is outstanding so repeated taps send only one request.
    /// </summary>
    [NonSerialized]
    private bool _waitingOnRepeaterCollectResponse;
    [NonSerialized]
    private Coroutine _startRepeaterAnimationCoroutine;

    public RectTransform repeaterTimerContainer
    {
        get { return _repeaterTimerContainer; }
    }

    public RepeaterTimer repeaterTimer
    {
        get { return _repeaterTimer; }
    }

    public Button collectButton
    {
        get { return _repeaterCollectButton; }
    }

    public override void Setup()
    {
        base.Setup();

        // Non-repeater characters get no subscriptions and their repeater UI is left untouched.
        var isRepeater = RepeaterUtilities.IsCharacterRepeater(characterData);

        if (isRepeater)
        {
            _repeaterTimer.Setup(characterData);
            _repeaterTimer.onTimerComplete += HandleRepeaterTimerComplete;

            _repeaterInfoButton.onClick.AddListener(HandleRepeaterInfoButton);
            _repeaterCollectButton.onClick.AddListener(HandleRepeaterCollectButton);

            ScreenManager.instance.mapScreen.onMapScreenSequenceStarted += HandleMapScreenRevealStarted;
            ScreenManager.instance.mapScreen.onMapScreenSequenceComplete += HandleMapScreenRevealComplete;

            RepeaterUtilities.onRepeaterCollected += HandleRepeaterCollected;

            // Brings the UI in line with the repeater's current state right after wiring.
            UpdateRepeaterCollectButtonVisibility();
        }
    }

    private void OnEnable()
    {
        // Skipped while characterData is null, since every repeater query needs it.
        if (characterData != null)
        {
            UpdateRepeaterCollectButtonVisibility();
        }
    }

    public override void Cleanup()
    {
        base.Cleanup();

        // Stops a pending deferred show so it cannot reveal the button after cleanup.
        StopShowRepeaterCollectCoroutine();

        // Removal also runs for non-repeaters; taking off a handler that was never added does
        // nothing.
        _repeaterTimer.onTimerComplete -= HandleRepeaterTimerComplete;

        _repeaterInfoButton.onClick.RemoveListener(HandleRepeaterInfoButton);
        _repeaterCollectButton.onClick.RemoveListener(HandleRepeaterCollectButton);

        ScreenManager.instance.mapScreen.onMapScreenSequenceStarted -= HandleMapScreenRevealStarted;
        ScreenManager.instance.mapScreen.onMapScreenSequenceComplete -= HandleMapScreenRevealComplete;

        RepeaterUtilities.onRepeaterCollected -= HandleRepeaterCollected;
    }

    private void StopShowRepeaterCollectCoroutine()
    {
        if (_showRepeaterCollectCoroutine != null)
        {
            StopCoroutine(_showRepeaterCollectCoroutine);
            _showRepeaterCollectCoroutine = null;
        }
    }

    private void HandleRepeaterTimerComplete()
    {
        UpdateRepeaterCollectButtonVisibility();
    }

    private void HandleRepeaterInfoButton()
    {
        var character = UserData.current.GetUpgradeableFromData<Character>(characterData);

        if (character != null)
        {
            ScreenManager.instance.ShowDialogAsync<UpgradeCharacterCardDialog>("UpgradeCharacterCardDialog", true, false, (dialog) =>
            {
                dialog.Show(character);
            });
        }
    }

    private void HandleRepeaterCollectButton()
    {
        if (!_waitingOnRepeaterCollectResponse)
        {
            _waitingOnRepeaterCollectResponse = true;

            // The result is ignored: the flag is cleared and the UI refreshed whatever the
            // outcome.
            RepeaterUtilities.TryCollectFromRepeater(characterData, UserData.current.contentMode, (RepeaterUtilities.RepeaterCollectResult repeaterCollectResult) =>
            {
                _waitingOnRepeaterCollectResponse = false;
                UpdateRepeaterCollectButtonVisibility();
            });
        }
    }

    private void HandleMapScreenRevealStarted()
    {
        // Hides timer, info and collect buttons while the map reveal plays; the reveal-complete
        // handler restores them.
        HideRepeaterUI();
    }

    private void HandleMapScreenRevealComplete()
    {
        UpdateRepeaterCollectButtonVisibility();
    }

    private void HandleRepeaterCollected(CharacterData characterData, double amount)
    {
        // The collection event is static and fires for every repeater, so only this character's
        // own collections are shown.
        if (characterData == this.characterData)
        {
            var rewardItemData = RepeaterUtilities.GetRepeaterReward(characterData, characterData.level);
            rewardItemData.CreateRewardEffect(amount, _repeaterCollectButton.transform.position);
        }
    }

    protected override void HandleCostumeAdded(GameObject costumeGameObject)
    {
        // A null costume leaves the previously found animator in place.
        if (costumeGameObject != null)
        {
            _repeaterAnimator = costumeGameObject.GetComponentInChildren<Animator>();
        }
    }

    /// <summary>
    /// Example: started and ready during a sparkle sequence gives the run animation now and the
    /// collect button once the sequence ends; started but not ready gives timer and info button.
    /// </summary>
    private void UpdateRepeaterCollectButtonVisibility()
    {
        var repeaterStarted = RepeaterUtilities.IsRepeaterStarted(characterData, UserData.current.contentMode);

        if (repeaterStarted)
        {
            var repeaterReadyToCollect = RepeaterUtilities.IsRepeaterReadyToCollect(characterData, UserData.current.contentMode);

            if (repeaterReadyToCollect)
            {
                var canShowRepeaterCollectButton = CanShowRepeaterCollectButton();

                if (canShowRepeaterCollectButton)
                {
                    ShowRepeaterCollectButton(true);
                }
                else
                {
                    // Replaces any earlier wait so two coroutines never race to show the button.
                    StopShowRepeaterCollectCoroutine();

                    _showRepeaterCollectCoroutine = StartCoroutine(DelayedShowRepeaterCollectButton());
                    UpdateRepeaterAnimation(ANIMATION_TRIGGER_RUN);
                }
            }
            else
            {
                ShowRepeaterCollectButton(false);
                UpdateRepeaterAnimation(ANIMATION_TRIGGER_RUN);
            }
        }
        else
        {
            var isRepeater = RepeaterUtilities.IsCharacterRepeater(characterData);
            var character = UserData.current.GetUpgradeableFromData<Character>(characterData);

            if (character != null && isRepeater)
            {
                // Re-runs the check after starting so the started branches decide what is shown.
                character.StartRepeater();
                UpdateRepeaterCollectButtonVisibility();
            }
            else
            {
                HideRepeaterUI();
            }
        }

        // Reached on every branch, so the notification badge follows each refresh.
        RefreshNotifications();
    }

    private void UpdateRepeaterAnimation(string state)
    {
        if (_repeaterAnimator != null)
        {
            _repeaterAnimator.SetTrigger(state);
        }
    }

    private bool CanShowRepeaterCollectButton()
    {
        // All four blocking conditions must be clear before the button may appear.
        return !ScreenManager.instance.inCharacterRevealSequence
            && !ScreenManager.instance.inCharacterPlotPoint
            && !ScreenManager.instance.inBusinessSparkleSequence
            && !ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive();
    }

    private void ShowRepeaterCollectButton(bool show)
    {
        // The collect button is exclusive with the info button and timer.
        _repeaterCollectButton.gameObject.SetActive(show);
        _repeaterInfoButton.gameObject.SetActive(!show);
        _repeaterTimer.gameObject.SetActive(!show);

        if (show)
        {
            var sprite = RepeaterUtilities.GetRepeaterRewardIconWithWhiteOutline(characterData, characterData.level);
            _repeaterCollectButtonIcon.sprite = sprite;

            UpdateRepeaterAnimation(ANIMATION_TRIGGER_COLLECT);
        }
    }

    private IEnumerator DelayedShowRepeaterCollectButton()
    {
        // WaitUntil re-checks the predicate every frame until it returns true.
        yield return new WaitUntil(()=>
        {  
            return CanShowRepeaterCollectButton();
        });

        ShowRepeaterCollectButton(true);
        RefreshNotifications();

        // Cleared so a later stop does not target a finished coroutine.
        _showRepeaterCollectCoroutine = null;
    }

    /// <summary>
    /// Unlike ShowRepeaterCollectButton(false), this hides the info button and timer as well.
    /// </summary>
    private void HideRepeaterUI()
    {
        _repeaterCollectButton.gameObject.SetActive(false);
        _repeaterInfoButton.gameObject.SetActive(false);
        _repeaterTimer.gameObject.SetActive(false);
    }

    protected override bool ShouldShowNotification()
    {
        // Follows readiness alone, so the notification can show while the collect button is still
        // deferred.
        return RepeaterUtilities.IsRepeaterReadyToCollect(characterData, UserData.current.contentMode);
    }
}
