/*
 * Lists the store products and looks them up. Each lookup scans the array in order, skips null
 * entries and returns the first match. A miss returns null or false.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Purchasing")]
public class PurchaseConfigurationData : ScriptableObject
{
    [SerializeField] private StorePurchaseData[] _products;

    /// <summary>
    /// Returns the serialized array itself, typed as IEnumerable, and not a copy.
    /// </summary>
    public IEnumerable<StorePurchaseData> products { get { return _products; } }

    /// <summary>
    /// The two fallback lookups match on productId, while ContainsProduct matches on referenceName.
    /// These are different keys, so they are not interchangeable.
    /// </summary>
    public IFallbackPurchasable GetFallbackPurchasableObject(string productId)
    {
        foreach (StorePurchaseData product in _products)
        {
            if (product != null && product.productId == productId)
            {
                return product.fallbackPurchasableObject;
            }
        }
        return null;
    }

    public GameObject GetFallbackPurchasablePrefab(string productId)
    {
        foreach (StorePurchaseData product in _products)
        {
            if (product != null && product.productId == productId)
            {
                return product.fallbackPurchasablePrefab;
            }
        }
        return null;
    }

    public bool ContainsProduct(string referenceName)
    {
        foreach (StorePurchaseData product in _products)
        {
            if (product != null && product.referenceName == referenceName)
                return true;
        }
        return false;
    }
}
