/*
 * Turns a crate reward into a card object. GenerateCard picks a path from the reward's content
 * type. Currency rewards get a currency pile set up with the currency type, the generated quantity
 * and the user's content mode. Shards get a shard card, and every other reward goes by the
 * upgradeable type of its progress data to the character, business or costume prefab. Each path
 * returns null instead of a card when the data is missing or its prefab cannot be instantiated.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;

/// <summary>
/// Builds the card of a crate reward: a currency pile for cash, hash coins and liquor, else the
/// card of the character, business, costume or shard it gives, set up from the reward.
/// </summary>
[CreateAssetMenu(menuName = "Factories/Crate Card Factory")]
public class CratePrefabFactory : CardFactory<CrateItemDataBase>
{
    #region Inspector Data
    [WeakReference]
    [SerializeField]
    private AssetReferencePrefab _currencyCardPrefab;

    [WeakReference]
    [SerializeField]
    private AssetReferencePrefab _characterCardPrefab;

    [WeakReference]
    [SerializeField]
    private AssetReferencePrefab _businessCardPrefab;

    [WeakReference]
    [SerializeField]
    private AssetReferencePrefab _costumeCardPrefab;

    [WeakReference]
    [SerializeField]
    private AssetReferencePrefab _shardCardPrefab;
    #endregion

    public override GameObject GenerateCard(CrateItemDataBase data)
    {
        if (data == null)
        {
            return null;
        }

        switch (data.GetCrateContentType())
        {
            case CrateContentType.Cash:
            case CrateContentType.HashCoins:
            case CrateContentType.Liquors:
                return GenerateCurrencyCard(data);
            case CrateContentType.Shard:
                // A Shard reward that is not a ShardCrateItemData casts to null and yields no
                // card.
                return GenerateShardCard(data as ShardCrateItemData);
            default:
                return GenerateUpgradeableCard(data.GetProgressData());
        }
    }

    private GameObject GenerateCurrencyCard(CrateItemDataBase data)
    {
        GameObject card = InstantiatePrefab(_currencyCardPrefab);
        if (card == null)
        {
            return null;
        }

        CurrencyPileCardDisplay display = card.GetComponent<CurrencyPileCardDisplay>();
        if (display != null)
        {
            display.Setup(data.GetCurrencyType(), data.generatedQuantity, UserData.current.contentMode);
        }
        return card;
    }

    private GameObject GenerateShardCard(ShardCrateItemData data)
    {
        // The data is checked before instantiating, so an unusable reward creates no object.
        GameObject card = data != null ? InstantiatePrefab(_shardCardPrefab) : null;
        if (card == null)
        {
            return null;
        }

        ShardCardDisplay display = card.GetComponent<ShardCardDisplay>();
        if (display != null)
        {
            // Shard cards always show a progress bar.
            display.Setup(data.shardData, CardProgressDisplayMode.PROGRESS_BAR);
        }
        return card;
    }

    private GameObject GenerateUpgradeableCard(IProgressData progressData)
    {
        if (progressData == null)
        {
            return null;
        }

        AssetReferencePrefab prefab;
        switch (progressData.GetAssociatedUpgradeableType())
        {
            case UpgradeableType.Character:
                prefab = _characterCardPrefab;
                break;
            case UpgradeableType.Business:
                prefab = _businessCardPrefab;
                break;
            case UpgradeableType.Costume:
                prefab = _costumeCardPrefab;
                break;
            default:
                // Upgradeable types other than these three have no card.
                return null;
        }

        GameObject card = InstantiatePrefab(prefab);
        if (card == null)
        {
            return null;
        }

        // Upgradeable cards get the progress-bar mode; a prefab whose display only implements
        // ICardDisplay is set up with the data alone.
        UpgradableCardDisplay display = card.GetComponent<UpgradableCardDisplay>();
        if (display != null)
        {
            display.Setup(progressData, CardProgressDisplayMode.PROGRESS_BAR);
        }
        else
        {
            ICardDisplay cardDisplay = card.GetComponent<ICardDisplay>();
            if (cardDisplay != null)
            {
                cardDisplay.Setup(progressData);
            }
        }
        return card;
    }

    private static GameObject InstantiatePrefab(AssetReferencePrefab prefab)
    {
        // Returns null when either the reference or its asset is null, so callers get null instead
        // of an exception.
        GameObject asset = prefab != null ? prefab.asset : null;
        return asset != null ? Object.Instantiate(asset) : null;
    }
}
