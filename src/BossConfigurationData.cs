/*
 * Holds boss settings: spawn interval bounds, a payout reduction, and the finale's time-extension
 * costs and seconds. It also computes player tap damage by evaluating an equation with a
 * multiplier taken from the current user's characters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Settings/Boss")]
public class BossConfigurationData : ScriptableObject 
{
    [Header("Boss Events Settings")]
    public int bossSpawningIntervalMin;

    public int bossSpawningIntervalMax;

    public EconomyModifier businessPayoutReduction;

    [Header("Finale Boss Settings")]
    [SerializeField]
    private List<double> _increaseBossFightTimeCosts;

    [SerializeField]
    private float _increaseBossFightSeconds;

    [Header("Shared")]
    [EconomyDisplay("playerTapDamage", new string[0])]
    public EconomyEquation playerTapDamage;

    public List<double> increaseBossFightTimeCosts
    {
        get
        {
            return _increaseBossFightTimeCosts;
        }
    }

    public float increaseBossFightSeconds
    {
        get
        {
            return _increaseBossFightSeconds;
        }
    }

    public double GetPlayerTapPowerMultiplier()
    {
        var result = 1d;
        // Character multipliers are multiplied together, while costume bonuses are summed onto 1.
        // For example, factors 2 and 3 with bonuses 0.5 and 0.25 give 6 × 1.75 = 10.5.
        var allCostumesMultiplier = 1d;
        foreach(var character in UserData.current.characters)
        {
            result *= character.GetTapPowerMultiplier();
            allCostumesMultiplier += character.GetAllCostumesTapPowerMultiplier(false);
        }
        return result * allCostumesMultiplier;
    }

    public double GetPlayerTapPower()
    {
        // The equation reads the combined multiplier under the key "multiplier".
        return playerTapDamage.Evaluate(new Dictionary<string, double>
        {
            { "multiplier", GetPlayerTapPowerMultiplier() },
        }, false);
    }
}
