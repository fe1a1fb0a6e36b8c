/*
 * Lists six error kinds, from load and save failures to a banned user or maintenance mode.
 */
namespace SoltaVex.GenericStore
{
	public enum GSErrorType
	{
		LoadFailed,
		SaveFailed,
		SaveTampered,
		UnexpectedFormat,
		UserBanned,
		MaintenanceMode
	}
}
