/*
 * An asset that, while active, replaces a target variable's working value with the result of its
 * transformation equation. Activate and Deactivate register or unregister it with the target and
 * subscribe to the equation's change event, and both raise onDependencyValueChanged so listeners
 * recompute. EconomyEvaluator calls Apply in priority order, with an optional callback filling the
 * variables for that application. FormatString turns a value into display text using format
 * strings held on EconomyService.main.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class EconomyModifier : ScriptableObject, SoltaVex.Core.ISubAssetManager, IEconomyDependency
{
    #region Display Type

    public enum DisplayType
    {
        Raw,
        Percent,
        XMultiplier,
        Duration,
        FullPercent,
    }
    #endregion

    #region Inspector Variables

    [SerializeField]
    [EconomyDisplay("transformEquation")]
    private EconomyEquation _transformationEquation;

    /// <summary>
    /// Ordering key for EconomyEvaluator; a null priority sorts after every ranked modifier.
    /// </summary>
    [SerializeField]
    public EconomyModifierPriority priority;

    [SerializeField]
    private EconomyVariable _target;

    [SerializeField]
    private DisplayType _displayType;

    #endregion

    #region Fields

    private EconomyModifierEvaluationContextDelegate _onBuildEvaluationContext;

    private bool _active;

    #endregion



    #region Constructors

    public static EconomyModifier Create(string name)
    {
        EconomyModifier instance = ScriptableObject.CreateInstance<EconomyModifier>();
        instance.name = name;
        instance.hideFlags = HideFlags.HideInHierarchy;

        return instance;
    }

    #endregion

    #region Interface

    public EconomyVariable target
    {
        get { return _target; }
        set { _target = value; }
    }

    public EconomyEquation transformationEquation
    {
        get { return _transformationEquation; }
    }

    public DisplayType displayType
    {
        get { return _displayType; }
        set { _displayType = value; }
    }
    
    /// <summary>
    /// Builds text such as 1d 2h 5s from a span and leaves out parts that are zero; a zero span
    /// gives an empty string.
    /// </summary>
    private static String ToReadableString(TimeSpan span)
    {
        string formatted = string.Format("{0}{1}{2}{3}",
        span.Duration().Days > 0 ? string.Format("{0:0}d ", span.Days) : string.Empty,
        span.Duration().Hours > 0 ? string.Format("{0:0}h ", span.Hours) : string.Empty,
        span.Duration().Minutes > 0 ? string.Format("{0:0}min ", span.Minutes) : string.Empty,
        span.Duration().Seconds > 0 ? string.Format("{0:0}s", span.Seconds) : string.Empty);

        return formatted;
    }

    /// <summary>
    /// Percent shows the value as a change from 1, so 1.25 renders as +25 %. FullPercent shows the
    /// absolute distance from 1, so 0.8 renders as 20%. Duration treats the input as seconds
    /// truncated to an integer, so 3725.9 gives 1h 2min 5s.
    /// </summary>
    public string FormatString(double input)
    {
        switch (displayType)
        {
            case DisplayType.Percent:
                    return string.Format(EconomyService.main.percentDisplayStringFormat, input - 1);
            case DisplayType.FullPercent:
                    return string.Format(EconomyService.main.fullPercentDisplayStringFormat, Math.Abs(input - 1));
            case DisplayType.XMultiplier:
                return string.Format(EconomyService.main.xMultiplierDisplayStringFormat, input);
            case DisplayType.Duration:
                TimeSpan span = new TimeSpan(0,0,0, (int)input);
                return ToReadableString(span);
            default:
                    return string.Format(EconomyService.main.rawDisplayStringFormat, input);
        }
    }
    #endregion

    #region IEconomyDependency

    public event DependencyResultChangedDelegate onDependencyValueChanged;

    /// <summary>
    /// Only the variables the transformation equation references; reading them makes the equation
    /// bind if it has not already.
    /// </summary>
    public IEnumerable<IEconomyDependency> dependencies
    {
        get { return referencedVariables.Cast<IEconomyDependency>(); }
    }

    public IEnumerable<EconomyVariable> referencedVariables
    {
        get { return _transformationEquation.referencedEconomyVariables; }
    }

    #endregion

    #region Activation and Application

    public bool isActive
    {
        get { return _active; }
    }

    /// <summary>
    /// The callback replaces any earlier one. RefreshActive then registers the modifier with its
    /// target and notifies listeners.
    /// </summary>
    public void Activate(EconomyModifierEvaluationContextDelegate onBuildEvaluationContext = null)
    {
        _onBuildEvaluationContext = onBuildEvaluationContext;

        _active = true;
        RefreshActive();
    }

    public void Deactivate()
    {
        _onBuildEvaluationContext = null;

        _active = false;
        RefreshActive();
    }

    /// <summary>
    /// Shared by all modifiers and cleared on every Apply, so its contents hold only during a
    /// single call.
    /// </summary>
    private static Dictionary<string, double> _variableDictionary;
    /// <summary>
    /// Called by EconomyEvaluator after working values are reset. The result overwrites the
    /// target's working value, so an equation that references the target reads the value left by
    /// modifiers that ran earlier in the sort order.
    /// </summary>
    internal void Apply()
    {
        _variableDictionary = _variableDictionary ?? new Dictionary<string, double>();
        _variableDictionary.Clear();
        if (_onBuildEvaluationContext != null)
        {
            _onBuildEvaluationContext(this, _variableDictionary);
        }
        target._workingValue = _transformationEquation.EvaluateWorking(_variableDictionary);
    }

    #endregion

    #region Internal Implementation

    /// <summary>
    /// Activation runs register, subscribe, then notify. Deactivation notifies listeners first,
    /// then removes the subscription and the registration, and logs any exception instead of
    /// throwing it.
    /// </summary>
    private void RefreshActive()
    {
        if (isActive)
        {
            target.ActivateModifier(this);
            _transformationEquation.onDependencyValueChanged += HandleDependencyChanged;
            if (onDependencyValueChanged != null)
                onDependencyValueChanged(this);
        }
        else 
        {
            if (onDependencyValueChanged != null)
                onDependencyValueChanged(this);

            try
            {
                _transformationEquation.onDependencyValueChanged -= HandleDependencyChanged;
                target.DeactivateModifier(this);
            }
            catch (Exception e)
            {
                SoltaVex.Core.Debug.LogError(_target.name + " throw an exception: " + e.ToString());

            }
        }
    }

    /// <summary>
    /// Re-raises a change of the equation as a change of this modifier.
    /// </summary>
    private void HandleDependencyChanged(IEconomyDependency dependency)
    {
        if (onDependencyValueChanged != null)
            onDependencyValueChanged(this);
    }

    #endregion
}
