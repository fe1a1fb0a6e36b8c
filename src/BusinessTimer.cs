/*
 * Feeds a map timer from one Business: the inherited MapItemTimer calls the overrides here for
 * icon, payout, level, duration and progress, each read live from the business. Setup(Business)
 * must come first, and Update skips the base loop until a business is set. Production completion
 * and changes to the timer equation's economy variables arrive as events, subscribed in Setup and
 * removed in OnDestroy. Breakpoint sequences drive the inherited animator through triggers, and
 * _currentSequence is shared between starting, interrupting and the two preserved callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BusinessTimer : MapItemTimer
{
    private Business _business;
    private BreakpointSequenceData _currentSequence;
    /// <summary>
    /// Kept so OnDestroy detaches from the same variables Setup attached to, without reading the
    /// equation again.
    /// </summary>
    private IEnumerable<EconomyVariable> _subscribedEconomyVariables;

    public void Setup(Business business)
    {
        _business = business;
        _business.onProductionCompleted += HandleBusinessProductionComplete;

        // The inherited parameterless Setup runs only after _business is assigned, so any override
        // it calls already has a business to read.
        Setup();

        var equation = _business.businessData.GetTimerEquation();
        _subscribedEconomyVariables = equation.referencedEconomyVariables;

        foreach(var variable in _subscribedEconomyVariables)
        {
            variable.onDependencyValueChanged += HandleDependencyChanged;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        var equation = _business.businessData.GetTimerEquation();

        foreach (var variable in _subscribedEconomyVariables)
        {
            variable.onDependencyValueChanged -= HandleDependencyChanged;
        }

        _business.onProductionCompleted -= HandleBusinessProductionComplete;
        _business = null;
    }

    private void HandleBusinessProductionComplete(Business business)
    {
        // Forwards the business's production-completed event to the inherited timer-complete
        // notification.
        InvokeOnTimerComplete();
    }

    protected override Sprite GetMapItemIcon()
    {
        return _business.businessData.smallIconSprite;
    }

    protected override double GetMapItemPayout()
    {
        return _business.GetCurrentPayout();
    }

    protected override int GetMapItemLevel()
    {
        return _business.level;
    }

    protected override double GetTimerReductionMultiplier()
    {
        return _business.timerReductionMultiplier;
    }

    protected override double GetTimerDuration()
    {
        return _business.businessData.GetTimerDuration(GetMapItemLevel(), GetTimerReductionMultiplier());
    }

    protected override float GetTimerCompletePercent()
    {
        var completionPercent = _business.ProductionCompletionPercent();

        // Once cash is waiting the bar shows full regardless of production progress, e.g. a
        // reported 0.97 becomes 1.
        if (_business.IsCashWaiting())
        {
            completionPercent = 1f;
        }
        
        return completionPercent;
    }

    protected override bool IsMapItemBuilt()
    {
        return _business.isBuilt;
    }

    protected override bool IsTimerComplete()
    {
        return _business.IsCashWaiting();
    }

    protected override bool IsTimerInProgress()
    {
        return _business.IsProducing();
    }

    protected override bool MapItemCanAutoComplete(double timerDuration)
    {
        // True only with auto-collect and a duration of at most 0.5: with auto-collect, 0.4 gives
        // true and 0.6 false; without it, any duration gives false.
        return _business.hasAutoCollect && timerDuration <= 0.5;
    }

    protected override bool HasValidStaticData()
    {
        return _business.businessData != null;
    }

    private void HandleDependencyChanged(IEconomyDependency dependency)
    {
        // Only raises the inherited dirty flag; no duration is recomputed inside this handler.
        _isTimerEconomyDependencyDirty = true;
    }

    public void PlayPermanentBonus(Business business, UpgradePerkType upgradePerkType)
    {
        // Compares the multiplier at the business's upgrade level with the one a level below, e.g.
        // level 3 against level 2; other perk types play nothing.
        switch (upgradePerkType)
        {
            case UpgradePerkType.Payout:
                PlayPermanentBonus(upgradePerkType, business.GetBusinessPayoutMultiplier(business.GetUpgradeLevel()), business.GetBusinessPayoutMultiplier(business.GetUpgradeLevel() - 1), true);
                break;
            case UpgradePerkType.TimerReduction:
                PlayPermanentBonus(upgradePerkType, business.GetBusinessTimerReductionMultiplier(business.GetUpgradeLevel()), business.GetBusinessTimerReductionMultiplier(business.GetUpgradeLevel() - 1), true);
                break;
        }
    }

    public void PlayPermanentBonus(Character character, UpgradePerkType upgradePerkType)
    {
        // Characters don't have preview properties like Businesses so we get them from the current level and the previous level
        switch (upgradePerkType)
        {
            // Only Payout, TimerReduction and TapPower play a bonus; any other type does nothing.
            case UpgradePerkType.Payout:
                PlayPermanentBonus(upgradePerkType, character.GetPayoutMultiplier(), character.GetPreviousPayoutMultiplier(), true);
                break;
            case UpgradePerkType.TimerReduction:
                PlayPermanentBonus(upgradePerkType, character.GetTimerReductionMultiplier(), character.GetPreviousTimerReductionMultiplier(), true);
                break;
            case UpgradePerkType.TapPower:
                PlayPermanentBonus(upgradePerkType, character.GetTapPowerMultiplier(), character.GetPreviousTapPowerMultiplier(), true);
                break;
        }
    }

    public void PlayBreakpointSequence(BreakpointSequenceData sequence, MapPanelItem.BusinessOrientation orientation)
    {
        _currentSequence = sequence;

        // The modifier is rounded to a whole number before formatting, so 2.6 shows as x3 and 2.4
        // as x2.
        double roundedModifier = Math.Round(sequence.modifier);
        string formattedModifier = FormattingUtilities.GetFormattedNumber(roundedModifier, true, false, 0, false, false);
        string multiplierText = string.Format("x{0}", formattedModifier);

        // The text and animator are optional; a missing one is skipped, but the sequence is still
        // stored for the reward callbacks.
        if (_breakpointMultiplierText != null)
        {
            _breakpointMultiplierText.text = multiplierText;
        }

        string triggerName;
        // A Right orientation picks the Left-named triggers and every other orientation the
        // Right-named ones; within each, Start, Middle and End map to Start, Hold and Finish, and
        // any other queue position to the plain trigger.
        if (orientation == MapPanelItem.BusinessOrientation.Right)
        {
            if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Start)
            {
                triggerName = "BreakpointLeftStart";
            }
            else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Middle)
            {
                triggerName = "BreakpointLeftHold";
            }
            else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.End)
            {
                triggerName = "BreakpointLeftFinish";
            }
            else
            {
                triggerName = "BreakpointLeft";
            }
        }
        else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Start)
        {
            triggerName = "BreakpointRightStart";
        }
        else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Middle)
        {
            triggerName = "BreakpointRightHold";
        }
        else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.End)
        {
            triggerName = "BreakpointRightFinish";
        }
        else
        {
            triggerName = "BreakpointRight";
        }

        _cashIcon.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Cash);

        if (_animator != null)
        {
            _animator.SetTrigger(triggerName);
        }
    }

    public void InterruptBreakpointSequence()
    {
        // Clearing the sequence makes later CreateBreakpointReward and FinishCurrentSequence calls
        // do nothing.
        _currentSequence = null;

        if (_animator != null)
        {
            _animator.SetTrigger("Idle");
        }
    }

    /// <summary>
    /// Preserve keeps this method from being stripped, since the shown code never calls it
    /// directly; it hands the stored sequence to the map screen.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public void CreateBreakpointReward()
    {
        if (_currentSequence != null)
        {
            ScreenManager.instance.mapScreen.CreateBreakpointReward(_currentSequence);
        }
    }

    /// <summary>
    /// Also preserved; notifies the stored sequence that it finished, and does nothing after an
    /// interrupt.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public void FinishCurrentSequence()
    {
        if (_currentSequence != null)
        {
            _currentSequence.InvokeOnFinished();
        }
    }
    
    protected override void Update()
    {
        // The base loop runs only after Setup(Business) has assigned a business.
        if (_business != null)
        {
            base.Update();
        }
    }
}
