using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a character does and the perks each of its levels gives, one entry per level starting at
/// level 1. This base serves business modifiers (payout, speed, discount and tap power perks);
/// RepeaterData holds repeater perks instead.
/// </summary>
[CreateAssetMenu(menuName = "Data/Character/Business Modifier Data")]
public class CharacterRoleData : ScriptableObject
{
    [SerializeField] private List<UpgradePerk> _upgradeBonuses = new List<UpgradePerk>();
    private List<IUpgradePerk> _upgradeBonusesCache;

    /// <summary>
    /// Built on first call and then reused, like RepeaterData's list.
    /// </summary>
    public virtual List<IUpgradePerk> GetUpgradeBonuses()
    {
        if (_upgradeBonusesCache == null)
        {
            _upgradeBonusesCache = new List<IUpgradePerk>();
            foreach (var perk in _upgradeBonuses)
            {
                _upgradeBonusesCache.Add(perk);
            }
        }
        return _upgradeBonusesCache;
    }
}
