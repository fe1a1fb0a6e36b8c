/*
 * Simulates watching a rewarded video ad through the HUD's ad button and logs it.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedAds
    {
        public static void Watch()
        {
            AdMediation.instance.ShowRewardedVideoAd(HudManager.instance.videoAdsButton);
            ReportBuilder.instance.AddEntry("WATCHED an ad");
        }
    }
}
