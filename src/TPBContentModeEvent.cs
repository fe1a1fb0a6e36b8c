/*
 * Sends an "action" event whose source is derived from the current content mode instead of being
 * passed in.
 */
using UnityEngine;

public class TPBContentModeEvent : TPBActionEvent
{
    public TPBContentModeEvent(string actionName)
        : base(actionName, TPBContentModeEvent.GetSourceNameForCurrentContentMode())
    {
    }

    public static string GetSourceNameForCurrentContentMode()
    {
        // Permanent content gives "main_park", and any other mode gives the current event
        // summary's eventID, read once at construction.
        return UserData.current.contentMode == UserData.Content.Permanent ? "main_park" : UserData.current.eventSummaryState.eventID;
    }
}
