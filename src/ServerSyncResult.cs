/// <summary>
/// Lists two server sync outcomes: a clock error or a connection error.
/// </summary>
public enum ServerSyncResult
{
	ClockError,
	ConnectionError
}
