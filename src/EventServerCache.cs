using System;
using SoltaVex.GenericStore;

/// <summary>
/// The last event dates the server gave for the current event, saved with the user so the event
/// button can be drawn before the server answers. Cleared dates are DateTime.MinValue.
/// </summary>
public class EventServerCache : GSObject
{
    public string eventId
    {
        get { return GetProperty(string.Empty, "eventId"); }
        private set { SetProperty(value, "eventId"); }
    }

    public DateTime utcStartDate
    {
        get { return GetProperty(DateTime.MinValue, "utcStartDate"); }
        private set { SetProperty(value, "utcStartDate"); }
    }

    public DateTime utcEndDate
    {
        get { return GetProperty(DateTime.MinValue, "utcEndDate"); }
        private set { SetProperty(value, "utcEndDate"); }
    }

    public void Set(string eventId, DateTime utcStartDate, DateTime utcEndDate)
    {
        this.eventId = eventId;
        this.utcStartDate = utcStartDate;
        this.utcEndDate = utcEndDate;
    }

    public void ClearCache()
    {
        Set(string.Empty, DateTime.MinValue, DateTime.MinValue);
    }
}
