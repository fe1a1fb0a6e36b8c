using UnityEngine;

/// <summary>
/// A liquor pack sold on the store screen for in-game currency: its art, price and the liquor it
/// gives. The asset's name identifies it in the purchase logs.
/// </summary>
[CreateAssetMenu(menuName = "Data/Store/Liquor Card Data")]
public class StoreLiquorCardData : ScriptableObject
{
    [SerializeField]
    private UserData.Currency _purchaseCurrency = UserData.Currency.HashCoins;

    [SerializeField]
    private double _purchasePrice;

    [SerializeField]
    private int _liquorRewardQuantity;

    [SerializeField]
    private Sprite _displaySprite;

    public UserData.Currency purchaseCurrency
    {
        get { return _purchaseCurrency; }
    }

    public double purchasePrice
    {
        get { return _purchasePrice; }
    }

    public int liquorRewardQuantity
    {
        get { return _liquorRewardQuantity; }
    }

    /// <summary>
    /// The amount of the reward currency (liquor) the pack gives.
    /// </summary>
    public double rewardQuantity
    {
        get { return _liquorRewardQuantity; }
    }

    public Sprite displaySprite
    {
        get { return _displaySprite; }
    }
}
