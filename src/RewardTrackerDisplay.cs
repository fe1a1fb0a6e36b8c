/*
 * Drives an event reward tracker UI: milestone dots, a progress bar with a count label, and a
 * reward overlay that plays unlock animations as a tracked goal value passes each milestone
 * threshold. Setup builds one dot per threshold and subscribes to the goal variable; each change
 * either snaps the visuals or runs one progress coroutine at a time. That coroutine moves
 * _displayedValue milestone by milestone, filling the bar, dimming the screen, playing overlay
 * animations and any plot point sequence, until the current threshold and bar fill are reached.
 * Open dialogs and the welcome-back flag hold the sequence back until they clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The GameObject must also carry an Animator, and Setup must run before enabling does anything
/// beyond clearing stale coroutine state.
/// </summary>
public class RewardTrackerDisplay : MonoBehaviour
{
    /// <summary>
    /// Raised after the click sound plays and, when the code finds no current threshold, after the
    /// ray fade starts.
    /// </summary>
    public event Action OnInfoButtonPressed;
    
    [SerializeField] private Transform _milestoneIndicatorContainer;
    [SerializeField] private Sprite _milestoneComplete;
    [SerializeField] private Sprite _milestoneIncomplete;
    [SerializeField] private Sprite _milestoneTransitionGlow;
    [SerializeField] private ProgressBar _progressBar;
    [SerializeField] private Image _finalRewardImage;
    [SerializeField] private Image _currentRewardImage;
    [SerializeField] private Image _currentRewardBacking;
    [SerializeField] private GameObject _rewardSpinner;
    [SerializeField] private Button _infoButton;
    [SerializeField] private Image _goalImage;
    [SerializeField] private TextMeshProUGUI _progressLabel;
    [SerializeField] private Canvas _rewardCanvas;
    [SerializeField] private float _secondsForBarFill;
    [SerializeField] private RewardOverlay _rewardOverlay;
    [SerializeField] private CanvasGroup _raysHideGroup;
    
    private EventMilestoneSettings _milestoneSettings;
    private bool _trackingVariable;
    
    private Animator _animator;
    private Image _indicatorGlow;
    private List<Image> _indicators;

    private bool _isSetup;

    private bool _isWaitingForDialogs;
    private bool _isWaitingForWelcomeBack;
    /// <summary>
    /// The goal value the visuals currently show. It trails the real goal variable while the
    /// progress coroutine steps through milestones and catches up when the sequence ends.
    /// </summary>
    private double _displayedValue;

    /// <summary>
    /// Non-null only while AnimateProgressCoroutine runs; AnimateProgress uses it to keep to a
    /// single sequence.
    /// </summary>
    private Coroutine _progressCoroutine;
    /// <summary>
    /// Set only after the welcome-back wait ends, so it can be false while _progressCoroutine is
    /// already set.
    /// </summary>
    private bool _isAnimatingRewardProgress;
    /// <summary>
    /// Set before each overlay animation wait and cleared by AnimatorUpdateProgressLabelAndReward,
    /// so a refresh from elsewhere also releases those waits.
    /// </summary>
    private bool _waitForAnimation;
    
    /// <summary>
    /// -1 marks the canvas sorting order as not yet captured; ElevateRewardLayer records the real
    /// value on its first call.
    /// </summary>
    private int _initialSortingOrder = -1;

    public Button infoButton => _infoButton;

    /// <summary>
    /// True for the whole sequence, including the time spent waiting for the welcome-back flag.
    /// </summary>
    public bool isAnimating => _progressCoroutine != null;

    private void OnEnable()
    {
        // Before Setup there are no settings or indicators, so the refresh is skipped.
        if (_isSetup)
        {
            SyncDots();
            AnimatorUpdateProgressLabelAndReward();
        }

        // Unity stops coroutines when the object is disabled. A handle left from before would make
        // AnimateProgress think a sequence is still running and never start a new one. The dialog
        // wait and the reward animation died the same way, so their flags are cleared too.
        _progressCoroutine = null;
        _isWaitingForDialogs = false;
        _isAnimatingRewardProgress = false;
    }

    /// <summary>
    /// Runs once until Cleanup resets _isSetup. The order matters: settings and the indicator list
    /// must exist before CreateIndicators calls SyncDots.
    /// </summary>
    public void Setup(EventMilestoneSettings milestoneSettings)
    {
        if (!_isSetup)
        {
            _raysHideGroup.alpha = 0f;

            _progressCoroutine = null;

            _animator = GetComponent<Animator>();

            _milestoneSettings = milestoneSettings;

            _indicators = new List<Image>();
            
            if (_infoButton != null)
            {
                // Removing first keeps repeated Setup calls from stacking a second click handler.
                _infoButton.onClick.RemoveListener(HandleInfoButtonClicked);
                _infoButton.onClick.AddListener(HandleInfoButtonClicked);
            }

            _goalImage.sprite = _milestoneSettings.goalIcon;

            CreateIndicators();
            CreateReward();
            SubscribeToVariable();

            _rewardOverlay.Setup(this);

            // Unity cannot start a coroutine on an inactive object, so an inactive tracker shows
            // the last-seen value at once with no animation.
            if (gameObject.activeInHierarchy)
            {
                if (!_isAnimatingRewardProgress)
                {
                    StartCoroutine(WaitForDialogsClosed());
                }
            }
            else
            {
                _displayedValue = UserData.current.eventUserDataProgress.lastSeenEventGoalProgress;
                SyncWithDisplayedValue();
            }

            _isSetup = true;
        }
    }

    /// <summary>
    /// Destroys the dots, drops the goal subscription and stops any running sequence, so Setup can
    /// rebuild everything.
    /// </summary>
    public void Cleanup()
    {
        if (_isSetup)
        {
            foreach (Image indicator in _indicators) {
                Destroy(indicator.gameObject);
            }
            _indicators.Clear();
            
            UnsubscribeFromVariable();
            if (_progressCoroutine != null) {
                StopCoroutine(_progressCoroutine);
            }
            _progressCoroutine = null;
            _isAnimatingRewardProgress = false;
            
            _isSetup = false;
        }
    }

    /// <summary>
    /// While true, a pending AnimateProgressCoroutine holds at its first step before touching any
    /// visuals.
    /// </summary>
    public void WaitForWelcomeBack(bool state)
    {
        _isWaitingForWelcomeBack = state;
    }

    /// <summary>
    /// Shows the last-seen value first, then polls every 0.2 seconds. The do-while waits at least
    /// one interval even when no dialog is open.
    /// </summary>
    private IEnumerator WaitForDialogsClosed()
    {
        _isWaitingForDialogs = true;

        _displayedValue = UserData.current.eventUserDataProgress.lastSeenEventGoalProgress;
        SyncWithDisplayedValue();

        do
        {
            yield return new WaitForSeconds(.2f);
        } while (ScreenManager.instance.isDialogOpen);

        _isWaitingForDialogs = false;
        InitialUpdate();
    }

    /// <summary>
    /// If the threshold at the last-seen value differs from the current one, milestones were
    /// crossed since the player last looked and the full animation runs. Otherwise the display
    /// snaps to the live goal value without animating the bar.
    /// </summary>
    private void InitialUpdate()
    {
        _displayedValue = UserData.current.eventUserDataProgress.lastSeenEventGoalProgress;

        var currentThreshold = _milestoneSettings.GetCurrentThreshold();
        var doesMilestoneMatch = currentThreshold == 
                  _milestoneSettings.milestones.GetThresholdAtValue(_displayedValue);

        if (!doesMilestoneMatch)
        {
            AnimateProgress();
        }
        else
        {
            _displayedValue = _milestoneSettings.milestones.goalVariable;
            SyncWithDisplayedValue();
        }
    }

    private void HandleInfoButtonClicked()
    {
        var infoClip = DataManager.instance.audioConfigurationData.openMenu.asset;
        AudioController.instance.PlayOneShot(infoClip);

        // The code treats a null current threshold as the end of the track; only then do the
        // reward rays fade out.
        if (_milestoneSettings.GetCurrentThreshold() == null)
        {
            StartCoroutine(AnimateHideRewardRays());
        }
        
        if (OnInfoButtonPressed != null)
        {
            OnInfoButtonPressed();
        }
    }

    /// <summary>
    /// Fades from the current alpha to zero over about one second, because t grows by frame time
    /// and Lerp clamps it at 1.
    /// </summary>
    private IEnumerator AnimateHideRewardRays()
    {
        var start = _raysHideGroup.alpha;
        var t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime;
            _raysHideGroup.alpha = Mathf.Lerp(start, 0f, t);
            yield return new WaitForEndOfFrame();
        }
        
        _raysHideGroup.alpha = 0f;
    }

    public void ElevateRewardLayer(bool elevate)
    {
        // Captured before the null check below, so the first call reads the canvas order directly.
        if (_initialSortingOrder == -1)
        {
            _initialSortingOrder = _rewardCanvas.sortingOrder;
        }

        if (null != _rewardCanvas)
        {
            if (elevate)
            {
                // One above the canvas that holds the screen manager's effects container, so the
                // reward draws over those effects.
                _rewardCanvas.sortingOrder = ScreenManager.instance.effectsContainer.GetComponentInParent<Canvas>().sortingOrder + 1;
            }
            else
            {
                _rewardCanvas.sortingOrder = _initialSortingOrder;
            }
        }
    }

    /// <summary>
    /// Creates one hidden glow image for TweenIndicator, kept out of the container's layout, plus
    /// one dot per threshold in threshold order, so _indicators[i] matches thresholds[i] in both
    /// dot-sync methods.
    /// </summary>
    private void CreateIndicators()
    {
        var newGObject = new GameObject("Indicator Glow", typeof(Image), typeof(LayoutElement));
        _indicatorGlow = newGObject.GetComponent<Image>();
        _indicatorGlow.transform.SetParent(_milestoneIndicatorContainer, false);
        _indicatorGlow.sprite = _milestoneTransitionGlow;
        _indicatorGlow.GetComponent<LayoutElement>().ignoreLayout = true;
        _indicatorGlow.gameObject.SetActive(false);

        foreach (var milestone in _milestoneSettings.milestones.thresholds) {
            var indicatorObject = new GameObject("Indicator " + milestone.requiredAmount, typeof(Image));
            indicatorObject.transform.SetParent(_milestoneIndicatorContainer, false);

            _indicators.Add(indicatorObject.GetComponent<Image>());
        }

        SyncDots();
    }

    private void CreateReward()
    {
        _finalRewardImage.sprite = _milestoneSettings.finalRewardPanel;
    }

    private void SubscribeToVariable()
    {
        // The flag keeps the handler from being registered twice.
        if (!_trackingVariable)
        {
            _milestoneSettings.milestones.SubscribeToGoalVariable(HandleTrackingVariableChanged);
            _trackingVariable = true;
        }
    }

    private void UnsubscribeFromVariable()
    {
        if (_trackingVariable)
        {
            _milestoneSettings.milestones.UnsubscribeFromGoalVariable(HandleTrackingVariableChanged);
            _trackingVariable = false;
        }
    }

    /// <summary>
    /// With a dialog open, a new wait starts only if none is pending and no sequence is playing; a
    /// pending wait rereads the values itself when it finishes.
    /// </summary>
    private void HandleTrackingVariableChanged(IEconomyDependency dependency)
    {
        if (ScreenManager.instance.isDialogOpen)
        {
            if (!_isWaitingForDialogs && !_isAnimatingRewardProgress)
            {
                StartCoroutine(WaitForDialogsClosed());
            }
        }
        else
        {
            AnimateProgress();
        }
    }

    private void AnimateProgress()
    {
        // Recording the value as seen first means a later InitialUpdate finds the milestones
        // matching and does not replay this progress.
        UserData.current.eventUserDataProgress.lastSeenEventGoalProgress = _milestoneSettings.milestones.goalVariable;

        if (!gameObject.activeInHierarchy)
        {
            _displayedValue = _milestoneSettings.milestones.goalVariable;
            SyncWithDisplayedValue();
            return;
        }

        // A change during a running sequence starts nothing new; the loop's exit test rereads the
        // current milestone progress, so it can take another pass.
        if (_progressCoroutine == null)
        {
            _progressCoroutine = StartCoroutine(AnimateProgressCoroutine());
        }
    }

    /// <summary>
    /// Each pass of the outer loop steps through every crossed milestone, then fills the bar inside
    /// the current one. The loop repeats while the bar is still more than 0.05 away from the live
    /// milestone progress.
    /// </summary>
    private IEnumerator AnimateProgressCoroutine()
    {
        yield return new WaitWhile(() => _isWaitingForWelcomeBack);
        
        _isAnimatingRewardProgress = true;

        var steppingThreshold = _milestoneSettings.milestones.GetThresholdAtValue(_displayedValue);
        var currentThreshold = _milestoneSettings.GetCurrentThreshold();

        DimScreen dimScreen = null;
        bool skipUnlockStart = false;
        
        // The overlay's size is captured before its anchors change, so it keeps the same on-screen
        // size when re-anchored to the centre for the dimmed display.
        var rewardRectTransform = _rewardOverlay.GetComponent<RectTransform>();
        var rewardOverlayWidth = rewardRectTransform.rect.width;
        var rewardOverlayHeight = rewardRectTransform.rect.height;
        
        // Step through milestones until the current one is reached
        do
        {
            // Reaching this threshold means no exit wait is needed after the unlock, because the
            // final animation follows.
            var lastThreshold = _milestoneSettings.milestones.thresholds.Last();
            
            while (steppingThreshold != null && steppingThreshold != currentThreshold)
            {
                // Fill bar to next milestone
                var start = _milestoneSettings.milestones.GetProgressForMilestoneAtValue(_displayedValue);
                // The time scales with the part of the bar left to fill. With start 0.25 and
                // _secondsForBarFill 2 the fill takes 1.5 seconds. A start of 1 gives zero
                // duration, and the loop ends after one frame.
                var duration = (1f - start) * _secondsForBarFill;
                var t = 0f;

                // Once the screen is dimmed for an earlier milestone, the fill is skipped and the
                // bar jumps straight to full.
                if (null == dimScreen)
                {
                    while (t < 1f)
                    {
                        t += (Time.deltaTime / duration);
                        _progressBar.progress = Mathf.Lerp(start, 1f, t);
                        yield return new WaitForEndOfFrame();
                    }
                }

                _progressBar.progress = 1f;

                // Start breakpoint animation
                _waitForAnimation = true;
                _displayedValue = steppingThreshold.requiredAmount;

                if (dimScreen == null)
                {
                    yield return new WaitUntil(() => _rewardOverlay.IsReadyToDuplicate());
                    // Anchors at the centre make sizeDelta the actual size, so the stored width
                    // and height keep the overlay unchanged while the dim screen duplicates it.
                    rewardRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                    rewardRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                    rewardRectTransform.sizeDelta = new Vector2((float)rewardOverlayWidth, (float)rewardOverlayHeight);
                    dimScreen = DimScreen.GetOrCreateDimScreen();
                    yield return dimScreen.createDuplicateAndSetDim(_rewardOverlay.gameObject);
                }
                

                {   // Play the breakpoint sound as we break open the box
                    var clip = DataManager.instance.audioConfigurationData.breakpointHit.asset;
                    var playAllComplete = false;

                    AudioController.instance.PlayOneShot(clip);

                    _waitForAnimation = true;
                    if (steppingThreshold == lastThreshold)
                    {
                        playAllComplete = true;
                    }
                    
                    // The first milestone plays the opening unlock; later ones in the same
                    // sequence use the shorter unlock because the overlay is already open.
                    if (!skipUnlockStart)
                    {
                        _rewardOverlay.PlayAnimation("Reward Unlock Start");
                    }
                    else
                    {
                        _rewardOverlay.PlayAnimation("Reward Unlock");
                    }
                    
                    yield return new WaitUntil(() => !_waitForAnimation || _rewardOverlay.rewardOverlayAnimDone);

                    var thresholdPlotPointSequence = steppingThreshold.plotPointSequence;

                    _waitForAnimation = true;
                    _rewardOverlay.PlayAnimation("Reward Unlock Exit");
                    
                    // When the last threshold is hit, playAllComplete lets the code move on
                    // without waiting for the exit animation.
                    yield return new WaitUntil(() => playAllComplete || !_waitForAnimation || _rewardOverlay.rewardOverlayAnimDone);
                    
                    var plotPointComplete = true;
                    var plotPointPresent = false;

                    // The dim is removed and the overlay is stretched back to fill its parent
                    // while the plot point dialog shows. The callback restores the centred size
                    // and fetches the dim screen again.
                    if (null != thresholdPlotPointSequence)
                    {
                        plotPointPresent = true;
                        dimScreen.removeDim();
                        rewardRectTransform.sizeDelta = new Vector2(0f, 0f);
                        rewardRectTransform.anchorMin = new Vector2(0f, 0f);
                        rewardRectTransform.anchorMax = new Vector2(1f, 1f);
                        plotPointComplete = false;
                        PlotPointDialog.ShowPlotPointSequence(
                            thresholdPlotPointSequence, 
                            null, 
                            () => {
                                rewardRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                                rewardRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                                rewardRectTransform.sizeDelta = new Vector2((float)rewardOverlayWidth, (float)rewardOverlayHeight);
                                dimScreen = DimScreen.GetOrCreateDimScreen();
                                plotPointComplete = true;
                                return;
                            },
                            true,
                            false, 
                            true);
                    }
                    
                    // Polled once per frame until the plot point callback sets the flag.
                    while(!plotPointComplete) {
                        yield return null;
                    }
                    
                    if(plotPointPresent) {
                        // The overlay duplicate is made again under the dim screen, because the
                        // dim was removed for the dialog.
                        yield return dimScreen.createDuplicateAndSetDim(_rewardOverlay.gameObject);
                        plotPointPresent = false;
                    }

                    playAllComplete = false;
                    _displayedValue = steppingThreshold.requiredAmount;
                    
                    // Moving _displayedValue to this threshold's required amount makes the lookup
                    // return the next threshold, or null past the last one, which picks the next
                    // or final animation.
                    steppingThreshold = _milestoneSettings.milestones.GetThresholdAtValue(_displayedValue);
                    if (steppingThreshold != null)
                    {
                        UpdateRewardImage();
                        _rewardOverlay.PlayAnimation("Reward Unlock Next");
                        _waitForAnimation = true;
                        yield return new WaitUntil(() => !_waitForAnimation || _rewardOverlay.rewardOverlayAnimDone);
                    }
                    else
                    {
                        _rewardOverlay.PlayAnimation("Reward Unlock Final");
                        _waitForAnimation = true;
                        yield return new WaitUntil(() => !_waitForAnimation || _rewardOverlay.rewardOverlayAnimDone);
                    }


                    if (steppingThreshold != null)
                    {
                        _waitForAnimation = true;
                        // More milestones still to cross set skipUnlockStart, which also ends the
                        // wait below at once. Reaching the current milestone plays the closing
                        // animation and waits for it.
                        if (steppingThreshold != currentThreshold)
                        {
                            skipUnlockStart = true;
                        }
                        else
                        {
                            _rewardOverlay.PlayAnimation("Reward Unlock End");
                        }

                        yield return new WaitUntil(() => skipUnlockStart || !_waitForAnimation || _rewardOverlay.rewardOverlayAnimDone);
                    }
                }

                _rewardOverlay.ClearSortingLayer();
                _waitForAnimation = false;
            }

            {
                // Undoes the dim and returns the overlay to stretch anchors with zero sizeDelta,
                // so it fills its parent again.
                if (null != dimScreen)
                {
                    dimScreen.removeDim();
                    dimScreen = null;
                    rewardRectTransform.sizeDelta = new Vector2(0f, 0f);
                    rewardRectTransform.anchorMin = new Vector2(0f, 0f);
                    rewardRectTransform.anchorMax = new Vector2(1f, 1f);
                }
            }
            
            if (steppingThreshold == currentThreshold)
            {
                var updateTargetValue = _milestoneSettings.milestones.goalVariable;

                // With no current threshold the label shows only the value and the bar stays full.
                if (currentThreshold == null)
                {
                    _progressLabel.text = FormattingUtilities.GetFormattedNumber(updateTargetValue);
                    _progressBar.progress = 1f;
                }
                else
                {
                    _progressLabel.text =
                        FormattingUtilities.GetFormattedNumber(updateTargetValue) + "/" +
                        FormattingUtilities.GetFormattedNumber(currentThreshold.requiredAmount);

                    var start = _milestoneSettings.milestones.GetProgressForMilestoneAtValue(_displayedValue);
                    var end = _milestoneSettings.GetProgressForCurrentMilestone();
                    // With start 0.2, end 0.6 and _secondsForBarFill 2, the partial fill takes 0.8
                    // seconds.
                    var duration = (end - start) * _secondsForBarFill;
                    var t = 0f;

                    while (t < 1f)
                    {
                        t += (Time.deltaTime / duration);
                        _progressBar.progress = Mathf.Lerp(start, end, t);
                        yield return new WaitForEndOfFrame();
                    }

                    _progressBar.progress = end;

                    // Read again so that a threshold crossed during this fill makes the loop run
                    // another stepping pass.
                    currentThreshold = _milestoneSettings.GetCurrentThreshold();
                }

                _displayedValue = updateTargetValue;
            }
        } while (steppingThreshold != currentThreshold || System.Math.Abs(_progressBar.progress - _milestoneSettings.GetProgressForCurrentMilestone()) > 0.05);

        // The final snap sets the dots, label, bar and reward from _displayedValue, which now
        // holds the goal value.
        SyncDots();
        AnimatorUpdateProgressLabelAndReward();

        _progressCoroutine = null;
        _isAnimatingRewardProgress = false;
    }

    /// <summary>
    /// Snaps every visual to _displayedValue with no tweening and leaves the overlay idling in the
    /// normal or final pose.
    /// </summary>
    private void SyncWithDisplayedValue()
    {
        SyncDots();
        AnimatorUpdateProgressLabelAndReward();

        var nextThreshold = _milestoneSettings.milestones.GetThresholdAtValue(_displayedValue);

        if (nextThreshold != null)
        {
            _rewardOverlay.PlayAnimation("Reward Idle");
        }
        else
        {
            _rewardOverlay.PlayAnimation("Reward Final Idle");

        }
    }

    /// <summary>
    /// Called mid-sequence so the overlay shows the next milestone's reward before the next unlock
    /// animation plays; past the last threshold both sprites are cleared.
    /// </summary>
    private void UpdateRewardImage()
    {
        var rewardThreshold = _milestoneSettings.milestones.GetThresholdAtValue(_displayedValue);
        
        if (rewardThreshold != null)
        {
            var rewardData = rewardThreshold.GetReward();
            _currentRewardImage.sprite = rewardData.GetRewardIcon();
            _currentRewardBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingMiniForCrateItemData(rewardData, global::UserData.Content.Permanent);   
        }
        else
        {
            _currentRewardImage.sprite = null;
            _currentRewardBacking.sprite = null;
        }
    }

    /// <summary>
    /// Clearing _waitForAnimation here releases any overlay wait in the running sequence.
    /// </summary>
    private void AnimatorUpdateProgressLabelAndReward()
    {
        _waitForAnimation = false;

        var tempDisplayedValue = _displayedValue;

        var nextThreshold = _milestoneSettings.milestones.GetThresholdAtValue(_displayedValue);
        if (nextThreshold != null)
        {
            // For example a shown value of 1200 with the next threshold needing 2000 gives the
            // formatted 1200, a slash, then the formatted 2000.
            _progressLabel.text =
                FormattingUtilities.GetFormattedNumber(tempDisplayedValue) + "/" +
                FormattingUtilities.GetFormattedNumber(nextThreshold.requiredAmount);
            _progressBar.progress =
                _milestoneSettings.milestones.GetProgressForMilestoneAtValue(_displayedValue);

            {
                var rewardData = nextThreshold.GetReward();
                _currentRewardImage.sprite = rewardData.GetRewardIcon();
                _currentRewardBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingMiniForCrateItemData(rewardData, global::UserData.Content.Permanent);   
            }
        }
        else
        {
            _progressLabel.text =
                FormattingUtilities.GetFormattedNumber(tempDisplayedValue);
            _progressBar.progress = 1f;
            _currentRewardImage.sprite = null;
            _currentRewardBacking.sprite = null;
        }
    }

    /// <summary>
    /// Like SyncDots, but only a dot whose sprite changes gets the glow tween; unchanged dots are
    /// only resized.
    /// </summary>
    public void AnimatorUpdateDots()
    {
        for (var i = 0; i < _milestoneSettings.milestones.thresholds.Count; i++)
        {
            var nextSprite = _displayedValue >= _milestoneSettings.milestones.thresholds[i].requiredAmount ? _milestoneComplete : _milestoneIncomplete;

            if (nextSprite != _indicators[i].sprite)
            {
                StartCoroutine(TweenIndicator(_indicators[i], nextSprite));
            }
            else
            {
                _indicators[i].sprite = nextSprite;
                _indicators[i].SetNativeSize();
            }
        }
    }

    /// <summary>
    /// The sprite swaps at once. The dot then grows from 1x to 2x and shrinks back, each half
    /// lasting 0.175 seconds, while the glow fades in and out at twice the dot's scale.
    /// </summary>
    private IEnumerator TweenIndicator(Image indicatorImage, Sprite newSprite)
    {
        _indicatorGlow.gameObject.SetActive(true);
        _indicatorGlow.transform.position = indicatorImage.transform.position;
        indicatorImage.sprite = newSprite;
        
        var largeScale = Vector3.one * 2f;
        var clear = new Color(1f, 1f, 1f, 0f);
        
        var duration = .35f;
        var t = 0f;
        while (t < 1f)
        {
            t += (Time.deltaTime / (duration / 2f));
            _indicatorGlow.color = Color.Lerp(clear, Color.white, t);
            var nextScale = Vector3.Lerp(Vector3.one, largeScale, t);
            indicatorImage.transform.localScale = nextScale;
            _indicatorGlow.transform.localScale = nextScale;
            _indicatorGlow.transform.localScale *= 2;
            yield return new WaitForEndOfFrame();
        }

        t = 0f;
        while (t < 1f)
        {
            t += (Time.deltaTime / (duration / 2f));
            _indicatorGlow.color = Color.Lerp(Color.white, clear, t);
            var nextScale = Vector3.Lerp(largeScale, Vector3.one, t);
            indicatorImage.transform.localScale = nextScale;
            _indicatorGlow.transform.localScale = nextScale;
            _indicatorGlow.transform.localScale *= 2;
            yield return new WaitForEndOfFrame();
        }

        _indicatorGlow.gameObject.SetActive(true);
    }

    /// <summary>
    /// A dot shows as complete when _displayedValue has reached its threshold's required amount;
    /// this assumes _indicators has one entry per threshold.
    /// </summary>
    private void SyncDots()
    {
        for (var i = 0; i < _milestoneSettings.milestones.thresholds.Count; i++)
        {
            var nextSprite = _displayedValue >= _milestoneSettings.milestones.thresholds[i].requiredAmount ? _milestoneComplete : _milestoneIncomplete;

            _indicators[i].sprite = nextSprite;
            _indicators[i].SetNativeSize();
        }
    }
}
