using UnityEngine;

/// <summary>
/// A store card that gives an amount of one currency (a hash coin pack, the first-time buyer pack
/// or a free credit), as the purchase dialogs show and pay it out.
/// </summary>
public interface IStoreCurrencyCardData
{
    UserData.Currency rewardCurrency { get; }

    double rewardQuantity { get; }

    Sprite displaySprite { get; }

    /// <summary>
    /// The billing store product this card sells; empty when it is not sold for money.
    /// </summary>
    string storeProductName { get; }
}
