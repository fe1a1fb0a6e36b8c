/*
 * HashCoin card data for the offerwall. It has no store product, so its price and reward are 0 and
 * its product name is empty.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Store/Offerwall Hashcoins Card Data")]
public class OfferwallHashCoinsCardData : HashCoinsCardData
{

    // SoltaVex.Stores.IStoreCurrencyCardData Methods
    public override double purchasePrice
    {
        get
        {
            return 0;
        }
    }

    public override double rewardQuantity
    {
        get
        {
            return 0;
        }
    }
    public override string storeProductName
    {
        get
        {
            return string.Empty;
        }
    }
}
