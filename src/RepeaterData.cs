/*
 * Character role data for repeaters: a base collect time and a list of upgrade perks exposed
 * through the IUpgradePerk interface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Core;
using SoltaVex.Services.Localization;

[CreateAssetMenu( menuName = "Data/Character/Repeater Data" )]
public class RepeaterData : CharacterRoleData
{
    [SerializeField]
    private SerializableTimeSpan _baseCollectTime;
    public TimeSpan baseCollectTime
    {
        get { return ( TimeSpan )_baseCollectTime; }
    }

    [SerializeField] private List<RepeaterUpgradePerk> _upgradeBonuses;
    private List<IUpgradePerk> _upgradeBonusesCache;
    /// <summary>
    /// The serialized perks are copied into an IUpgradePerk list on the first call. Later calls
    /// return that same cached list instance.
    /// </summary>
    public override List<IUpgradePerk> GetUpgradeBonuses()
    {
        if ( _upgradeBonusesCache == null )
        {
            _upgradeBonusesCache = new List<IUpgradePerk>();
            foreach ( var perk in _upgradeBonuses )
            {
                _upgradeBonusesCache.Add( perk );
            }
        }
        return _upgradeBonusesCache;
    }
}
