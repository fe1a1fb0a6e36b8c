/*
 * Serializable cost formula for resources the player lacks. It feeds the missing amount plus two
 * tunable constants into an `EconomyEquation` as named variables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MissingResourceEquation
{
    [SerializeField, EconomyDisplay("equation", "b", "n", "i")]
    private EconomyEquation _equation;
    [SerializeField] private double _baseCost = 1;
    [SerializeField] private double _increment = 1;

    /// <summary>
    /// Binds `n` to the missing amount, `b` to the base cost and `i` to the increment, matching the
    /// names listed on the field's attribute.
    /// </summary>
    public double Evaluate(double missingResources)
    {
        Dictionary<string, double> variables = new Dictionary<string, double>()
        {
            { "n", missingResources },
            { "b", _baseCost },
            { "i", _increment },
        };

        // Returns 0 without evaluating when no equation is set or nothing is missing. A missing
        // amount of 0 or less always costs 0; for example, `Evaluate(0)` returns 0 even when
        // `_baseCost` is 1.
        return _equation != null && missingResources > 0 ? _equation.Evaluate(variables) : 0;
    }
}
