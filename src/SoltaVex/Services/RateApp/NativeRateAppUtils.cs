using UnityEngine;

namespace SoltaVex.Services.RateApp
{
    /// <summary>
    /// Rating the game from inside it. Only iOS has a native in-app rating prompt; elsewhere the
    /// game shows its own rating dialog (RateGameDialog) instead.
    /// </summary>
    public static class NativeRateAppUtils
    {
        public static bool IsRateAppSupported()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }

        /// <summary>
        /// Takes the player to the game's page of the platform's app store to rate it.
        /// </summary>
        public static void RequestRateApp()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL(Constants.IOS_STORE_URL);
            }
            else
            {
                Application.OpenURL(Constants.ANDROID_STORE_URL);
            }
        }
    }
}
