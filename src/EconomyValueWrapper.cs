using UnityEngine;
using System;
using System.Reflection;
using System.ComponentModel;

/// <summary>
/// Holds one economy number, either stored directly or read from a named property on a bound
/// provider. The type field alone decides which path ReadValue and UpdateValue take.
/// </summary>
[Serializable()]
public class EconomyValueWrapper
{
    /// <summary>
    /// Whether the value is stored or is a reference to a property.
    /// </summary>
    /// <seealso cref="EconomyValueWrapper.EconomyValueType"/>
    [SerializeField]
    EconomyValueType _economyValueType;

    /// <summary>
    /// If the value is not a property subscription, the value is stored here; otherwise it is used as a fallback while the provider is not bound.
    /// </summary>
    /// <seealso cref="EconomyValueWrapper.EconomyValueType.Stored"/>
    [SerializeField]
    double _storedValue;

    /// <summary>
    /// A reference to the provider that this value subscribes to.
    /// </summary>
    [SerializeField]
    EconomyBindingProviderReference _providerReference;

    /// <summary>
    /// Only the property name is serialized. The PropertyInfo is looked up again by this name on
    /// the provider type, so renaming that property leaves the lookup without a match.
    /// </summary>
    [SerializeField]
    string _propertyName;

    /// <summary>
    /// Not serialized. It is rebuilt on first use through _property after loading or after a Set
    /// call.
    /// </summary>
    PropertyInfo _propertyCache;

    public event Action<EconomyValueWrapper> onValueChanged;

    public double storedValue { get { return _storedValue; } }

    public EconomyBindingProviderReference providerReference { get { return _providerReference; } }

    PropertyInfo _property
    {
        get
        {
            if (_propertyCache == null)
            {
                // A successful lookup is cached. A null result is not cached, so a missing
                // property is searched for again on every access.
                _propertyCache = _providerReference.providerType.GetProperty(_propertyName);
            }
            return _propertyCache;
        }
    }

    /// <summary>
    /// The int widens to double in SetAsConstant.
    /// </summary>
    public EconomyValueWrapper(int value)
    {
        SetAsConstant(value);
    }

    public EconomyValueWrapper(PropertyInfo property, EconomyBindingProviderReference providerReference)
    {
        SetAsPropertySubscription(property, providerReference);
    }

    public void SetAsConstant(double value)
    {
        _storedValue = value;
        _economyValueType = EconomyValueType.Stored;

        // The provider fields are cleared so a stored value keeps no leftover link to a provider.
        _providerReference = null;
        _propertyName = null;
        _propertyCache = null;
    }

    public void SetAsPropertySubscription(PropertyInfo property, EconomyBindingProviderReference providerReference)
    {
        _providerReference = providerReference;
        _propertyName = property.Name;
        _propertyCache = null;
        _economyValueType = EconomyValueType.Property;

        // The fallback is reset, so ReadValue returns 0 until the provider is bound.
        _storedValue = 0;
    }

    /// <summary>
    /// Performs the necessary steps to bind this value through the underlying <see cref="providerReference"/>.
    /// </summary>
    public void Bind()
    {
        if (!isPropertySubscription) { return; }

        if (_providerReference == null) { return; }

        if (_providerReference.isBound)
        {
            ListenForChanges();
        }
        else
        {
            // This handler removes itself on its first call, so ListenForChanges runs once per
            // Bind even if the provider binds again later. The local is declared first so the
            // lambda can refer to itself.
            Action<EconomyBindingProviderReference> bind = null;
            bind = (reference) =>
            {
                _providerReference.onBound -= bind;
                ListenForChanges();
            };
            _providerReference.onBound += bind;
        }
    }

    void ListenForChanges()
    {
        // Providers that don't implement INotifyPropertyChanged raise no change events. Their
        // value is still read on demand in ReadValue.
        if (typeof(INotifyPropertyChanged).IsAssignableFrom(_providerReference.providerType))
        {
            ((INotifyPropertyChanged)_providerReference.boundProvider).PropertyChanged += HandlePropertyChanged;
        }
    }

    /// <summary>
    /// Clears the existing binding.
    /// </summary>
    /// <seealso cref="EconomyValueWrapper.providerReference"/>
    public void Unbind()
    {
        if (!isPropertySubscription) { return; }

        if (_providerReference.isBound)
        {
            StopListeningForChanges();
        }
        else
        {
            Action<EconomyBindingProviderReference> unbind = null;
            unbind = (reference) =>
            {
                _providerReference.onUnbound -= unbind;
                StopListeningForChanges();
            };
            _providerReference.onUnbound += unbind;
        }
    }

    void StopListeningForChanges()
    {
        if (typeof(INotifyPropertyChanged).IsAssignableFrom(_providerReference.providerType))
        {
            ((INotifyPropertyChanged)_providerReference.boundProvider).PropertyChanged -= HandlePropertyChanged;
        }
    }

    void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only events naming this wrapper's property raise onValueChanged. Other properties on the
        // same provider are ignored.
        if (e.PropertyName == _propertyName)
        {
            InvokeOnValueChanged();
        }
    }

    /// <summary>
    /// Returns the value of this wrapper. If wrapper <see cref="isPropertySubscription"/>, this will attempt query the property for a new value.
    /// </summary>
    /// <returns>The read value.</returns>
    public double ReadValue()
    {
        if (isPropertySubscription)
        {
            if (_providerReference.boundProvider == null)
            {
                return _storedValue;
            }
            else
            {
                return Convert.ToDouble(_property.GetValue(_providerReference.boundProvider, null));
            }
        }
        else
        {
            return _storedValue;
        }
    }

    public bool isPropertySubscription
    {
        get
        {
            return _economyValueType == EconomyValueType.Property;
        }
    }

    /// <summary>
    /// Updates the value stored in this wrapper. If <see cref="isPropertySubscription"/>, will attempt to push the value through to the subscribed property.
    /// </summary>
    /// <param name="value">Value.</param>
    public void UpdateValue(double value)
    {
        if (isPropertySubscription)
        {
            // While unbound, the write goes to the fallback and raises onValueChanged here. Once
            // bound, notification is left to the provider's PropertyChanged.
            if (_providerReference.boundProvider == null)
            {
                SetStoredValue(value);
            }
            else
            {
                // The value is converted to the property's type. For an int property, 2.6 becomes
                // 3 and 2.5 becomes 2, because Convert rounds half to even.
                _property.SetValue(_providerReference.boundProvider, Convert.ChangeType(value, _property.PropertyType), null);
            }
        }
        else
        {
            SetStoredValue(value);
        }
    }

    void SetStoredValue(double value)
    {
        _storedValue = value;
        InvokeOnValueChanged();
    }

    void InvokeOnValueChanged()
    {
        if (onValueChanged != null)
        {
            onValueChanged(this);
        }
    }

    public enum EconomyValueType
    {
        Stored,
        Property,
    }
}
