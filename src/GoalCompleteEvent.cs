/*
 * Uses the same fields and keys as the goal-begin event but is sent as "questEnd". The goal name,
 * chain name and step counts are captured at construction and copied into the table by
 * AddEventData.
 */
using System.Collections;

using UnityEngine;

public class GoalCompleteEvent : TPBMentorEvent
{
    protected string _goalName;
    protected string _chainName;
    protected int    _chainStepNumber;
    protected int    _chainTotalSteps;

    public GoalCompleteEvent( GoalTargetData goalTargetData, string chainName, int chainStepNumber, int chainTotalSteps )
        : base("questEnd")
    {
        _goalName           = FormatString(goalTargetData.name,   64);
        // Null chain names are stored as empty strings. Every other name goes through FormatString
        // with 64.
        _chainName          = chainName == null ? string.Empty : FormatString(chainName, 64);
        _chainStepNumber    = chainStepNumber;
        _chainTotalSteps    = chainTotalSteps;
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["name"]            = _goalName;
        data["chainName"]       = _chainName;
        data["chainStepNumber"] = _chainStepNumber;
        data["chainTotalSteps"] = _chainTotalSteps;
    }
}
