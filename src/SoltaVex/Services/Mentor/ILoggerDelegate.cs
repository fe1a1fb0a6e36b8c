using System.Collections;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Gets each event's data from the loggers just before it is batched for sending, and may
    /// change it.
    /// </summary>
    public interface ILoggerDelegate
    {
        void BeforeSendEventData(Hashtable eventData);
    }
}
