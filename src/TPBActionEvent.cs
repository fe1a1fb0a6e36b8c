/*
 * Sends an "action" analytics event naming an action and its source.
 */
using System.Collections;

using UnityEngine;

public class TPBActionEvent : TPBMentorEvent
{
    protected string _actionName;
    protected string _source;

    public TPBActionEvent( string actionName, string source )
        : base("action")
    {
        // Null action names and sources are stored as empty strings, and both pass through
        // FormatString with 64.
        _actionName = FormatString(actionName == null ? string.Empty : actionName, 64);
        _source     = FormatString(source     == null ? string.Empty : source,     64);
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["name"]   = _actionName;
        data["source"] = _source;
    }
}
