/*
 * Defines three types for the hash coin store. An abstract display base binds one
 * HashCoinsCardData to name, icon and price widgets and leaves the rest to subclasses. A
 * ScriptableObject card's price comes from the matching store product, and its reward quantity
 * depends on the user's hash coin test group; when the player is rewarded, its grant is paired
 * with a negative currency offset. StoreHashCoinsList instantiates one display for each card in
 * the configured list and forwards OnScreenEnter to them.
 */
using SoltaVex.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.Serialization;

public abstract class StoreHashCoinDisplay : MonoBehaviour
{
    [SerializeField]
    protected Color _nameTextColor = Color.black;

    [SerializeField]
    protected TMPro.TextMeshProUGUI _nameText;

    [SerializeField]
    protected UnityEngine.UI.Image _iconImage;

    [SerializeField]
    protected TMPro.TextMeshProUGUI _priceText;

    [SerializeField]
    protected UnityEngine.UI.Image _buyButtonImage;

    protected HashCoinsCardData _cardData;

    protected abstract void OnSetup(HashCoinsCardData cardData);

    /// <summary>
    /// The shared fields are filled first, and then OnSetup lets the subclass finish using the same
    /// card.
    /// </summary>
    public void Setup(HashCoinsCardData cardData)
    {
        _cardData = cardData;
        _nameText.text = _cardData.displayName.GetLocalized().ToUpper();
        _nameText.color = _nameTextColor;
        _iconImage.sprite = _cardData.displaySprite;
        OnSetup(_cardData);
    }

    public abstract void OnScreenEnter();

    public abstract void OnCardPressed();
}

[CreateAssetMenu(menuName = "Data/Store/Hashcoins Card Data")]
public class StoreHashCoinsCardData : HashCoinsCardData, IStoreCurrencyCardData, IFallbackPurchasable
{
    /// <summary>
    /// Values serialized under the name _hashCoinsRewardQuantity load into this field; it is the
    /// group A reward.
    /// </summary>
    [SerializeField, FormerlySerializedAs("_hashCoinsRewardQuantity")]
    private int _hashCoinsRewardQuantityA;

    [SerializeField]
    private int _hashCoinsRewardQuantityB;

    [SerializeField]
    private string _storeProductName = string.Empty;

    /// <summary>
    /// A value of -1 means no offset is pending. RewardPlayer sets it, and OnPurchaseFulfilled
    /// clears it.
    /// </summary>
    private int _currencyOffsetGroupId = -1;

    public override double purchasePrice
    {
        get {
            UnityEngine.Purchasing.Product product = StoreService.instance.GetProductByName(_storeProductName);
            if (product != null)
            {
                // Converts the store product's localized price to double. If the product is not
                // found, the price is 0.
                return Convert.ToDouble(product.metadata.localizedPrice);
            }
            else
            {
                return 0;
            }
        }
    }

    public override double rewardQuantity
    {
        get 
        {
            string userGroup = UserData.current.hashCoinsTestGroup;
            // An empty or missing group, or "A", returns the A quantity. Any other value, such as
            // "B" or "C", returns the B quantity.
            if (String.IsNullOrEmpty(userGroup) || userGroup == "A")
            {
                return _hashCoinsRewardQuantityA;
            }
            else
            {
                return _hashCoinsRewardQuantityB;
            }
        }
    }

    public override string storeProductName
    {
        get { return _storeProductName; }
    }

    public bool purchaseIsFulfilledInDialog
    {
        get { return false;  }
    }

    public int purchaseAmount
    {
        // Returns the A quantity regardless of hashCoinsTestGroup.
        get { return _hashCoinsRewardQuantityA; }
    }

    public void RewardPlayer(UnityEngine.Purchasing.Product purchasedProduct)
    {
        // Grants rewardQuantity coins tagged with the purchase's transaction ID. It then registers
        // an equal negative offset, whose id is kept until OnPurchaseFulfilled.
        UserData.current.AddCurrency(UserData.Currency.HashCoins, rewardQuantity, true, "In-App Purchase", purchasedProduct.transactionID, "HashCoins Bundle", string.Empty, name, string.Empty, 0, 0, UserData.Content.None);
        _currencyOffsetGroupId = UserData.current.AddCurrencyOffset(UserData.Currency.HashCoins, -(double)rewardQuantity);
    }

    public void OnPurchaseFulfilled()
    {
        UserData.current.ClearCurrencyOffset(_currencyOffsetGroupId);
        _currencyOffsetGroupId = -1;
    }

    public void ShowDialog(UnityEngine.Purchasing.Product purchasedProduct, System.Action<UnityEngine.Purchasing.Product> onComplete)
    {
    }
}

public class StoreHashCoinsList : MonoBehaviour
{
    [SerializeField]
    private Transform _hashCoinsCardContainer;

    private List<StoreHashCoinDisplay> _cards = new List<StoreHashCoinDisplay>();

    public void Setup()
    {
        // The prefab is chosen by each card's runtime type. A card whose type has no prefab is
        // skipped with a warning.
        foreach (HashCoinsCardData card in DataManager.instance.storeConfigurationData.hashCoinsCardList)
        {
            Type cardType = card.GetType();
            GameObject cardDisplayPrefab = DataManager.instance.storeConfigurationData.GetHashCoinCardPrefabForType(cardType);
            if (cardDisplayPrefab != null)
            {
                GameObject cardObject = GameObject.Instantiate(cardDisplayPrefab);
                StoreHashCoinDisplay cardDisplay = cardObject.GetComponent<StoreHashCoinDisplay>();

                // Setup runs before the display is parented, so its labels are filled before it
                // joins the container.
                cardDisplay.Setup(card);
                cardDisplay.transform.SetParent(_hashCoinsCardContainer, false);
                _cards.Add(cardDisplay);
            }
            else
            {
                Debug.LogWarningFormat("Could not find prefab for HashCoinsCardData of type {0}", cardType.Name);
            }
        }
    }

    public void OnScreenEnter()
    {
        foreach (StoreHashCoinDisplay display in _cards)
        {
            display.OnScreenEnter();
        }
    }

    public void Clear()
    {
        while (_hashCoinsCardContainer.childCount > 0)
        {
            GameObject child = _hashCoinsCardContainer.GetChild(0).gameObject;
            // Detaching before Destroy lowers childCount immediately, which lets this loop end,
            // since the destroy itself is deferred.
            child.transform.SetParent(null);
            GameObject.Destroy(child);
        }

        _cards.Clear();
    }
}
