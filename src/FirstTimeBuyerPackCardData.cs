/*
 * Store asset for a first-time buyer pack: a real-money product that pays out a fixed amount of
 * Liquor. Its price is read from the store at run time through the product name. RewardPlayer
 * grants the Liquor and records a matching negative currency offset. OnPurchaseFulfilled later
 * clears that offset using the group id kept in between, so RewardPlayer has to run first.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using SoltaVex.Services.Localization;

[CreateAssetMenu(menuName = "Data/Store/First Time Buyer Pack Data")]
public class FirstTimeBuyerPackCardData : ScriptableObject, IStoreCurrencyCardData, IFallbackPurchasable
{
    [SerializeField]
    private LocalizableString _displayName;
    [SerializeField]
    private int _liquorRewardQuantity;
    [SerializeField]
    private Sprite _displaySprite;
    /// <summary>
    /// The key used to find this pack's product in StoreService, both for its price and its
    /// purchase data.
    /// </summary>
    [SerializeField]
    private string _storeProductName = string.Empty;

    /// <summary>
    /// -1 means no offset is pending. RewardPlayer sets the id and OnPurchaseFulfilled resets it to
    /// -1.
    /// </summary>
    private int _currencyOffsetGroupId = -1;

    public LocalizableString displayName
    {
        get
        {
            return _displayName;
        }
    }

    public double purchasePrice
    {
        get
        {
            // Returns 0 when the store has no product of that name. Otherwise it converts the
            // store's localized price to double, so a price of 4.99 yields 4.99.
            double retVal = 0;
            Product product;
            product = StoreService.instance.GetProductByName(_storeProductName);
            if (null != product)
                retVal = Convert.ToDouble(product.metadata.localizedPrice);
            return retVal;
        }
    }

    public int liquorRewardQuantity
    {
        get
        {
            return _liquorRewardQuantity;
        }
    }

    public Sprite displaySprite
    {
        get
        {
            return _displaySprite;
        }
    }

    public string storeProductName
    {
        get
        {
            return _storeProductName;
        }
    }

    // SoltaVex.Stores.IStoreCardData Methods
    public double rewardQuantity
    {
        get
        {
            return _liquorRewardQuantity;
        }
    }
    public UserData.Currency purchaseCurrency
    {
        get
        {
            return UserData.Currency.USD;
        }
    }
    public UserData.Currency rewardCurrency
    {
        get
        {
            return UserData.Currency.Liquor;
        }
    }
    public string dataName
    {
        get
        {
            return name;
        }
    }
    public bool purchaseIsFulfilledInDialog
    {
        get { return false; }
    }
    public int purchaseAmount
    {
        get { return _liquorRewardQuantity; }
    }

    public void RewardPlayer(Product purchasedProduct)
    {
        StorePurchaseData purchaseData = StoreService.instance.GetPurchaseDataByID(purchasedProduct.definition.storeSpecificId);
        // The purchase's own content mode is passed through with the credit, so the Liquor is
        // recorded under the mode in which it was bought.
        UserData.current.AddCurrency(UserData.Currency.Liquor, liquorRewardQuantity, true, "In-App Purchase",
                                     purchasedProduct.transactionID, "Liquor Bundle", string.Empty, name, string.Empty, 0, 0, purchaseData.contentMode);
        // A reward of 500 adds 500 Liquor and then records an offset of -500. The returned group
        // id is kept so the offset can be cleared later.
        _currencyOffsetGroupId = UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, -_liquorRewardQuantity);
    }

    public void OnPurchaseFulfilled()
    {
        UserData.current.ClearCurrencyOffset(_currencyOffsetGroupId);
        _currencyOffsetGroupId = -1;
    }

    public void ShowDialog(Product purchasedProduct, Action<Product> onComplete)
    {

    }
}
