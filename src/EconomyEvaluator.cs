/*
 * Computes a value for an evaluable in three steps. It resets the working values of every variable
 * the evaluable depends on, directly or through other variables and modifiers. It then applies the
 * active modifiers found along the way in priority order, and finally evaluates the target against
 * those working values. State lives in static fields set on each call, so a nested or concurrent
 * call replaces the target and lists of the call in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class EconomyEvaluator
{
	private static IEconomyEvaluable target;
    private static List<EconomyVariable> variables;
    private static List<EconomyModifier> modifiers;

	public static double Evaluate(IEconomyEvaluable evaluable, Dictionary<string, double> contextVariables = null, bool ignoreModifiers = false)
	{
		target = evaluable;
        variables = new List<EconomyVariable>();
        modifiers = new List<EconomyModifier>();

		return Evaluate(contextVariables, ignoreModifiers);
	}

    /// <summary>
    /// Resets happen before any modifier runs, so each modifier writes into a fresh working value.
    /// Modifiers are sorted by ascending rank with unranked ones last, so ranks 2, null, 0 become
    /// 0, 2, null. Inactive modifiers are skipped.
    /// </summary>
    private static double Evaluate(Dictionary<string, double> contextVariables, bool ignoreModifiers)
	{
	    if (target is EconomyVariable)
            (target as EconomyVariable).ResetWorkingValue();

	    FetchDependencies(target, ignoreModifiers);

	    foreach (EconomyVariable variable in variables)
	        variable.ResetWorkingValue();

	    modifiers.Sort((x, y) => x.priority == null ? (y.priority == null ? 0 : 1) : (y.priority == null ? -1 : x.priority.rank - y.priority.rank));

        foreach (EconomyModifier modifier in modifiers)
	    {
	        if (modifier.isActive == false)
	            continue;

	        modifier.Apply();
	    }

		return target.EvaluateWorking(contextVariables);
	}

    /// <summary>
    /// Depth-first walk that records each variable and, unless ignoreModifiers is set, each
    /// modifier exactly once; the Contains checks stop repeats and cycles. Dependencies that are
    /// neither variables nor modifiers, such as objects, are not recorded or walked into.
    /// </summary>
    private static void FetchDependencies(IEconomyDependency evaluable, bool ignoreModifiers)
    {
        var evalDependancies = evaluable.dependencies;
        
        foreach (IEconomyDependency dependancy in evalDependancies)
        {
            EconomyVariable evaluableVariable = dependancy as EconomyVariable;
            EconomyModifier evaluableModifier = dependancy as EconomyModifier;

            if (evaluableVariable != null && (variables.Contains(evaluableVariable) == false))
            {
                variables.Add(evaluableVariable);
                FetchDependencies(evaluableVariable, ignoreModifiers);
            }

            if (ignoreModifiers == false && evaluableModifier != null && (modifiers.Contains(evaluableModifier) == false))
            {
                modifiers.Add(evaluableModifier);
                FetchDependencies(evaluableModifier, ignoreModifiers);
            }
        }
    }
}
