using System;

/// <summary>
/// Holds a binding provider that may not exist yet; onBound fires once it does.
/// </summary>
public interface IEconomyBindingProviderContainer
{
	event Action<IEconomyBindingProviderContainer> onBound;

	IEconomyBindingProvider GetEconomyBindingProvider();
}
