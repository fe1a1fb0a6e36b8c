/*
 * Turns one player entry from a leaderboard bucket into an AbstractPlayer. Every per-player value
 * comes from the BucketPlayerData, and the event end date comes from the bucket that holds it.
 */
using System;

public class GlobalPlayer : AbstractPlayer
{	
	private BucketPlayerData _bucketPlayerEntity;
    private BucketData _bucketData;

    public GlobalPlayer(BucketPlayerData bucketPlayerEntity, BucketData bucketData)
	{		
		_bucketPlayerEntity = bucketPlayerEntity;
        _bucketData = bucketData;
	}

	public override string name
	{
		get { return _bucketPlayerEntity.name; }
	}
	
	/// <summary>
	/// The display name is the same raw name as name, with nothing substituted.
	/// </summary>
	public override string displayName
	{
		get { return _bucketPlayerEntity.name; }
	}

	public override double lifeTimeCashEarned
	{
		get { return _bucketPlayerEntity.lifeTimeCashEarned; }
	}

	public override double cashPerSecond
	{
		get { return _bucketPlayerEntity.cashPerSecond; }
	}

	public override DateTime updated
	{
		get { return _bucketPlayerEntity.updated; }
	}

    public override DateTime adBonusEndTime
    {
        get { return _bucketPlayerEntity.adBonusEndTime; }
    }

    public override double adBonusValue
    {
        // The stored int bonus value is widened to double.
        get { return _bucketPlayerEntity.adBonusValue; }
    }

    public override DateTime eventEndDate
    {
        get { return _bucketData.eventEndDate; }
    }
}
