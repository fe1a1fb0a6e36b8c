/// <summary>
/// A runtime object (a business, a character...) whose properties economy objects read. Its type
/// and economy ID pick the EconomyBindingProviderReference it binds to.
/// </summary>
public interface IEconomyBindingProvider
{
	int GetEconomyID();
}
