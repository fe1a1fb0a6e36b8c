/*
 * Drives a map item timer from a repeater character's cooldown, supplying the icon, reward
 * quantity, level and timing that the MapItemTimer base asks for. Setup(CharacterData) accepts
 * only repeater characters, subscribes to repeater events and calls UpdateRepeaterTimer. That
 * method creates or amends a TimerService trigger from the repeater's UTC start and completion
 * times; when completion has already passed, it stops the trigger and fires completion at once.
 * OnDestroy unsubscribes and cancels the trigger. Update ticks the base only after a character was
 * stored, so a rejected Setup leaves the timer idle.
 */
using System;
using UnityEngine;

public class RepeaterTimer : MapItemTimer {
    // Data
    CharacterData _characterData;

    /// <summary>
    /// Trigger for the current cooldown; null when none runs, and reused through AmendTrigger
    /// rather than recreated.
    /// </summary>
    TimerService.TimerEventRequest _repeaterTimer;


    #region RepeaterTimer
    /// <summary>
    /// A non-repeater character only logs an error; nothing is subscribed and the base Setup is not
    /// called.
    /// </summary>
    public void Setup(CharacterData characterData) {
        bool isRepeaterValid = RepeaterUtilities.IsCharacterRepeater(characterData);
        if (isRepeaterValid) {
            _characterData = characterData;

            // Subscribe for client triggered events to update the representation locally (request acknowledged)
            RepeaterUtilities.onRepeaterCollected += HandleRepeaterCollected;
            // Both handlers ignore which character fired and re-run UpdateRepeaterTimer, so any
            // repeater event resyncs every RepeaterTimer instance.
            RepeaterUtilities.onRepeaterTimeUpdated += HandleRepeaterTimeUpdated;

            // Initial UI States
            UpdateDisplay();

            // Update Current Repeater cooldown
            UpdateRepeaterTimer();

            // Base Setup runs last, once the character is stored and the trigger reflects the
            // current cooldown.
            Setup();
        }
        else {
            Debug.LogErrorFormat("[RepeaterMapTimer] Tried to setup a timer without a valid character [{0}]", characterData.name);
        }
    }

    protected override void OnDestroy() {
        // Unsubscribe from events
        RepeaterUtilities.onRepeaterCollected -= HandleRepeaterCollected;
        RepeaterUtilities.onRepeaterTimeUpdated -= HandleRepeaterTimeUpdated;

        // Remove Timers
        StopRepeaterTimer();

        // Clear references
        _characterData = null;

        base.OnDestroy();
    }


    // High-level events
    void HandleRepeaterCollected(CharacterData characterData, double amount) {
        // Update and refresh
        UpdateRepeaterTimer();
    }

    void HandleRepeaterTimeUpdated(CharacterData characterData) {
        UpdateRepeaterTimer();
    }


    // Repeater
    public void UpdateRepeaterTimer() {

        UserData.Content mode = UserData.current.contentMode;

        // Nothing happens when the repeater has not started, and any existing trigger is left as
        // it is.
        bool isRepeaterActive = RepeaterUtilities.IsRepeaterStarted(_characterData, mode);
        if (isRepeaterActive) {

            // Get Start and Complete UTC Timers
            DateTime startTime = RepeaterUtilities.GetRepeaterStartTimeUtc(_characterData, mode);
            DateTime endTime = RepeaterUtilities.GetRepeaterCompleteTimeUtc(_characterData, UserData.current.contentMode);

            // Trigger Repeater timer if we haven't reached complete timestamp yet
            if (endTime > TimerService.instance.utcNow) {
                DateTime localStartTime = startTime.ToLocalTime();
                DateTime localEndTime = endTime.ToLocalTime();

                if (_repeaterTimer == null) {
                    // Run Active Repeater timer
                    _repeaterTimer = TimerService.instance.CreateTrigger(localStartTime, localEndTime, HandleRepeaterTimerComplete);
                    _repeaterTimer.id = ("REPEATER COMPLETE:" + _characterData.GetDisplayName());
                }
                else {
                    // Amend timer
                    TimerService.instance.AmendTrigger(_repeaterTimer, localStartTime, localEndTime, HandleRepeaterTimerComplete);
                }
            }
            else {
                // Forcefully reached cooldown timestamp.
                // Stop current update and run current update
                StopRepeaterTimer();
                HandleRepeaterTimerComplete();
            }
        }
    }

    void HandleRepeaterTimerComplete() {
        InvokeOnTimerComplete();
    }

    void StopRepeaterTimer() {
        if (_repeaterTimer != null) {
            // Cancellation errors are swallowed and the field ends null either way, so a repeated
            // call does not throw.
            try {
                TimerService.instance.CancelTrigger(ref _repeaterTimer);
            }
            catch (Exception) { /* already cancelled */}
            _repeaterTimer = null;
        }
    }
    #endregion


    #region MapItemTimer
    protected override Sprite GetMapItemIcon() {
        return RepeaterUtilities.GetRepeaterRewardIconWithWhiteOutline(_characterData, _characterData.level);
    }

    protected override double GetMapItemPayout() {
        // Reward quantity at the character's current level.
        CrateItemDataBase rewardItem = RepeaterUtilities.GetRepeaterReward(_characterData, _characterData.level);
        double rewardValue = rewardItem.GetRewardItemQuantity();
        return rewardValue;
    }

    protected override int GetMapItemLevel() {
        return _characterData.level;
    }

    protected override double GetTimerReductionMultiplier() {
        double timerReductionMultipler = _characterData.GetTimerReductionMultiplier(_characterData.level);
        return timerReductionMultipler;
    }
    
    protected override double GetTimerDuration() {
        TimeSpan remainingTime = RepeaterUtilities.GetRepeaterRemainingTime(_characterData, UserData.current.contentMode);
        double remainingSecs = remainingTime.TotalSeconds;
        return remainingSecs;
    }

    protected override float GetTimerCompletePercent() {
        double completePercent = RepeaterUtilities.GetRepeaterCompletePercent(_characterData, UserData.current.contentMode);
        return (float)completePercent;
    }

    protected override bool IsMapItemBuilt() {
        bool active = RepeaterUtilities.IsRepeaterStarted(_characterData, UserData.current.contentMode);
        return active;
    }

    /// <summary>
    /// Both checks split on zero remaining seconds, so exactly 0 counts as complete and not in
    /// progress.
    /// </summary>
    protected override bool IsTimerComplete() {
        double remainingTime = GetTimerDuration();
        return remainingTime <= 0;
    }

    protected override bool IsTimerInProgress() {
        double remainingTime = GetTimerDuration();
        return remainingTime > 0;
    }

    protected override bool MapItemCanAutoComplete(double timerDuration) {
        // Repeaters can only be collected from a "Collect ready" state
        return false;
    }

    protected override bool HasValidStaticData() {
        return (_characterData != null) && (_characterData.characterRoleData != null);
    }

    /// <summary>
    /// TimerReduction shows the new and previous multipliers. Reward compares the reward quantity
    /// at the current level with the one at level minus one, using 0 when either reward is missing.
    /// Other perk types show nothing.
    /// </summary>
    public void PlayPermanentBonus(Character character, UpgradePerkType upgradePerkType) {
        switch (upgradePerkType) {
            case UpgradePerkType.TimerReduction: {
                double multiplier = character.GetTimerReductionMultiplier();
                double oldMultiplier = character.GetPreviousTimerReductionMultiplier();
                PlayPermanentBonus(upgradePerkType, multiplier, oldMultiplier, true);
            }
            break;
            case UpgradePerkType.Reward: {
                CharacterData characterData = character.characterData;
                int characterLevel = character.level;

                // Current
                Sprite currentRewardIcon = RepeaterUtilities.GetRepeaterRewardIconWithWhiteOutline(characterData, characterLevel);
                CrateItemDataBase currentRewardItem = RepeaterUtilities.GetRepeaterReward(characterData, characterLevel);
                double currentRewardValue = currentRewardItem != null? currentRewardItem.GetRewardItemQuantity() : 0;

                // Previous
                CrateItemDataBase previousRewardItem = RepeaterUtilities.GetRepeaterReward(characterData, characterLevel - 1);
                double previousRewardValue = previousRewardItem != null? previousRewardItem.GetRewardItemQuantity() : 0;
                
                PlayPermanentBonus(currentRewardIcon, currentRewardValue, previousRewardValue, false);
            }
            break;
        }
    }

    protected override void Update() {
        // Only tick once a character has been assigned
        if (_characterData != null) {
            base.Update();
        }
    }
    #endregion
}
