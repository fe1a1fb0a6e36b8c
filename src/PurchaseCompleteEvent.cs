using UnityEngine.Purchasing;

/// <summary>
/// Signature for a completed Unity IAP purchase, called with the bought product once its receipt
/// has been accepted.
/// </summary>
public delegate void PurchaseCompleteEvent(Product product);
