/// <summary>
/// Raised by an economy dependency whose result may have changed; it passes itself.
/// </summary>
public delegate void DependencyResultChangedDelegate(IEconomyDependency dependency);
