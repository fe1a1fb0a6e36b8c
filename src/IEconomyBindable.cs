/// <summary>
/// An economy asset that attaches itself to the running EconomyService and detaches again.
/// </summary>
public interface IEconomyBindable
{
	void Bind(EconomyService service);

	void Unbind(EconomyService service);
}
