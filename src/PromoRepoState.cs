/// <summary>
/// The stored state of one promo. PromoStatusRepository saves it as its number, and a promo with
/// no stored entry reads as DEFAULT (0), so the numbers must stay as they are.
/// DEFAULT -> NEW (listed) -> ACTIVATED (countdown running) -> PURCHASED or DISMISSED.
/// </summary>
public enum PromoRepoState
{
    DEFAULT = 0,
    NEW = 1,
    ACTIVATED = 2,
    PURCHASED = 3,
    DISMISSED = 4
}
