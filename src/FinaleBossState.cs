using System;
using SoltaVex.GenericStore;

/// <summary>
/// Saved state of the season finale boss fight: the reward bar being fought, the damage dealt to
/// it, the seconds left on the fight timer and how often time was bought. While the fight timer
/// runs, the seconds left are read from it; they are written back when the timer is paused and
/// before every save, so a fight cut short by quitting resumes with the time it had.
/// </summary>
public class FinaleBossState : GSObject
{
    private TimerService.TimerEventRequest _bossFightTimer;
    private Action _onTimerFinished;

    public int barIndex
    {
        get { return GetProperty(0, "barIndex"); }
        set { SetProperty(value, "barIndex"); }
    }

    public double damageInflicted
    {
        get { return GetProperty(0.0, "damageInflicted"); }
        set { SetProperty(value, "damageInflicted"); }
    }

    public int addTimeCount
    {
        get { return GetProperty(0, "addTimeCount"); }
        set { SetProperty(value, "addTimeCount"); }
    }

    /// <summary>
    /// Whole seconds left in the fight. While the timer runs this is its remaining time, rounded
    /// up; otherwise the saved value.
    /// </summary>
    public float secondsRemaining
    {
        get
        {
            if (_bossFightTimer != null)
            {
                return (float)Math.Ceiling(_bossFightTimer.remainingTime.TotalSeconds);
            }
            return (float)GetProperty(0.0, "secondsRemaining");
        }
        set { SetProperty((double)value, "secondsRemaining"); }
    }

    /// <summary>
    /// The running fight timer, or null while the fight is not running.
    /// </summary>
    public TimerService.TimerEventRequest bossFightTimer
    {
        get { return _bossFightTimer; }
    }

    public bool IsSecondsRemaining()
    {
        return secondsRemaining > 0;
    }

    /// <summary>
    /// Prepares a new fight of the given length: the first bar, no damage, no bought time.
    /// </summary>
    public void Reset(float duration)
    {
        StopTimer();
        barIndex = 0;
        damageInflicted = 0;
        addTimeCount = 0;
        secondsRemaining = duration;
    }

    /// <summary>
    /// Starts the fight timer with the seconds left. onTimerFinished runs when they run out.
    /// </summary>
    public void StartBossTimer(Action onTimerFinished)
    {
        StopTimer();
        _onTimerFinished = onTimerFinished;
        DateTime now = TimerService.instance.now;
        _bossFightTimer = TimerService.instance.CreateTrigger(now, now.AddSeconds(GetProperty(0.0, "secondsRemaining")), HandleTimerFinished);
        _bossFightTimer.id = "FINALE BOSS FIGHT";
    }

    /// <summary>
    /// Keeps the seconds left and stops the timer.
    /// </summary>
    public void PauseBossTimer()
    {
        if (_bossFightTimer != null)
        {
            secondsRemaining = secondsRemaining;
            StopTimer();
        }
    }

    public void ResumeBossTimer(Action onTimerFinished)
    {
        StartBossTimer(onTimerFinished);
    }

    /// <summary>
    /// Buys more fight time: the HashCoins price for this purchase (the addTimeCount-th entry of
    /// the boss settings' costs) is taken and the configured seconds are added, to the running
    /// timer if there is one.
    /// </summary>
    public void AddTime()
    {
        BossConfigurationData bossConfiguration = DataManager.instance.bossConfigurationData;
        double cost = bossConfiguration.increaseBossFightTimeCosts[addTimeCount];
        float extraSeconds = bossConfiguration.increaseBossFightSeconds;

        UserData.current.RemoveCurrency(UserData.Currency.HashCoins, cost, true, "Boss Fight", "Add Time", string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None);
        addTimeCount++;

        if (_bossFightTimer != null)
        {
            DateTime now = TimerService.instance.now;
            TimerService.instance.AmendTrigger(_bossFightTimer, now, _bossFightTimer.scheduledTime.AddSeconds(extraSeconds), HandleTimerFinished);
        }
        else
        {
            secondsRemaining = secondsRemaining + extraSeconds;
        }
    }

    public override void BeforeSave()
    {
        if (_bossFightTimer != null)
        {
            secondsRemaining = secondsRemaining;
        }
    }

    private void HandleTimerFinished()
    {
        _bossFightTimer = null;
        secondsRemaining = 0;
        Action onTimerFinished = _onTimerFinished;
        _onTimerFinished = null;
        if (onTimerFinished != null)
        {
            onTimerFinished();
        }
    }

    private void StopTimer()
    {
        if (_bossFightTimer != null)
        {
            TimerService.instance.CancelTrigger(ref _bossFightTimer);
            _bossFightTimer = null;
        }
    }
}
