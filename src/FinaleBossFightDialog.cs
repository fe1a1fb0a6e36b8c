/*
 * Runs the finale boss fight screen. Setup prepares the characters, the boss and the reward
 * display, then starts a four-second countdown trigger whose expiry calls StartBossFight. From
 * then on, OnScreenTapped adds damage to the shared finaleBossState, while BossFightSequence polls
 * that state each frame to advance through rewardBars and refresh the bar and the timer. The fight
 * ends when the last bar is emptied or when the boss timer calls HandleTimerFinished, and both
 * paths lead to RunFinalSequence. That method reports the result, shows a closing message, then
 * opens FinaleBossWinDialog and closes this dialog once that one closes. The countdown and the
 * boss timer can each be paused and resumed from outside.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Mentor;
using SoundKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using SoltaVex.RalleTo.Features.PlotPoints;

public class FinaleBossFightDialog : DialogBase
{
    [SerializeField] private ProgressBar _bossBar;
    [SerializeField] private TextMeshProUGUI _timerText;
    [SerializeField] private Image _bossImage;
    [SerializeField] private GameObject _julian;
    [SerializeField] private GameObject _bubbles;
    [SerializeField] private GameObject _ricky;
    [SerializeField] private TextMeshProUGUI _bossfightPowerText;
    [SerializeField] private PrizeSparkle _prizeDisplay;
    [SerializeField] private Image _trunkImage;
    [SerializeField] private TextMeshProUGUI _rewardCountText;
    [SerializeField] private GameObject _dimScreen;
    [SerializeField] private TextMeshProUGUI _fightDoneText;
    [SerializeField] private TextMeshProUGUI _countdownText;
    /// <summary>
    /// Seconds the win or time-up message stays on screen in RunFinalSequence before the win dialog
    /// opens.
    /// </summary>
    [SerializeField] private double _postFightDelay;
    [SerializeField] private Animator _dialogAnimator;
    [SerializeField] private BossFightTapTip _tapTipContainer;
    [SerializeField] private Button _screenTapButton;

    private Coroutine _bossFightCountdownCoroutine;
    private Coroutine _bossFightCoroutine;
    private Coroutine _plotPointCoroutine;
    /// <summary>
    /// Live countdown trigger; it is null while the countdown is paused, which tells
    /// BossFightCountdownSequence to read the cached time instead.
    /// </summary>
    private TimerService.TimerEventRequest _bossFightCountdownTimer;
    private FinaleBossData _finaleBossData;

    /// <summary>
    /// Countdown seconds left when PauseCountdownTimer ran; ResumeCountdownTimer builds a new
    /// trigger from this value.
    /// </summary>
    private float _cachedRemainingCountdownTime;
    /// <summary>
    /// Set by StartBossFight and cleared when the fight ends by either path; OnScreenTapped ignores
    /// taps while it is false, so no damage lands during the countdown or the closing sequence.
    /// </summary>
    private bool _bossFightActive;
    private bool _countdownComplete;
    private bool _bossFightComplete;

    private Animator _julianAnimator;
    private Animator _rickyAnimator;
    private Animator _bubblesAnimator;

    private SKSound _bossMusic;

    private List<AudioClip> _bossHits;

    private const string IDLE_STATE_TRIGGER = "Idle";
    private const string FIGHT_STATE_TRIGGER = "Fight";

    public bool countdownComplete { get { return _countdownComplete; } }
    public bool bossFightComplete { get { return _bossFightComplete; } }

    /// <summary>
    /// The countdown is started near the end, so everything prepared here is in place before
    /// StartBossFight can fire.
    /// </summary>
    public void Setup(FinaleBossData finaleBossData)
    {
        _finaleBossData = finaleBossData;
        // Five hit sounds; OnScreenTapped plays one of them at random on each tap.
        _bossHits = new List<AudioClip>
        {
            DataManager.instance.audioConfigurationData.bossFightHit1.asset,
            DataManager.instance.audioConfigurationData.bossFightHit2.asset,
            DataManager.instance.audioConfigurationData.bossFightHit3.asset,
            DataManager.instance.audioConfigurationData.bossFightHit4.asset,
            DataManager.instance.audioConfigurationData.bossFightHit5.asset
        };

        // First throws if no character carries the given special flag, so the character data must
        // contain all three.
        CharacterData characterJulian = DataManager.instance.allCharacterDatas.Cast<CharacterData>().Where(c => c.specialCharacter == SpecialCharacter.Julian).First();
        CharacterData characterRicky = DataManager.instance.allCharacterDatas.Cast<CharacterData>().Where(c => c.specialCharacter == SpecialCharacter.Ricky).First();
        CharacterData characterBubbles = DataManager.instance.allCharacterDatas.Cast<CharacterData>().Where(c => c.specialCharacter == SpecialCharacter.Bubbles).First();

        _julianAnimator = _julian.GetComponent<Animator>();
        // Locked companions are hidden rather than animated; OnScreenTapped checks this active
        // state before sending Fight triggers.
        if (UserData.current.IsUnlocked(UpgradeableType.Character, characterJulian))
        {
            _julianAnimator.SetTrigger(IDLE_STATE_TRIGGER);
        }
        else
        {
            _julian.gameObject.SetActive(false);
        }

        _bubblesAnimator = _bubbles.GetComponent<Animator>();
        if (UserData.current.IsUnlocked(UpgradeableType.Character, characterBubbles))
        {
            _bubblesAnimator.SetTrigger(IDLE_STATE_TRIGGER);
        }
        else
        {
            _bubbles.gameObject.SetActive(false);
        }

        _rickyAnimator = _ricky.GetComponent<Animator>();
        if (UserData.current.IsUnlocked(UpgradeableType.Character, characterRicky))
        {
            _rickyAnimator.SetTrigger(IDLE_STATE_TRIGGER);
        }
        else
        {
            _ricky.gameObject.SetActive(false);
        }


        if (_bossfightPowerText != null)
        {
            double powerText = DataManager.instance.bossConfigurationData.GetPlayerTapPowerMultiplier();
            _bossfightPowerText.text = string.Format("x{0}", FormattingUtilities.GetFormattedMultiplier(powerText));
        }

        CostumeDisplay.AddAndScalePrefabToTransform(_finaleBossData.bossCharacterData.largePrefab, _bossImage.transform);

        _bossBar.progress = 0f;
        _countdownText.text = string.Empty;
        // The timer text comes from the shared boss state with an 's' appended, so 30 shows as
        // "30s".
        _timerText.text = UserData.current.finaleBossState.secondsRemaining.ToString() + 's';

        _tapTipContainer.gameObject.SetActive(false);

        // Reads rewardBars at the saved barIndex, so the count matches the bar the fight starts
        // on.
        UpdateRewardCount();

        _countdownComplete = false;
        _bossFightComplete = false;

        StartBossFightCountdown();

        // The plot point sequence runs alongside the countdown and the fight; RunFinalSequence
        // waits for it before showing the result.
        if (_finaleBossData.plotPointData != null)
        {
            _plotPointCoroutine = StartCoroutine(PlotPointSequence(_finaleBossData.plotPointData));
        }

        SoltaVex.Singleton<AudioController>.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.bossMusic.asset);
    }

    /// <summary>
    /// Stops the fight loop first because that loop reads _finaleBossData every frame, and the
    /// field is cleared at the end of this method.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);

        if (_bossFightCoroutine != null)
        {
            StopCoroutine(_bossFightCoroutine);
            _bossFightCoroutine = null;
        }

        if (_bossMusic != null)
        {
            if (_bossMusic.audioSource.isPlaying)
            {
                _bossMusic.stop();
            }
            _bossMusic = null;
        }

        // The black overlay is skipped while a character reveal sequence is running.
        if (!ScreenManager.instance.inCharacterRevealSequence)
        {
            ScreenManager.instance.ShowOverlay(Color.black);
        }       

        _finaleBossData = null;
        _bossHits = null;
    }

    // --------------------------------------------------------------------------
    // Boss Countdown
    // --------------------------------------------------------------------------
    private void StartBossFightCountdown()
    {
        if (null != _dimScreen)
        {
            _dimScreen.SetActive(true);
        }

        // The countdown length is fixed at four seconds, and StartBossFight is the callback when
        // the trigger fires.
        _bossFightCountdownTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(4), StartBossFight, false);
        _bossFightCountdownTimer.id = "BOSS FIGHT";
        
        _bossFightCountdownCoroutine = StartCoroutine(BossFightCountdownSequence());
    }

    private IEnumerator BossFightCountdownSequence()
    {
        while (true)
        {
            // Once PauseCountdownTimer has removed the trigger, the display freezes on the cached
            // value until ResumeCountdownTimer runs.
            float remainingTime = (_bossFightCountdownTimer != null) ? (float)_bossFightCountdownTimer.remainingTime.TotalSeconds : _cachedRemainingCountdownTime;

            // Whole seconds are floored, so 3.7 shows "3"; below one second the localized fight
            // text replaces the number.
            if (remainingTime < 1.0f)
            {
                _countdownText.text = DataManager.instance.uiLocalizationSettings.bossFightDialogFight.GetLocalized();
            }
            else
            {
                _countdownText.text = Mathf.FloorToInt(remainingTime).ToString();
            }

            // Only sets _countdownComplete and ends at zero; the fight itself is started by the
            // trigger callback.
            if (remainingTime <= 0)
            {
                _countdownComplete = true;
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Needs a live trigger because it reads remainingTime from it, so call it once per pause and
    /// pair it with ResumeCountdownTimer.
    /// </summary>
    public void PauseCountdownTimer()
    {
        _cachedRemainingCountdownTime = (float)_bossFightCountdownTimer.remainingTime.TotalSeconds;
        TimerService.instance.CancelTrigger(ref _bossFightCountdownTimer);
        _bossFightCountdownTimer = null;
    }

    /// <summary>
    /// Re-creates the trigger for the cached remaining seconds, with the same callback and id as
    /// StartBossFightCountdown.
    /// </summary>
    public void ResumeCountdownTimer()
    {
        _bossFightCountdownTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(_cachedRemainingCountdownTime), StartBossFight, false);
        _bossFightCountdownTimer.id = "BOSS FIGHT";
    }

    /// <summary>
    /// Pauses the shared boss timer and shows the dim screen together with the countdown text.
    /// </summary>
    public void PauseBossTimer()
    {
        UserData.current.finaleBossState.PauseBossTimer();
        SetScreenDimActive(true);
    }

    /// <summary>
    /// Resumes with HandleTimerFinished as the expiry callback, as StartBossFight does, and hides
    /// the dim screen.
    /// </summary>
    public void ResumeBossTimer()
    {
        UserData.current.finaleBossState.ResumeBossTimer(HandleTimerFinished);
        SetScreenDimActive(false);
    }

    /// <summary>
    /// Fired by the countdown trigger: starts the boss timer and the per-frame fight loop, then
    /// opens the screen to taps.
    /// </summary>
    private void StartBossFight()
    {
        UserData.current.finaleBossState.StartBossTimer(HandleTimerFinished);
        _bossFightCoroutine = StartCoroutine(BossFightSequence());
        SetScreenDimActive(false);
        _tapTipContainer.gameObject.SetActive(true);

        _bossFightActive = true;
    }

    /// <summary>
    /// Called after barIndex has already moved on, so the sparkle shows the reward count of the
    /// newly reached bar.
    /// </summary>
    private void UpgradePrize()
    {
        if (_prizeDisplay != null)
        {
            _prizeDisplay.Setup(null, _finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].rewardCrate.numberOfRewards);
            Animator sparkleAnimator = _prizeDisplay.GetComponent<Animator>();
            if (sparkleAnimator != null)
            {
                sparkleAnimator.SetTrigger("Sparkle");
            }
        }
    }

    /// <summary>
    /// Only called from Setup.
    /// </summary>
    private void UpdateRewardCount()
    {
        var crateData = _finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].rewardCrate;
        var count = crateData.numberOfRewards;
        _rewardCountText.text = count.ToString();
    }

    /// <summary>
    /// Tap damage only counts while _bossFightActive is set, and each visible companion plays its
    /// Fight animation.
    /// </summary>
    public void OnScreenTapped()
    {
        if (_bossFightActive)
        {
            if (_julianAnimator.gameObject.activeSelf)
            {
                _julianAnimator.SetTrigger(FIGHT_STATE_TRIGGER);
            }
            if (_bubblesAnimator.gameObject.activeSelf)
            {
                _bubblesAnimator.SetTrigger(FIGHT_STATE_TRIGGER);
            }
            if (_rickyAnimator.gameObject.activeSelf)
            {
                _rickyAnimator.SetTrigger(FIGHT_STATE_TRIGGER);
            }

            // Damage accumulates on the shared state; BossFightSequence compares it with the bar
            // health on its next frame.
            UserData.current.finaleBossState.damageInflicted += DataManager.instance.bossConfigurationData.GetPlayerTapPower();

            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Count-1.
            SoltaVex.Singleton<AudioController>.instance.PlayOneShot(_bossHits[UnityEngine.Random.Range(0, _bossHits.Count)]);

            // Move is only started when the tap tip is not already moving.
            if (!_tapTipContainer.isMoving)
            {
                _tapTipContainer.Move();
            }
        }
    }

    /// <summary>
    /// Per-frame loop that turns accumulated damage into bar progress and bar changes until the
    /// last bar breaks.
    /// </summary>
    private IEnumerator BossFightSequence()
    {
        while (true)
        {
            // The timer text only refreshes while the boss timer exists.
            if (UserData.current.finaleBossState.bossFightTimer != null)
            {
                _timerText.text = UserData.current.finaleBossState.secondsRemaining.ToString() + 's';
            }

            // When damage reaches the current bar's health, that bar breaks; damage then resets to
            // zero, so any overshoot is not carried into the next bar.
            if (UserData.current.finaleBossState.damageInflicted >= _finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].barHealth)
            {
                UserData.current.finaleBossState.damageInflicted = 0;

                // On the last bar the fight stops: taps are disabled, the bar is shown full and
                // the timer is paused before the final sequence.
                if (UserData.current.finaleBossState.barIndex == _finaleBossData.rewardBars.Count - 1)
                {
                    _bossFightActive = false;
                    _bossBar.progress = 1f;
                    UserData.current.finaleBossState.PauseBossTimer();
                    yield return new WaitForSeconds(0.1f);
                    // Pushing barIndex to rewardBars.Count lets RunFinalSequence tell a full win
                    // from time running out.
                    UserData.current.finaleBossState.barIndex++;
                    // Waits for the final sequence; the yield break then ends the loop before the
                    // progress line, which would otherwise index past the last bar.
                    yield return StartCoroutine(RunFinalSequence());
                    yield break;
                }

                // For any other bar, moves to the next bar and sparkles its reward.
                UserData.current.finaleBossState.barIndex++;
                UpgradePrize();
            }

            // Progress is damage over the current bar's health, so 40 damage against 100 health
            // gives 0.4.
            _bossBar.progress = (float)(UserData.current.finaleBossState.damageInflicted / _finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].barHealth);

            yield return null;
        }
    }

    /// <summary>
    /// Callback for boss timer expiry: blocks taps, zeroes the remaining seconds and runs the final
    /// sequence.
    /// </summary>
    private void HandleTimerFinished()
    {
        _bossFightActive = false;
        UserData.current.finaleBossState.secondsRemaining = 0;
        StartCoroutine(RunFinalSequence());
    }

    private IEnumerator RunFinalSequence()
    {
        // barIndex counts broken bars, so the reward goes to the last broken bar. Two broken bars
        // give index 1, none gives 0, and a full win over three bars (barIndex 3) gives 2.
        int index = Mathf.Max(0, UserData.current.finaleBossState.barIndex - 1);

        // Send finale boss complete Mentor Event
        SendBossFightMentorEvent(index);

        _bossFightComplete = true;
        _tapTipContainer.gameObject.SetActive(false);

        // Yielding a Coroutine waits until it finishes, so the result is held back until the plot
        // point sequence ends.
        if (_plotPointCoroutine != null)
        {
            yield return _plotPointCoroutine;
        }

        // "Fight Complete" display text and stop fight animations
        if (UserData.current.finaleBossState.barIndex == _finaleBossData.rewardBars.Count)
        {
            // Only a full win leaves barIndex equal to the bar count; any lower value means time
            // ran out.
            _fightDoneText.text = DataManager.instance.uiLocalizationSettings.bossFightDialogWin.GetLocalized();
        }
        else
        {
            _fightDoneText.text = DataManager.instance.uiLocalizationSettings.bossFightDialogTimeUp.GetLocalized();
        }

        // Speed 0 freezes each companion animator on its current frame.
        if (_julianAnimator != null) { _julianAnimator.speed = 0f; }
        if (_rickyAnimator != null) { _rickyAnimator.speed = 0f; }
        if (_bubblesAnimator != null) { _bubblesAnimator.speed = 0f; }

        _dimScreen.SetActive(true);
        _fightDoneText.gameObject.SetActive(true);

        yield return new WaitForSeconds((float)_postFightDelay);

        _fightDoneText.gameObject.SetActive(false);

        // The win dialog receives the reward index, and this dialog closes only when that one
        // closes.
        ScreenManager.instance.ShowDialogAsync<FinaleBossWinDialog>("FinaleBossWinDialog", true, false, (dialog) =>
        {
            dialog.Setup(_finaleBossData, index);
            dialog.onClosed += (winDialog) =>
            {
                this.Close();
            };
        });
    }

    private void SendBossFightMentorEvent(int rewardIndex)
    {
        // Win means at least one bar was broken, not all of them; a single broken bar before time
        // ran out still counts as a win.
        BossFightCompleteEvent.Result result = UserData.current.finaleBossState.barIndex > 0 ? BossFightCompleteEvent.Result.Win : BossFightCompleteEvent.Result.Lose;

        // Remaining seconds are rounded up, so 2.1 is reported as 3.
        int timeRemaining = Mathf.CeilToInt(UserData.current.finaleBossState.secondsRemaining);

        double boostMultipler = DataManager.instance.bossConfigurationData.GetPlayerTapPowerMultiplier();
        // Damage per tap comes from the tap damage expression, evaluated with the current
        // multiplier bound to "multiplier".
        double damagePerTap = DataManager.instance.bossConfigurationData.playerTapDamage.Evaluate(new Dictionary<string, double>() { { "multiplier", boostMultipler } });

        var rewardName = _finaleBossData.rewardBars[rewardIndex].rewardCrate.name;

        BossFightCompleteEvent bossFightCompleteEvent = new BossFightCompleteEvent(result, timeRemaining, damagePerTap, rewardName);
        Mentor.Instance.SendEvent(bossFightCompleteEvent);
    }

    /// <summary>
    /// The dim screen and the countdown text always switch on and off together.
    /// </summary>
    private void SetScreenDimActive(bool active)
    {
        _dimScreen.SetActive(active);
        _countdownText.gameObject.SetActive(active);
    }

    /// <summary>
    /// Shows the plot point sequence and finishes once its completion callback sets the flag.
    /// </summary>
    private IEnumerator PlotPointSequence(PlotPointSequenceData plotPointData)
    {
        bool complete = false;

        PlotPointDialog.ShowPlotPointSequence(plotPointData, null, () => complete = true, false, false, true);

        yield return new WaitUntil(() => complete);
    }

    /// <summary>
    /// Empty override, so the back button does nothing during the fight.
    /// </summary>
    protected override void HandleBackButtonPressed()
    {
    }
}
