using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.Services.AssetManagement;

/// <summary>
/// One bonus of a costume: what it acts on (one business, every business, or tap power) and the
/// perk each costume level adds, one entry per level starting at level 1.
/// </summary>
[CreateAssetMenu(menuName = "Data/Costume/Costume Bonus Data")]
public class CostumeBonusData : ScriptableObject
{
    [SerializeField]
    private BusinessInfluence _businessInfluence;

    [SerializeField, WeakReference, Tooltip("The business a One bonus acts on")]
    private AssetReferenceBusinessData _upgradeBusinessData;

    [SerializeField]
    private List<UpgradePerk> _perks = new List<UpgradePerk>();

    public BusinessInfluence businessInfluence => _businessInfluence;

    /// <summary>
    /// Null when no business is set.
    /// </summary>
    public BusinessData upgradeBusinessData => _upgradeBusinessData != null && _upgradeBusinessData.IsAssetPathAssigned ? _upgradeBusinessData.asset : null;

    /// <summary>
    /// The perks of levels 1 to level; level 0 gives none.
    /// </summary>
    public IEnumerable<UpgradePerk> GetPerksUpToUpgradeLevel(int level)
    {
        return _perks.Take(Mathf.Max(level, 0));
    }

    /// <summary>
    /// The perks up to the level summed over 1x: 1.5 and 1.2 give 1.7.
    /// </summary>
    public double GetMultiplier(UpgradePerkType perkType, int level)
    {
        double result = 1;
        foreach (UpgradePerk perk in GetPerksUpToUpgradeLevel(level))
        {
            result += perk.GetMultiplier(perkType) - 1;
        }
        return result;
    }
}
