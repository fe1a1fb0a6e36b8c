using VoxelBusters.NativePlugins;

namespace SoltaVex.Services.Notifications
{
    /// <summary>
    /// Device notification queries.
    /// </summary>
    public static class NotificationUtils
    {
        /// <summary>
        /// True when the player has allowed the app to show notifications (the types registered
        /// through the device's notification service), which remote (push) notifications need as
        /// well as local ones.
        /// </summary>
        public static bool IsRegisteredForRemoteNotifications()
        {
            return NPBinding.NotificationService.registeredTypes != NotificationType.None;
        }
    }
}
