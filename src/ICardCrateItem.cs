/// <summary>
/// Marks a crate item that rewards cards.
/// </summary>
public interface ICardCrateItem
{
}
