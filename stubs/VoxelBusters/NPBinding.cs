// Stand-in for VoxelBusters Native Plugins' entry point NPBinding (global namespace): the device services the game
// uses, kept in memory on this machine (game services with a local player, local notifications).
using VoxelBusters.NativePlugins;

public static class NPBinding
{
	static GameServices _gameServices;
	static NotificationService _notificationService;
	static Sharing _sharing;

	public static Sharing Sharing => _sharing ?? (_sharing = new Sharing());

	public static GameServices GameServices
	{
		get
		{
			if (_gameServices == null)
			{
				_gameServices = new GameServices();
			}
			return _gameServices;
		}
	}

	public static NotificationService NotificationService
	{
		get
		{
			if (_notificationService == null)
			{
				_notificationService = new NotificationService();
			}
			return _notificationService;
		}
	}
}
