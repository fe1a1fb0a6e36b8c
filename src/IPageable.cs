/// <summary>
/// An entry a Paginator pages through.
/// </summary>
public interface IPageable
{
}
