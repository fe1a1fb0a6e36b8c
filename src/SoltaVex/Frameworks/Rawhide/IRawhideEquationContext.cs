using System;
using System.Collections.Generic;

namespace SoltaVex.Frameworks.Rawhide
{
	/// <summary>
	/// A source of named values for a RawhideEquation: plain variables ("level") and variables of
	/// named objects ("business.level").
	/// </summary>
	public interface IRawhideEquationContext
	{
		event Action<IRawhideEquationContext, string> onAddVariable;
		event Action<IRawhideEquationContext, string> onRemoveVariable;
		event Action<IRawhideEquationContext, string> onAddObject;
		event Action<IRawhideEquationContext, string> onRemoveObject;

		double Resolve(string variableIdentifier);

		double Resolve(string objectIdentifier, string variableIdentifier);

		IEnumerable<string> variableIdentifiers { get; }

		IEnumerable<string> objectIdentifiers { get; }
	}
}
