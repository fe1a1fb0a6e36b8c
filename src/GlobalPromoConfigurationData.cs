/*
 * Global promo settings asset extending the shared promo configuration with three fetch settings.
 * Two flags turn on asking the server for new promos when the app regains focus and on a repeating
 * timer. The interval, in minutes, only matters when the timer flag is on.
 */
using SoltaVex.Services.AssetManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/GlobalPromos")]
public class GlobalPromoConfigurationData : BasePromoConfigurationData, IEnumerable
{
    [SerializeField]
    [Tooltip("When 'true', server will be asked for new promo's whenever the application is unpaused / focues.")]
    private bool _fetchPromosOnApplicationFocus = true;

    [Tooltip("When 'true', server will be asked for new Global Promo's on a timer.")]
    [SerializeField]
    private bool _fetchPromosOnTimer = true;

    [SerializeField]
    [Tooltip("Determines how often we ask server for new global promos, given that 'fetchPromosOnTimer' is true.")]
    private int _fetchFrequencyInMinutes = 20;

    public bool fetchPromosOnApplicationFocus { get { return _fetchPromosOnApplicationFocus; } }
    public bool fetchPromosOnTimer { get { return _fetchPromosOnTimer;  } }
    public int fetchFrequencyInMinutes { get { return _fetchFrequencyInMinutes;  } }
}
