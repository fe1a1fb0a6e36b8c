/*
 * Declares the callback type for a failed purchase, which passes the Unity IAP product and its
 * error.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public delegate void PurchaseFailedEvent(Product product, PurchaseError purchaseError);
