/*
 * Common base for store cards that sell HashCoins for USD. Subclasses supply the price, the reward
 * quantity and the store product name; the purchase and reward currencies are fixed here.
 */
using SoltaVex.Services.Localization;
using UnityEngine;

public abstract class HashCoinsCardData : ScriptableObject, IStoreCurrencyCardData
{
    [SerializeField]
    protected LocalizableString _displayName;
    [SerializeField]
    private Sprite _displaySprite;

    public LocalizableString displayName
    {
        get
        {
            return _displayName;
        }
    }

    public Sprite displaySprite
    {
        get
        {
            return _displaySprite;
        }
    }

    public abstract double purchasePrice { get; }

    // SoltaVex.Stores.IStoreCardData Methods
    public abstract double rewardQuantity { get; }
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
            return UserData.Currency.HashCoins;
        }
    }

    public string dataName
    {
        get
        {
            // Returns the ScriptableObject's asset name, so each card asset is identified by its
            // file name.
            return name;
        }
    }

    public abstract string storeProductName { get; }
}
