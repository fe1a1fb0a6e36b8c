/*
 * Records the outcome of a boss fight as an analytics event named "bossFight". The constructor
 * converts its arguments into stored fields once, and AddEventData copies them into the event
 * table. The tap power double is kept as a three-decimal base string plus a separate integer
 * exponent.
 */
using System.Collections;

using UnityEngine;

public class BossFightCompleteEvent : TPBMentorEvent
{
    public const int RESULT_SIZE = 16;
    public const int REWARD_SIZE = 64;

    public enum Result { Win, Lose }

    private string _result;
    private int    _timeRemaining; // in seconds
    private string _tapPowerAmountBase;
    private int    _tapPowerAmountExp;
    private string _reward;

    public BossFightCompleteEvent(Result result, int secondsRemaining, double tapPower, string reward) : base( "bossFight" )
    {
        int tapPowerAmountExp;
        // SplitDoubleIntoComponents returns the base as a float and writes the exponent to the out
        // variable, and the two are stored separately.
        float tapPowerAmountBase = TPBMentorEvent.SplitDoubleIntoComponents(tapPower, out tapPowerAmountExp);

        // The enum name is lowercased before formatting, so Result.Win becomes "win" and
        // Result.Lose becomes "lose".
        _result               = FormatString(result.ToString().ToLower(), RESULT_SIZE);
        _timeRemaining        = secondsRemaining;
        // "F3" keeps three decimals, so a base of 1.5 is stored as "1.500", with the decimal
        // separator set by the current culture.
        _tapPowerAmountBase   = string.Format("{0:F3}", tapPowerAmountBase);
        _tapPowerAmountExp    = tapPowerAmountExp;
        _reward               = FormatString(reward, REWARD_SIZE);
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        // These keys are assigned after the base call, so they overwrite any entries of the same
        // name that the base wrote.
        data["result"]        = _result;
        data["time_remaining"] = _timeRemaining;
        data["tap_power_base"] = _tapPowerAmountBase;
        data["tap_power_exp"]  = _tapPowerAmountExp;
        data["reward"]        = _reward;
    }
}
