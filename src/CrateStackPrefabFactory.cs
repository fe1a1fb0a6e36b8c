/*
 * Builds a card stack for a crate reward. A second factory makes the card display, which is placed
 * into a newly instantiated stack prefab, and the stack's root GameObject is returned. Both the
 * factory and the prefab are weak asset references whose .asset is read when a card is generated.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.Services.AssetManagement;

[CreateAssetMenu(menuName = "Factories/Crate Card Stack Factory")]
public class CrateStackPrefabFactory : CardFactory<CrateItemDataBase>
{
    #region Inspector Data
    [WeakReference]
    [SerializeField]
    private AssetReferenceCratePrefabFactory _cardFactory;
    
    [WeakReference]
    [SerializeField]
    private AssetReferencePrefab _cardStackPrefab;
    #endregion
    
    public override GameObject GenerateCard(CrateItemDataBase data)
    {
        CardDisplayBase cardDisplay = _cardFactory.asset.GenerateCard<CardDisplayBase>(data);
        // If the inner factory returns no display, no stack is instantiated; the error is logged
        // and null is returned.
        if (cardDisplay)
        {
            CardStack cardStack = Instantiate(_cardStackPrefab.asset).GetComponent<CardStack>();
            cardStack.InsertCard(cardDisplay);
            
            // Only card and shard crate items get a stack count.
            if(CanDisplayStack(data))
            {
                cardStack.RenderStackCount((int)data.generatedQuantity);
            }
            
            return cardStack.gameObject;
        }
        else
        {
            Debug.LogError("Could not generate prefab for provided data: " + data);
            return null;
        }
    }
    
    
    private bool CanDisplayStack(CrateItemDataBase data)
    {
        return data is CardCrateItemData || data is ShardCrateItemData;
    }
}
