/*
 * Names the source that a store load reports: a game service or the device.
 */
namespace SoltaVex.GenericStore
{
	public enum LoadMethod
	{
		GAME_SERVICE,
		DEVICE
	}
}
