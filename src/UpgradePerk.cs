/*
 * Upgrade perks combine additively: each field holds a factor, and combining perks sums only each
 * perk's excess over 1x. CombineAdditivePerks starts from an all-zero perk, optionally raised to
 * 1x, and adds each perk in turn. HasUpgradePerk and GetMultiplier then read the totals by perk
 * type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UpgradePerkUtilities
{
    public static UpgradePerk CombineAdditivePerks<T>(IEnumerable<T> perks, bool startAt1x = false) where T : IUpgradePerk
    {
        UpgradePerk result = new UpgradePerk();
        
        // Without startAt1x, the excesses are summed from 0, so 1.5x and 1.2x combine to 0.7; with
        // startAt1x they give 1.7x, and an empty list gives 1x instead of 0.
        if (startAt1x)
        {
            result.ClampToMinimumAdditiveValues();
        }

        foreach (T perk in perks)
        {
            result.Add(perk);
        }

        return result;
    }
}

[Serializable]
public class UpgradePerk : IUpgradePerk
{
    [SerializeField] private float _payoutMultiplier = 0;
    [SerializeField] private float _speedMultiplier = 0;
    [SerializeField] private float _discountMultiplier = 0;
    [SerializeField] private float _tapPowerMultiplier = 0;

    public float payoutMultiplier => _payoutMultiplier;
    public float speedMultiplier => _speedMultiplier;
    public float discountMultiplier => _discountMultiplier;
    public float tapPowerMultiplier => _tapPowerMultiplier;

    public void Add(IUpgradePerk other)
    {
        // Every perk passed in must be an UpgradePerk. Each field adds its value minus 1, so a
        // field left at its default 0 subtracts 1 from that total.
        UpgradePerk perk = other as UpgradePerk;
        _payoutMultiplier += perk.payoutMultiplier - 1;
        _speedMultiplier += perk.speedMultiplier - 1;
        _discountMultiplier += perk.discountMultiplier - 1;
        _tapPowerMultiplier += perk.tapPowerMultiplier - 1;
    }

    public void ClampToMinimumAdditiveValues()
    {
        _payoutMultiplier = Mathf.Max(_payoutMultiplier, 1f);
        _speedMultiplier = Mathf.Max(_speedMultiplier, 1f);
        _discountMultiplier = Mathf.Max(_discountMultiplier, 1f);
        _tapPowerMultiplier = Mathf.Max(_tapPowerMultiplier, 1f);
    }

    /// <summary>
    /// A perk counts as present only above 1x; types not handled here give false.
    /// </summary>
    public bool HasUpgradePerk(UpgradePerkType upgradePerkType)
    {
        bool result = false;
        
        if(upgradePerkType == UpgradePerkType.Payout)
        {
            result = payoutMultiplier > 1;
        }
        else if(upgradePerkType == UpgradePerkType.TimerReduction)
        {
            result = speedMultiplier > 1;
        }
        else if(upgradePerkType == UpgradePerkType.Discount)
        {
            result = discountMultiplier > 1;
        }
        else if(upgradePerkType == UpgradePerkType.TapPower)
        {
            result = tapPowerMultiplier > 1;
        }

        return result;
    }

    public double GetMultiplier(UpgradePerkType upgradePerkType)
    {
        // Unhandled types, such as Reward, get a neutral 1.
        double result = 1;
        
        if(upgradePerkType == UpgradePerkType.Payout)
        {
            result = payoutMultiplier;
        }
        else if(upgradePerkType == UpgradePerkType.TimerReduction)
        {
            result = speedMultiplier;
        }
        else if(upgradePerkType == UpgradePerkType.Discount)
        {
            result = discountMultiplier;
        }
        else if(upgradePerkType == UpgradePerkType.TapPower)
        {
            result = tapPowerMultiplier;
        }

        return result;
    }

    /// <summary>
    /// This perk kind carries no reward, so null.
    /// </summary>
    public CrateItemDataBase GetReward()
    {
        return null;
    }
}
