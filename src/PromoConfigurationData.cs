/*
 * Extends the base promo settings with first time buyer pack values: a season number, a completed
 * goals count, the pack data and prefab references, and the interval between checks on whether a
 * promo can be shown.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Promos")]
public class PromoConfigurationData : BasePromoConfigurationData, System.Collections.IEnumerable
{
    [SerializeField] private int _firstTimeBuyerPackCompletedGoals;

    [SerializeField, WeakReference] private AssetReferenceFirstTimeBuyerPackData _firstTimeBuyerPackData;
    [SerializeField, WeakReference] private AssetReferencePrefab _firstTimeBuyerPackPrefab;

    [Header("First Time Buyer Pack")]
    [SerializeField] private int _firstTimeBuyerPackSeason = 2;
    
    /// <summary>
    /// Default of 5 seconds. Unlike the offerwall poll interval, no minimum is applied when it is
    /// read.
    /// </summary>
    [SerializeField] private float _canShowPromoCheckIntervalSeconds = 5;

    public int firstTimeBuyerPackSeason { get { return _firstTimeBuyerPackSeason; } }
    public int firstTimeBuyerPackCompletedGoals { get { return _firstTimeBuyerPackCompletedGoals; } }

    /// <summary>
    /// Both properties return the asset held by their reference. This class does not load either
    /// one.
    /// </summary>
    public FirstTimeBuyerPackCardData firstTimeBuyerPackData { get { return _firstTimeBuyerPackData.asset; } }
    public GameObject firstTimeBuyerPackPrefab { get { return _firstTimeBuyerPackPrefab.asset; } }
    public float canShowPromoCheckIntervalSeconds { get { return _canShowPromoCheckIntervalSeconds; } }
}
