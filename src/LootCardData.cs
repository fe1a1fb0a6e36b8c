/// <summary>
/// What a card loot explosion carries: the card the crate item gives and how many.
/// </summary>
public class LootCardData
{
    private CardCrateItemData _cardCrateItemData;
    private double _amount;

    public LootCardData(CardCrateItemData cardCrateItemData, double amount)
    {
        _cardCrateItemData = cardCrateItemData;
        _amount = amount;
    }

    public CardCrateItemData cardCrateItemData { get { return _cardCrateItemData; } }

    /// <summary>
    /// The card itself (business, character or costume data), not the crate item.
    /// </summary>
    public IProgressData dataAsset { get { return _cardCrateItemData.asset; } }

    public double amount { get { return _amount; } }
}
