/*
 * Abstract base for a crate reward item asset. Subclasses define how the reward is granted,
 * classified, named, shown and checked for events. The base holds two economy equations that bound
 * the reward quantity, rolls a quantity between them and keeps the last roll in generatedQuantity.
 */
using UnityEngine;

public abstract class CrateItemDataBase : ScriptableObject
{
    #region Serialized Members

    [SerializeField]
    [EconomyDisplay("rewardQuantityMin")]
    protected EconomyEquation _rewardQuantityMin;

    [SerializeField]
    [EconomyDisplay("rewardQuantityMax")]
    protected EconomyEquation _rewardQuantityMax;

    #endregion

    public abstract void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None);

    public abstract CrateContentType GetCrateContentType();

    public abstract ItemRarity GetRarity();

    public abstract bool IsRarityEqualOrBetter(ItemRarity rarity);

    /// <summary>
    /// The old equations are disabled before the new ones are enabled. Passing the same equation as
    /// both bounds gives a fixed quantity.
    /// </summary>
    public void SetRewardQuantityEquations(EconomyEquation rewardQuantityMin, EconomyEquation rewardQuantityMax)
    {
        if(_rewardQuantityMin != null)
        {
            EconomyService.main.DisableEquation(_rewardQuantityMin);
        }

        if(_rewardQuantityMax != null)
        {
            EconomyService.main.DisableEquation(_rewardQuantityMax);
        }

        _rewardQuantityMin = rewardQuantityMin;
        _rewardQuantityMax = rewardQuantityMax;

        EconomyService.main.EnableEquation(_rewardQuantityMin);
        EconomyService.main.EnableEquation(_rewardQuantityMax);
    }

    /// <summary>
    /// Holds the most recent roll, for code that needs the value after GetRewardItemQuantity. It is
    /// not serialized, so it does not persist with the asset.
    /// </summary>
    [System.NonSerialized]
    public double generatedQuantity;

    /// <summary>
    /// A missing equation counts as 0, and reversed bounds are swapped. For example, min 10 and max
    /// 4 become 4 and 10, and Random.value 0.5 gives 7.
    /// </summary>
    public virtual double GetRewardItemQuantity()
    {
        double min = 0d;
        double max = 0d;

        if (null != _rewardQuantityMin)
        {
            min = _rewardQuantityMin.Evaluate();
        }
        if (null != _rewardQuantityMax)
        {
            max = _rewardQuantityMax.Evaluate();
        }

        if (max < min)
        {
            double tmp = min;
            min = max;
            max = tmp;
        }

        generatedQuantity = UnityEngine.Random.value * (max - min) + min;
        return generatedQuantity;
    }

    public double GetMinRewardQuantity()
    {
        return (_rewardQuantityMin != null ? _rewardQuantityMin.Evaluate() : 0d);
    }

    public double GetMaxRewardQuantity()
    {
        return (_rewardQuantityMax != null ? _rewardQuantityMax.Evaluate() : 0d);
    }

    public abstract CrateItemDataBase GenerateReward();

    public abstract string GetRewardName();

    public abstract Sprite GetRewardIcon();

    public abstract bool CanRewardForEvent();

    /// <summary>
    /// By default the item has no progress data and no currency type. Subclasses override these
    /// where they apply.
    /// </summary>
    public virtual IProgressData GetProgressData()
    {
        return null;
    }

    public virtual UserData.Currency GetCurrencyType()
    {
        return UserData.Currency.None;
    }

    public abstract void CreateRewardEffect(double quantity, Vector2 worldPoint);
}
