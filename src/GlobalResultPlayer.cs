/*
 * The local player's row in end-of-event results. The name comes from the wrapped
 * ActiveGlobalPlayer and the display name is the fixed label "Me". Stats and the event end date
 * come from the bucket entry and bucket passed to SetResults. All the stat and date getters depend
 * on SetResults having been called first.
 */
using System;
using SoltaVex.GenericStore;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

public class GlobalResultPlayer : AbstractPlayer 
{
    private ActiveGlobalPlayer _activeGlobalPlayer;
    private BucketPlayerData _resultPlayerData;
    private BucketData _bucketData;
    
    public GlobalResultPlayer(ActiveGlobalPlayer activeGlobalPlayer)
    {
        _activeGlobalPlayer = activeGlobalPlayer;
    }

    public override string name
    {
        get { return _activeGlobalPlayer.name; }
    }
    
    public override string displayName
    {
        get { return "Me"; }
    }

    public override double lifeTimeCashEarned
    {
        get { return _resultPlayerData.lifeTimeCashEarned; }
    }

    public override double cashPerSecond
    {
        get { return _resultPlayerData.cashPerSecond; }
    }

    public override DateTime updated
    {
        get { return _resultPlayerData.updated; }
    }

    public override DateTime adBonusEndTime
    {
        get { return _resultPlayerData.adBonusEndTime; }
    }
    
    public override double adBonusValue
    {
        get { return _resultPlayerData.adBonusValue; }
    }    
    
    public override DateTime eventEndDate
    {
        get { return _bucketData.eventEndDate; }
    }

    /// <summary>
    /// LatestGlobalLeaderboardPlayerProvider calls this when a bucket entry's name matches this
    /// player.
    /// </summary>
    public void SetResults(BucketPlayerData resultPlayerData, BucketData bucketData)
    {
        _resultPlayerData = resultPlayerData;
        _bucketData = bucketData;
    }
}
