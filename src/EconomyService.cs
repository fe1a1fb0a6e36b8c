/*
 * Scene component that holds the active economy and serves as the global context for equations,
 * resolving variable names to working values and object names to provider properties. The static
 * main instance is set on enable. Providers registered before then are queued and registered once
 * main is set. A list passed to ListenForProviderBindings gets its callback once every provider in
 * it is registered. SetEconomy deactivates any previous economy, fills the name tables and binds
 * the economy's bindable items, while equations bind lazily through EnableEquation and are all
 * unbound on deactivation.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Frameworks.Rawhide;
using System.Linq;
using UnityEngine;
using System.Collections;

public class EconomyService : MonoBehaviour, IRawhideEquationContext, IResettable
{
	private static EconomyService _main;
	/// <summary>
	/// Setting main moves the pending provider queue into the new instance, then fires any binding
	/// listeners whose providers are now all registered.
	/// </summary>
	public static EconomyService main
	{
		get { return _main; }
		private set
		{
			_main = value;
			foreach (IEconomyBindingProvider provider in _bindingProvidersToBeRegisteredOnActivate)
			{
				_main._RegisterEconomyProvider(provider);
			}
			_bindingProvidersToBeRegisteredOnActivate.Clear();
			RefreshBindingListeners();
		}
    }

	/// <summary>
	/// The == check also catches a destroyed Unity instance through Unity's overloaded equality.
	/// Before main exists, providers are queued; after that they are registered at once and waiting
	/// listeners are checked again.
	/// </summary>
	public static void RegisterEconomyProvider(IEconomyBindingProvider provider)
	{
		if (_main == null || object.Equals(_main, null))
		{
			_bindingProvidersToBeRegisteredOnActivate.Add(provider);
		}
		else
		{
			_main._RegisterEconomyProvider(provider);
			RefreshBindingListeners();
		}
	}

	/// <summary>
	/// Before main exists the provider is only dropped from the queue, and waiting listeners are
	/// not checked again on removal.
	/// </summary>
	public static void UnregisterEconomyProvider(IEconomyBindingProvider provider)
	{
		if (_main == null || object.Equals(_main, null))
		{
			_bindingProvidersToBeRegisteredOnActivate.Remove(provider);
			return;
		}
		_main._UnregisterEconomyProvider(provider);
	}

	/// <summary>
	/// Checks the pending queue first; the second check dereferences _main, so main must exist
	/// whenever the provider is not queued.
	/// </summary>
	public static bool IsRegistered(IEconomyBindingProvider provider)
	{
		return _bindingProvidersToBeRegisteredOnActivate.Contains(provider)
			|| _main._economyProviders.Values.Contains(provider);
	}

	private static List<IEconomyBindingProvider> _bindingProvidersToBeRegisteredOnActivate = new List<IEconomyBindingProvider>();

	/// <summary>
	/// Keyed by the list instance itself, so adding the same list twice makes Dictionary.Add throw
	/// ArgumentException. The callback is not tried here; it runs on the next registration or
	/// change of main.
	/// </summary>
	public static void ListenForProviderBindings(List<IEconomyBindingProvider> providers, Action<List<IEconomyBindingProvider>> onBound)
	{
		_bindingListeners.Add(providers, onBound);
	}

	private static Dictionary<List<IEconomyBindingProvider>, Action<List<IEconomyBindingProvider>>> _bindingListeners =
		new Dictionary<List<IEconomyBindingProvider>, Action<List<IEconomyBindingProvider>>>();

	/// <summary>
	/// Invokes each listener whose providers are all registered, then removes it, so each callback
	/// runs once. Removal waits until after the loop because a dictionary cannot change while it is
	/// being enumerated. For example, a listener for A and B stays until both A and B are
	/// registered.
	/// </summary>
	private static void RefreshBindingListeners()
	{
		if (_main == null)
		{
			return;
		}

		List<List<IEconomyBindingProvider>> listenerListsToBeRemoved = new List<List<IEconomyBindingProvider>>();
		foreach (var kvp in _bindingListeners)
		{
			if (kvp.Key.All((listenerList) => _main._economyProviders.Values.Contains(listenerList)))
			{
				var action = kvp.Value;
				action(kvp.Key);
				listenerListsToBeRemoved.Add(kvp.Key);
			}
		}
		foreach (var listenerListToRemove in listenerListsToBeRemoved)
		{
			_bindingListeners.Remove(listenerListToRemove);
		}
	}

	private Economy _economy;
	public Economy economy
	{
		get { return _economy; }
	}

	/// <summary>
	/// Format strings used by EconomyModifier.FormatString; the raw format shows no decimals, so
	/// 12.6 renders as 13.
	/// </summary>
	private string _rawDisplayStringFormat = "{0:F0}";
	public string rawDisplayStringFormat
	{
		get { return _rawDisplayStringFormat; }
	}

    private string _percentDisplayStringFormat = "+{0:##0 %}";
	public string percentDisplayStringFormat
	{
		get { return _percentDisplayStringFormat; }
	}


    private string _fullPercentDisplayStringFormat = "{0:##0%}";
    public string fullPercentDisplayStringFormat
    {
        get { return _fullPercentDisplayStringFormat; }
    }

	private string _xMultiplierDisplayStringFormat = "x {0:0.#}";
	public string xMultiplierDisplayStringFormat
	{
		get { return _xMultiplierDisplayStringFormat; }
	}

	private List<EconomyModifier> _economyModifiers = new List<EconomyModifier>();
	private List<EconomyEquation> _economyEquations = new List<EconomyEquation>();
	/// <summary>
	/// Name tables that Resolve reads, keyed by variable name and by object identifier.
	/// </summary>
	private Dictionary<string, EconomyVariable> _economyVariables = new Dictionary<string, EconomyVariable>();
    private Dictionary<string, EconomyObject> _economyObjects = new Dictionary<string, EconomyObject>();
    /// <summary>
    /// Only providers that match one of the economy's reference entries are stored here.
    /// </summary>
    private Dictionary<EconomyBindingProviderReference, IEconomyBindingProvider> _economyProviders = new Dictionary<EconomyBindingProviderReference, IEconomyBindingProvider>();

	#region MonoBehaviour

	/// <summary>
	/// Each enabled instance becomes main and replaces any earlier one.
	/// </summary>
	public void OnEnable()
	{
		main = this;
        this.RegisterForReset();
	}

	private void OnDisable()
    {
		if (_economy != null)
		{
			DeactivateEconomy(_economy);
			_economy = null;
		}
	}

    /// <summary>
    /// Clears _main directly and so skips the setter: nothing is drained from the queue and no
    /// listener is notified.
    /// </summary>
    void IResettable.Reset()
    {
        if (_economy != null)
        {
            DeactivateEconomy(_economy);
            _economy = null;
        }
        _main = null;
    }

	/// <summary>
	/// Passing null deactivates the old economy, leaves none active and logs an error.
	/// </summary>
	public void SetEconomy(Economy economy)
	{
		if (_economy != null)
		{
			DeactivateEconomy(_economy);
			_economy = null;
		}

		_economy = economy;

		if (_economy != null)
		{
			ActivateEconomy(_economy);
		}
		else
		{
			SoltaVex.Core.Debug.LogError("EconomyService: Failed to set an active economy.");
		}
	}

	/// <summary>
	/// A variable whose name is already in the table keeps the first entry. Object identifiers go
	/// through Dictionary.Add, so a duplicate identifier throws. Bindable items are bound last,
	/// after both tables are filled.
	/// </summary>
	private void ActivateEconomy(Economy economy)
	{
		foreach (EconomyVariable variable in economy.variables)
		{
			bool variableAlreadyExists = _economyVariables.ContainsKey(variable.name);

			if (variableAlreadyExists == false)
			{
				_economyVariables.Add(variable.name, variable);
			}
		}

        foreach (EconomyObject obj in _economy.subscribedObjects)
        {
            _economyObjects.Add(obj.identifier, obj);
        }

		foreach (var bindableItem in _economy.bindableItems)
		{
			if (bindableItem != null)
			{
				bindableItem.Bind(this);
			}
		}
	}

	/// <summary>
	/// Tracked equations are unbound before the economy's own bindable items. An equation that is
	/// also a bindable item then returns early the second time, because Unbind checks its bound
	/// service. Names are removed from the tables, and the equation list is cleared last.
	/// </summary>
	private void DeactivateEconomy(Economy economy)
	{
		foreach (var equation in _economyEquations)
		{
			equation.Unbind(this);
		}

		foreach (var bindableItem in economy.bindableItems)
		{
			if (bindableItem != null)
			{
				bindableItem.Unbind(this);
			}
		}

		foreach (EconomyVariable variable in economy.variables)
		{
			_economyVariables.Remove(variable.name);			
		}

        foreach (EconomyObject obj in economy.subscribedObjects)
        {
            _economyObjects.Remove(obj.identifier);
        }

		_economyEquations.Clear();
	}

	#endregion

	/// <summary>
	/// Adds the equation once and binds it; Bind returns early if the equation is already bound, so
	/// repeated calls change nothing.
	/// </summary>
	public void EnableEquation(EconomyEquation equation)
	{
		if (_economyEquations.Contains(equation) == false)
		    _economyEquations.Add(equation);

        equation.Bind(this);
	}

	/// <summary>
	/// Unbinds before removing, so the equation is detached even when it was never in the list.
	/// </summary>
	public void DisableEquation(EconomyEquation equation)
    {
        equation.Unbind(this);

		if (_economyEquations.Contains(equation))
			_economyEquations.Remove(equation);
	}

    
    /// <summary>
    /// Looks up the economy's reference for the provider's type and ID; with no economy or no match
    /// the provider is ignored. Dictionary.Add throws if the same reference is registered twice.
    /// </summary>
    private void _RegisterEconomyProvider(IEconomyBindingProvider provider)
    {
        EconomyBindingProviderReference reference = economy != null ? economy.GetReferenceForProviderTypeAndID(provider.GetType(), provider.GetEconomyID()) : null;
        if (reference != null)
        {
            _economyProviders.Add(reference, provider);
            reference.Bind(this, provider);
			return;
        }
    }

    private void _UnregisterEconomyProvider(IEconomyBindingProvider provider)
    {
        EconomyBindingProviderReference reference = economy != null ? economy.GetReferenceForProviderTypeAndID(provider.GetType(), provider.GetEconomyID()) : null;
        if (reference != null)
        {
            reference.Unbind();
            _economyProviders.Remove(reference);
        }
    }

    /// <summary>
    /// Linear scan for a registered reference that matches both the ID and the exact type; returns
    /// null when none matches.
    /// </summary>
    public IEconomyBindingProvider GetEconomyProviderByTypeAndId(Type providerType, int providerID)
    {

        foreach (EconomyBindingProviderReference reference in _economyProviders.Keys)
        {
            if (reference.providerID == providerID && reference.providerType == providerType)
            {
                return _economyProviders[reference];
            }
        }

        return null;
    }

    #region IRawhideEquationContext

    public event Action<IRawhideEquationContext, string> onAddVariable;
    public event Action<IRawhideEquationContext, string> onRemoveVariable;
    public event Action<IRawhideEquationContext, string> onAddObject;
    public event Action<IRawhideEquationContext, string> onRemoveObject;

	/// <summary>
	/// Returns the working value that EconomyEvaluator resets and modifiers overwrite; an unknown
	/// name throws KeyNotFoundException.
	/// </summary>
	public double Resolve(string variableIdentifier)
	{
		return _economyVariables[variableIdentifier]._workingValue;
	}

    /// <summary>
    /// Hands off to the object's reflection lookup; an unknown object identifier throws
    /// KeyNotFoundException.
    /// </summary>
    public double Resolve(string objectIdentifier, string variableIdentifier)
    {
        return _economyObjects[objectIdentifier].Resolve(variableIdentifier);
    }

	public IEnumerable<string> variableIdentifiers
	{
        get { return _economyVariables.Keys; }
	}

    public IEnumerable<string> objectIdentifiers
    {
        get { return _economyObjects.Keys; }
    }

	#endregion

	/// <summary>
	/// Lookups that return null for unknown names instead of throwing.
	/// </summary>
	public EconomyVariable GetEconomyVariable(string variableIdentifier)
	{
		return _economyVariables.ContainsKey(variableIdentifier) ? _economyVariables[variableIdentifier] : null;
	}

    public EconomyObject GetEconomyObject(string objectIdentifier)
    {
        return _economyObjects.ContainsKey(objectIdentifier) ? _economyObjects[objectIdentifier] : null;
    }
}
