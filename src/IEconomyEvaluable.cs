using System.Collections.Generic;

/// <summary>
/// An economy value that can be computed from the current working values; its dependencies are
/// reset and modified before a full evaluation.
/// </summary>
public interface IEconomyEvaluable : IEconomyDependency
{
	double EvaluateWorking(Dictionary<string, double> contextVariables = null, Dictionary<string, double> contextObjects = null);
}
