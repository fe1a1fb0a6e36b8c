/*
 * Records the start of a goal as a "questBegin" analytics event with the goal name, its chain name
 * and its step position in the chain. Names are passed through FormatString with a limit of 64 at
 * construction, and AddEventData copies them into the table.
 */
using System.Collections;

using UnityEngine;

public class GoalBeginEvent : TPBMentorEvent
{
    protected string _goalName;
    protected string _chainName;
    protected int    _chainStepNumber;
    protected int    _chainTotalSteps;

    public GoalBeginEvent( GoalTargetData goalTargetData, string chainName, int chainNumber, int chainTotalQuests )
        : base("questBegin")
    {
        _goalName          = FormatString(goalTargetData.name, 64);
        // A null chain name is stored as an empty string instead of being formatted.
        // goalTargetData must not be null, because its name is read directly.
        _chainName         = chainName                          == null ? string.Empty : FormatString(chainName, 64);
        _chainStepNumber   = chainNumber;
        _chainTotalSteps   = chainTotalQuests;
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
