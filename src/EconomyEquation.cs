/*
 * Wraps a compiled equation as a Unity asset that an EconomyService binds, so its variable and
 * object references resolve against the active economy. Binding is lazy: dependencies, the
 * reference lists and EvaluateWorking each call BindIfUnbound, which asks EconomyService.main to
 * enable the equation. Bind then maps referenced names to economy variables and objects and
 * subscribes to their change events, and any such change is re-raised as this equation's own
 * onDependencyValueChanged. OnDisable goes through the service so that the service's equation list
 * stays in step with the binding.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Frameworks.Rawhide;
using System.Linq;
using UnityEngine;

public class EconomyEquation : ScriptableObject, IEconomyEvaluable, SoltaVex.Core.ISubAssetManager, IEconomyBindable, IEconomyDependency
{
	#region Inspector variables

	[SerializeField]
	private RawhideEquation _equation;

	#endregion

	#region Fields

	private EconomyService _boundService;
	private List<EconomyVariable> _referencedEconomyVariables = new List<EconomyVariable>();
	private List<EconomyObject> _referencedEconomyObjects = new List<EconomyObject>();

	#endregion

	#region Constructors

	/// <summary>
	/// Builds an in-memory instance hidden from the hierarchy, with its equation compiled
	/// immediately so that later Bind and Evaluate calls see its references.
	/// </summary>
	public static EconomyEquation Create(string name, string equationValue = "")
	{
		EconomyEquation instance = ScriptableObject.CreateInstance<EconomyEquation>();
		instance.name = name;
		instance._equation = RawhideEquation.Create(equationValue);
		instance._equation.Recompile();
		instance.hideFlags = HideFlags.HideInHierarchy;

		return instance;
	}

	#endregion

	#region Properties

	public RawhideEquation equation
	{
		get { return _equation; }
	}

	#endregion

	#region IEconomyDependency

	/// <summary>
	/// Yields the bound variables followed by the bound objects as one sequence. Bind sets
	/// _boundService before it reads this property, so the BindIfUnbound call here does not recurse
	/// while Bind walks it to attach listeners.
	/// </summary>
	public IEnumerable<IEconomyDependency> dependencies
	{
		get
		{
			BindIfUnbound();

			IEnumerable<IEconomyDependency> variableCast = null;
			if (referencedEconomyVariables != null)
			{
				variableCast = referencedEconomyVariables.Cast<IEconomyDependency>();
			}

			IEnumerable<IEconomyDependency> objectCast = null;
			if (referencedEconomyVariables != null)
			{
				objectCast = referencedEconomyObjects.Cast<IEconomyDependency>();
			}

			if (variableCast != null || objectCast != null)
			{
				if (variableCast != null && objectCast != null)
				{
					return variableCast.Concat(objectCast);
				}
				else if (variableCast != null)
				{
					return variableCast;
				}
				else
				{
					return objectCast;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Returns the list filled by Bind; names the economy could not find are not in it.
	/// </summary>
	public IEnumerable<EconomyVariable> referencedEconomyVariables
	{
		get
		{
			BindIfUnbound();
			return _referencedEconomyVariables.AsEnumerable();
		}
	}

	public IEnumerable<EconomyObject> referencedEconomyObjects
	{
		get
		{
			BindIfUnbound();
			return _referencedEconomyObjects.AsEnumerable();
		}
	}

	public event DependencyResultChangedDelegate onDependencyValueChanged;

	#endregion


	#region Unity lifecycle events

	/// <summary>
	/// Unbinding goes through the service rather than calling Unbind directly, so the service also
	/// drops this equation from its list. It is skipped when the equation is unbound or no service
	/// exists.
	/// </summary>
	public void OnDisable()
	{
		if (_boundService != null && EconomyService.main != null)
			EconomyService.main.DisableEquation(this);
	}

	/// <summary>
	/// The equation instance belongs to this asset and is destroyed with it.
	/// </summary>
	public void OnDestroy()
	{
		Destroy(_equation);
	}

	#endregion

	/// <summary>
	/// Relies on the static EconomyService.main being set. EnableEquation calls Bind, which sets
	/// _boundService, so later calls here do nothing.
	/// </summary>
	private void BindIfUnbound()
	{
		if (_boundService == null)
		{
			EconomyService.main.EnableEquation(this);
		}
	}

	#region IEconomyEvaluable implementation

	/// <summary>
	/// Per-call context that answers identifier lookups from the dictionaries passed to
	/// EvaluateWorking. Either dictionary may be null, in which case its identifier list is empty.
	/// </summary>
	private class EvaluationContext : IRawhideEquationContext
	{
		public Dictionary<string, double> contextVariables;
		public Dictionary<string, double> contextObjects;

		public EvaluationContext(Dictionary<string, double> contextVariables, Dictionary<string, double> contextObjects)
		{
			this.contextVariables = contextVariables;
			this.contextObjects = contextObjects;
		}

		#region IRawhideEquationContext implementation

		public event Action<IRawhideEquationContext, string> onAddVariable;
		public event Action<IRawhideEquationContext, string> onRemoveVariable;
		public event Action<IRawhideEquationContext, string> onAddObject;
		public event Action<IRawhideEquationContext, string> onRemoveObject;

		/// <summary>
		/// A missing key throws KeyNotFoundException, which EvaluateWorking catches and turns into
		/// 0.
		/// </summary>
		public double Resolve(string variableIdentifier)
		{
			return contextVariables[variableIdentifier];
		}

		public double Resolve(string objectIdentifier, string variableIdentifier)
		{
			return contextObjects[objectIdentifier];
		}

		public IEnumerable<string> variableIdentifiers
		{
			get { return contextVariables?.Keys.AsEnumerable() ?? Enumerable.Empty<string>(); }
		}

		public IEnumerable<string> objectIdentifiers
		{
			get { return contextObjects?.Keys.AsEnumerable() ?? Enumerable.Empty<string>(); }
		}

		#endregion
	}

	/// <summary>
	/// Evaluates against the current working values without applying modifiers. The equation sees
	/// this per-call context plus the service context added in Bind. Any exception, such as a
	/// missing context key, is passed to ReportErrorOnce under this method's name when the game has
	/// a user, and the result becomes 0.
	/// </summary>
	public double EvaluateWorking(Dictionary<string, double> contextVariables = null, Dictionary<string, double> contextObjects = null)
	{
		BindIfUnbound();
		try
		{
			EvaluationContext context = new EvaluationContext(contextVariables, contextObjects);
			// A null equation gives 0 instead of throwing.
			double result = _equation == null ? 0 : _equation.Evaluate(context);

			return result;
		}
		catch (Exception error)
		{
			string errorDescription = name + " --> " + error.ToString();
			if (BaseGameController.instance.user != null)
				BaseGameController.instance.user.ReportErrorOnce("EconomyEquation.EvaluateWorking", errorDescription);
			
			return 0;
		}
	}

	/// <summary>
	/// EconomyEvaluator first resets the working values of the variables this equation depends on,
	/// directly or through other variables. It then applies the active modifiers unless
	/// ignoreModifiers is set, and finally calls back into EvaluateWorking.
	/// </summary>
	public double Evaluate(Dictionary<string, double> contextVariables = null, bool ignoreModifiers = false)
	{
		double result = EconomyEvaluator.Evaluate(this, contextVariables, ignoreModifiers);
		return result;
	}

	#endregion

	#region IEconomyBindable implementation

	/// <summary>
	/// Returns at once while bound. Otherwise it registers common functions and the service as a
	/// global context, then maps each referenced name to the economy's variable or object and drops
	/// names with no match. For example, references a and b where only a exists give one variable.
	/// </summary>
	public void Bind(EconomyService service)
	{
		if (_boundService != null)
			return;

		_boundService = service;

		_equation.RegisterCommonFunctions();
		_equation.AddGlobalVariableContext(service);

		_referencedEconomyVariables =
			(from variableName in _equation.variableReferences
				select service.economy.GetVariable(variableName)
				into variable where variable != null select variable).ToList();

		_referencedEconomyObjects =
			(from objectName in _equation.objectReferences
				select service.economy.GetObject(objectName)
				into obj where obj != null select obj).ToList();

		// Establish listeners
		foreach (IEconomyDependency variable in dependencies)
		{
			// A null entry is logged with the equation source and gets no listener.
			if (variable == null)
			{
				string errorString = "Depency is missing for equation " + name + " --> " + _equation.name + " " + _equation.currentEquationSource;
				SoltaVex.Core.Debug.LogError(errorString);
			}
			else
				variable.onDependencyValueChanged += HandleDependencyChanged;
		}
	}

	/// <summary>
	/// Does nothing when unbound. Detaching walks the same dependencies sequence that Bind
	/// subscribed through. Because _boundService is still set at this point, reading that sequence
	/// does not trigger a rebind.
	/// </summary>
	public void Unbind(EconomyService service)
	{
		if (_boundService == null)
			return;

		_equation.RemoveGlobalVariableContext(service);

		if (dependencies != null)
			foreach (IEconomyDependency variable in dependencies)
			{
				if (variable == null)
				{
					string errorString = "Depency is missing for equation " + name + " --> " + _equation;
					SoltaVex.Core.Debug.LogError(errorString);
				}
				else
					variable.onDependencyValueChanged -= HandleDependencyChanged;
			}

		// The lists are cleared once the handlers above are removed from what they hold.
		_referencedEconomyObjects.Clear();
		_referencedEconomyVariables.Clear();

		// Clearing the service last lets a later read of dependencies or EvaluateWorking bind
		// again through BindIfUnbound.
		_boundService = null;
	}

	#endregion

	/// <summary>
	/// A change in any dependency is forwarded as a change of this equation.
	/// </summary>
	private void HandleDependencyChanged(IEconomyDependency dependency)
	{
		InvokeOnResultChanged();
	}

	private void InvokeOnResultChanged()
	{
		if (onDependencyValueChanged != null)
			onDependencyValueChanged(this);
	}
}
