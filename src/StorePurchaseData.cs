/*
 * Asset describing one store product: its Unity purchasing product type, reference name,
 * per-platform product ids, a fallback purchasable, and the content mode it belongs to.
 * GetPurchaseType classifies the product by the runtime type of the fallback object and, for
 * promos and first-time buyer packs, by whether the content mode is Permanent.
 */
using System;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using SoltaVex.Core;
using UnityEngine;

[CreateAssetMenu(fileName = "StorePurchaseData", menuName = "Data/Store/Purchase Data")]
public class StorePurchaseData: ScriptableObject
{
	public enum PurchaseType
	{
		None,
		HashCoins,
		Promo,
		EventPromo,
		FirstTimeBuyerPack,
		EventFirstTimeBuyerPack,
	}

	[SerializeField]
	public ProductType _productType;
	[SerializeField]  
	public ImmutableString _referenceName;

	[Header("Fallback Settings")]
	[SerializeField]
	private Purchasable _fallbackPurchasableObject;
	[SerializeField]
	private GameObject _fallbackPurchasablePrefab;
    [SerializeField]
    private UserData.Content _contentMode;

    [SerializeField]
    public string _iosProductId = string.Empty;
    [SerializeField]
    public string _androidProductId = string.Empty;
    [SerializeField]
    public string _facebookProductId = string.Empty;
    
	public ProductType productType { get { return _productType; } }
	public string referenceName { get { return _referenceName; } }
	/// <summary>
	/// Reads only _androidProductId; the iOS and Facebook ids are reachable only through their
	/// public fields.
	/// </summary>
	public string productId { get { return _androidProductId; } }

	public IFallbackPurchasable fallbackPurchasableObject { get { return _fallbackPurchasableObject.AsInteface(); } }
	public GameObject fallbackPurchasablePrefab { get { return _fallbackPurchasablePrefab; } }
    public UserData.Content contentMode { get { return _contentMode; } } 

    /// <summary>
    /// Checks run in order: hash coins, then promo, then first-time buyer pack. Any content mode
    /// other than Permanent gives the event variant, and an object matching none of these gives
    /// None.
    /// </summary>
    public PurchaseType GetPurchaseType()
    {
		if (fallbackPurchasableObject is StoreHashCoinsCardData)
		{
			return PurchaseType.HashCoins;
		}
		else if(fallbackPurchasableObject is PromoData)
        {
			if(contentMode == UserData.Content.Permanent)
            {
				return PurchaseType.Promo;
            }
			else
            {
				return PurchaseType.EventPromo;
            }
		}
		else if(fallbackPurchasableObject is FirstTimeBuyerPackCardData)
		{
			if(contentMode == UserData.Content.Permanent)
			{
				return PurchaseType.FirstTimeBuyerPack;
			}
			else
			{
				return PurchaseType.EventFirstTimeBuyerPack;
			}
		}

		return PurchaseType.None;
    }
}
/// <summary>
/// Closes SerializedInterface over IFallbackPurchasable, so a serialized field can hold it as a
/// concrete, non-generic type.
/// </summary>
[Serializable]
public class Purchasable : SerializedInterface<IFallbackPurchasable>
{
	public Purchasable(IFallbackPurchasable target) : base(target) { }
}
