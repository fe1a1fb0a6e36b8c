using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;

[CreateAssetMenu( menuName = "Data/Promos/Seasonal Promo Data" )]
public class SeasonalPromoData : TimedPromoData
{
    /// <summary>
    /// Sentinel for "no milestone trigger". Valid indices start at 0.
    /// </summary>
    public const int INVALID_EVENT_THRESHOLD_INDEX = -1;

    [SerializeField]
    [Tooltip( "Zero-based season index" )]
    private int _availableSeason;

    [SerializeField]
    [Tooltip( "Goal whose activation triggers promo" )]
    private GoalTargetData _goalActivationTrigger;

    [SerializeField]
    [Tooltip( "Business build that triggers promo" )]
    private BusinessData _businessBuildTrigger;

	[Header( "Trigger PlotPoint" )]
	[SerializeField]
	[WeakReference]
	protected AssetReferencePlotPointSequenceData _triggerPromoPlotPointAssetReference;

	[SerializeField]
	[Tooltip( "Event milestone index that triggers promo. -1 means no milestone trigger. 0 is first milestone." )]
	private int _eventMilestoneIndexTrigger = INVALID_EVENT_THRESHOLD_INDEX;

    #region Properties

    public int availableSeason
    {
        get
        {
            return _availableSeason;
        }
    }

    public GoalTargetData goalActivationTrigger
    {
        get
        {
            return _goalActivationTrigger;
        }
    }

    public BusinessData businessBuildTrigger
    {
        get
        {
            return _businessBuildTrigger;
        }
    }

	public int eventThresholdIndexTrigger
	{
		get {
			return _eventMilestoneIndexTrigger;
		}
	}
	
	public bool hasValidEventThresholdIndexTrigger
	{
		get {
			return isValidEventThresholdIndexTrigger( _eventMilestoneIndexTrigger );
		}
	}
	
	public static bool isValidEventThresholdIndexTrigger( int index )
	{
		return index > INVALID_EVENT_THRESHOLD_INDEX;
	}

	public PlotPointSequenceData triggerPromoPlotPoint
	{
		get
		{
			return _triggerPromoPlotPointAssetReference.asset;
		}
	}
	#endregion Properties

	/// <summary>
	/// Test for whether criteria for showing this promo has been reached, but does not account for whether prerequisite
	/// promo was purchased and dismissed or if promo has expired.
	/// </summary>
	public bool IsCriteriaMet( UserProgressData userProgress, SeasonData seasonData )
	{
		// The season must match, and at least one trigger must fire. With no goal, business or
		// milestone set, result2 stays false and the promo never qualifies.
		bool result = _availableSeason == userProgress.seasonIndex;
		bool result2 = false;
		if( _goalActivationTrigger != null )
		{
			result2 |= seasonData.GoalWasActivated( userProgress, _goalActivationTrigger );
		}

		if( _businessBuildTrigger != null )
		{
			result2 |= userProgress.IsBusinessBuilt( _businessBuildTrigger );
		}

		if( _eventMilestoneIndexTrigger != INVALID_EVENT_THRESHOLD_INDEX )
		{
			// Fires once the last reached threshold is at or past the milestone. A trigger of 2
			// fires at thresholds 2, 3 and so on.
			result2 |= userProgress.lastEventRewardThreshold >= _eventMilestoneIndexTrigger;
		}

		bool result3 = result && result2;
		if( result3 )
		{
			//Only shows if we can actually give the crate. usually promos have 1 item in the crate, maybe 2. It's an edge case if there is none.
			result3 &= _crateData.asset.CanGiveCrate( true );
		}

		return result3;
	}
}
