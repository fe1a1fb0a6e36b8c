/// <summary>
/// The kinds of card the store screen shows, as tutorial actions name them when they point at one.
/// </summary>
public enum StoreCardType
{
    Trunks,
    Liquor,
    HashCoins,
    TimeSkip
}
