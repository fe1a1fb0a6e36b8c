/// <summary>
/// The currency bars of the top HUD; All stands for the three together.
/// </summary>
public enum CurrencyBars
{
    CashBar,
    LiquorBar,
    HashCoinsBar,
    All
}
