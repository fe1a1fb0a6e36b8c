using System;
using UnityEngine.Purchasing;

/// <summary>
/// Something sold by in-app purchase that can still be handed out when the purchase arrives with
/// no screen waiting for it (a purchase interrupted and delivered again at start-up).
/// </summary>
public interface IFallbackPurchasable
{
    /// <summary>
    /// The amount reported with the receipt when no purchase arguments are pending.
    /// </summary>
    int purchaseAmount { get; }

    /// <summary>
    /// True when ShowDialog both shows and grants the purchase, and then calls its onComplete to
    /// confirm it; false when the store's fallback dialog shows it and RewardPlayer grants it.
    /// </summary>
    bool purchaseIsFulfilledInDialog { get; }

    void ShowDialog(Product purchasedProduct, Action<Product> onComplete);

    void RewardPlayer(Product purchasedProduct);

    /// <summary>
    /// Called once the granted goods have been shown to the player.
    /// </summary>
    void OnPurchaseFulfilled();
}
