using System.Collections.Generic;

/// <summary>
/// A value in the economy that others can depend on: it names what it depends on and tells its
/// listeners when its result may have changed.
/// </summary>
public interface IEconomyDependency
{
	IEnumerable<IEconomyDependency> dependencies { get; }

	event DependencyResultChangedDelegate onDependencyValueChanged;
}
