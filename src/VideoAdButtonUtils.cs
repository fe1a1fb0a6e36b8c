/*
 * Grants a video-ad reward by extending the user's ad bonus end time, then activates the ad bonus.
 */
using System;
using UnityEngine;

public class VideoAdButtonUtils
{
    public static void GiveVideoReward()
    {
        var adBonusEndTimeUtc = UserData.current.adBonusEndTimeUtc;
        var currentTime = TimerService.instance.utcNow;
        var bonusIncrement = DataManager.instance.adMediationConfigurationData.bonusIncrement;

        // DateTime.MinValue starts a fresh bonus at now plus bonusIncrement. Any other value, even
        // one in the past, is extended from itself and then passed through Min with now plus
        // maxBonusTime.
        if (adBonusEndTimeUtc == DateTime.MinValue)
        {
            adBonusEndTimeUtc = currentTime.Add(bonusIncrement);
        }
        else
        {
            var maxBonusTime = DataManager.instance.adMediationConfigurationData.maxBonusTime;
            adBonusEndTimeUtc = adBonusEndTimeUtc.Add(bonusIncrement).Min(currentTime.Add(maxBonusTime));
        }

        UserData.current.adBonusEndTimeUtc = adBonusEndTimeUtc;
        DataManager.instance.adBonusData.ActivateAdBonus();
    }
    
}
