/*
 * Exposes the properties of a runtime binding provider to equations as object values. Binding
 * finds the provider through the serialized container, and if none exists yet it waits once for
 * the container's onBound event. When the provider implements INotifyPropertyChanged, any property
 * change is re-raised as onDependencyValueChanged. Resolve reads a named property by reflection,
 * but only if that property carries EconomySubscriptionAttribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

public class EconomyObject: ScriptableObject, IEconomyEvaluable, IEconomyBindable, IEconomyDependency
{

    #region Inspector Variables

    [SerializeField]
    [HideInInspector]
    private Economy _economy;

    [SerializeField]
    [HideInInspector]
    private string _identifier;

    [SerializeField]
    [HideInInspector]
    private UnityEngine.Object _bindingProviderContainer;

    #endregion

    #region Fields

    private bool _isNotifying;

    #endregion

    #region Constructors

    public static EconomyObject Create(Economy e)
    {
        EconomyObject instance = ScriptableObject.CreateInstance<EconomyObject>();
        instance._economy = e;
        instance.hideFlags = HideFlags.HideInHierarchy;

        return instance;
    }

    #endregion

    #region Properties

    public string identifier
    {
        get { return _identifier; }
        set { _identifier = value; }
    }

    public UnityEngine.Object bindingProviderContainer
    {
        get { return _bindingProviderContainer; }
        set { _bindingProviderContainer = value; }
    }

    #endregion

    #region IEconomyEvaluable

    /// <summary>
    /// Always 0; values are read per property through Resolve.
    /// </summary>
    public double EvaluateWorking(Dictionary<string, double> contextVariables = null, Dictionary<string, double> contextObjects = null)
    {
        return 0;
    }

    public double Evaluate()
    {
        return EconomyEvaluator.Evaluate(this);
    }

    #endregion

    #region IEconomyDependency

    public event DependencyResultChangedDelegate onDependencyValueChanged;

    /// <summary>
    /// A new empty list on each read, since an object has no dependencies of its own.
    /// </summary>
    public IEnumerable<IEconomyDependency> dependencies
    {
        get { return new List<IEconomyDependency>(); }
    }

    #endregion

    /// <summary>
    /// The container must be set and must implement IEconomyBindingProviderContainer. The deferred
    /// handler unsubscribes itself before doing anything else, so it runs at most once. It is
    /// declared before it is assigned so that the lambda can refer to itself.
    /// </summary>
    public void Bind(EconomyService service)
    {
        IEconomyBindingProviderContainer container = _bindingProviderContainer as IEconomyBindingProviderContainer;
        IEconomyBindingProvider provider = container.GetEconomyBindingProvider();
        if (provider != null)
        {
            ListenForChanges(provider);
        }
        else
        {
            Action<IEconomyBindingProviderContainer> bind = null;
            bind = (providerContainer) =>
            {
                providerContainer.onBound -= bind;
                ListenForChanges(providerContainer.GetEconomyBindingProvider());
            };
            container.onBound += bind;
        }
    }

    /// <summary>
    /// Subscribes only when the provider's runtime type implements INotifyPropertyChanged; other
    /// providers give no change notifications.
    /// </summary>
    private void ListenForChanges(IEconomyBindingProvider provider)
    {
        Type t = provider.GetType();
        if (typeof(INotifyPropertyChanged).IsAssignableFrom(t))
        {
            (provider as INotifyPropertyChanged).PropertyChanged += HandlePropertyChanged;
        }
    }

    /// <summary>
    /// Detaches from whatever provider the container returns now; when that is null the is-check
    /// fails and nothing happens.
    /// </summary>
    public void Unbind(EconomyService service)
    {
        IEconomyBindingProvider provider = (_bindingProviderContainer as IEconomyBindingProviderContainer).GetEconomyBindingProvider();
        if (provider is INotifyPropertyChanged)
        {
            (provider as INotifyPropertyChanged).PropertyChanged -= HandlePropertyChanged;
        }
    }

    private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        InvokeOnValueChanged();
    }

    /// <summary>
    /// The _isNotifying flag drops a change raised while listeners are still running, so a listener
    /// that triggers another property change does not recurse.
    /// </summary>
    private void InvokeOnValueChanged()
    {
        if (!_isNotifying)
        {
            _isNotifying = true;
            if (onDependencyValueChanged != null)
                onDependencyValueChanged(this);
            _isNotifying = false;
        }
    }

    public double Resolve(string variableIdentifier)
    {
        IEconomyBindingProvider provider = (_bindingProviderContainer as IEconomyBindingProviderContainer).GetEconomyBindingProvider();
        double result = 0;

        if (provider != null)
        {
            Type type = provider.GetType();
            PropertyInfo property = type.GetProperty(variableIdentifier);
            if (property != null&& Attribute.IsDefined(property, typeof(EconomySubscriptionAttribute)))
                result = Convert.ToDouble(property.GetValue(provider, null));
        }

        return result;
    }
}
