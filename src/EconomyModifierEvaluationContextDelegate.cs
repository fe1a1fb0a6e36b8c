using System.Collections.Generic;

/// <summary>
/// Lets the owner of an active modifier fill the context variables its equation is evaluated with.
/// </summary>
public delegate void EconomyModifierEvaluationContextDelegate(EconomyModifier modifier, Dictionary<string, double> contextVariables);
