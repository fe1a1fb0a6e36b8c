using System;

namespace SoltaVex.Managers
{
    /// <summary>
    /// The dialog StoreService opens for a fallback purchase that does not show itself.
    /// </summary>
    public interface IFallbackPurchaseDialog
    {
        void Setup(IFallbackPurchasable purchasable, Action onPurchaseFulfilled);
    }
}
