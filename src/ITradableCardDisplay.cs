/// <summary>
/// A card shown in a trade: a card display that also shows the traded quantity.
/// </summary>
public interface ITradableCardDisplay : ICardDisplay
{
    void SetQuantity(double quantity);
}
