/*
 * An economy variable stored as a ScriptableObject, with a base value held in an
 * EconomyValueWrapper that is either a constant or a bound property. ResetWorkingValue copies the
 * base value into _workingValue, and EvaluateWorking returns that value unchanged; Evaluate hands
 * the variable to EconomyEvaluator. Active modifiers count as dependencies. Between Bind and
 * Unbind, any change to the base value or to an active modifier is forwarded as a single
 * onDependencyValueChanged event, and a flag blocks re-entrant notification.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

public class EconomyVariable : ScriptableObject, IEconomyEvaluable, IEconomyBindable, IEconomyDependency
{
    [SerializeField, HideInInspector]
    Economy _economy;

    /// <summary>
    /// Set to the base value by ResetWorkingValue and returned unchanged by EvaluateWorking.
    /// </summary>
    internal double _workingValue;

    [SerializeField, HideInInspector]
    EconomyValueWrapper _baseValue;

    List<EconomyModifier> _activeModifiers = new List<EconomyModifier>();

    /// <summary>
    /// Not null only between Bind and Unbind; it decides whether newly activated modifiers get a
    /// change handler.
    /// </summary>
    EconomyService _boundEconomyService;

    /// <summary>
    /// NonSerialized, so the in-progress flag is never saved with the asset.
    /// </summary>
    [NonSerialized]
    bool _isNotifying;

    public event DependencyResultChangedDelegate onDependencyValueChanged;

    public static EconomyVariable Create(Economy economy, string name, int baseValue)
    {
        var instance = ScriptableObject.CreateInstance<EconomyVariable>();
        instance.name = name;
        instance._economy = economy;
        instance._baseValue = new EconomyValueWrapper(baseValue);
        // Both factories hide the instance from the hierarchy and differ only in how the base
        // value wrapper is built.
        instance.hideFlags = HideFlags.HideInHierarchy;

        return instance;
    }

    public static EconomyVariable Create(Economy economy, string name, PropertyInfo property, EconomyBindingProviderReference providerReference)
    {
        var instance = ScriptableObject.CreateInstance<EconomyVariable>();
        instance.name = name;
        instance._economy = economy;
        instance._baseValue = new EconomyValueWrapper(property, providerReference);
        instance.hideFlags = HideFlags.HideInHierarchy;

        return instance;
    }

    public Economy economy { get { return _economy; } }

    public EconomyValueWrapper baseValue { get { return _baseValue; } }

    public IEnumerable<IEconomyDependency> dependencies { get { return _activeModifiers.Cast<IEconomyDependency>(); } }

    /// <summary>
    /// Both context dictionaries are ignored; the result is whatever _workingValue holds.
    /// </summary>
    public double EvaluateWorking(
        Dictionary<string, double> contextVariables = null,
        Dictionary<string, double> contextObjects = null
    )
    {
        return _workingValue;
    }

    public double Evaluate()
    {
        return EconomyEvaluator.Evaluate(this, null, false);
    }

    internal void ResetWorkingValue()
    {
        // For a property-backed base with no bound provider, ReadValue falls back to the wrapper's
        // stored value.
        _workingValue = _baseValue.ReadValue();
    }

    internal void ActivateModifier(EconomyModifier modifier)
    {
        _activeModifiers.Add(modifier);
        // A modifier is subscribed here only while bound; modifiers activated before Bind are
        // subscribed by Bind's loop, so each one gets a single handler.
        if (_boundEconomyService != null)
        {
            modifier.onDependencyValueChanged += HandleDependencyChanged;
        }
    }

    internal void DeactivateModifier(EconomyModifier modifier)
    {
        // The handler is detached before removal, because Unbind only unsubscribes modifiers that
        // are still in the list.
        if (_boundEconomyService != null)
        {
            modifier.onDependencyValueChanged -= HandleDependencyChanged;
        }
        _activeModifiers.Remove(modifier);
    }

    public void Bind(EconomyService service)
    {
        foreach (var dependency in dependencies)
        {
            dependency.onDependencyValueChanged += HandleDependencyChanged;
        }

        _baseValue.onValueChanged += HandleValueChanged;

        _baseValue.Bind();

        _boundEconomyService = service;
    }

    public void Unbind(EconomyService service)
    {
        _baseValue.Unbind();

        _baseValue.onValueChanged -= HandleValueChanged;

        foreach (var dependency in dependencies)
        {
            dependency.onDependencyValueChanged -= HandleDependencyChanged;
        }

        _boundEconomyService = null;
    }

    void HandleValueChanged(EconomyValueWrapper baseValue)
    {
        InvokeDependencyValueChanged();
    }

    void HandleDependencyChanged(IEconomyDependency dependency)
    {
        InvokeDependencyValueChanged();
    }

    void InvokeDependencyValueChanged()
    {
        // If a handler triggers another change during notification, the nested call is dropped, so
        // listeners receive one event per outer change.
        if (!_isNotifying)
        {
            _isNotifying = true;
            try
            {
                if (onDependencyValueChanged != null)
                {
                    onDependencyValueChanged(this);
                }
            }
            catch (Exception e)
            {
                // The flag is cleared before rethrowing so later changes still notify; the
                // original exception becomes the inner exception.
                _isNotifying = false;
                throw new Exception("There was an error propagating an event.", e);
            }
            _isNotifying = false;
        }
    }
}
