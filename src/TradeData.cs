/*
 * Describes one trade offered by a character: what the player gives up and what they receive. Each
 * side is either a referenced progress asset or a currency, with a quantity. The asset is checked
 * first on each side and the currency is the fallback, both here and in the trading dialog. A
 * referenced object that does not implement IProgressData reads as null, so that side is treated
 * as a currency.
 */
using System;
using SoltaVex.Services.AssetManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Trade/Trade Data")]
public partial class TradeData : ScriptableObject, IProgressData
{
    [SerializeField, WeakReference] protected AssetReferenceCharacterData _tradeCharacterAssetReference;
    [SerializeField] protected bool _removeFromPoolWhenComplete = false;

    [Header("Takes")]
    [SerializeField] protected double _takesQuantity;
    [SerializeField, WeakReference] protected AssetReferenceScriptableObject _takesAssetReference;

    [Header("Gives")]
    [SerializeField] protected double _givesQuantity;
    [SerializeField, WeakReference] protected AssetReferenceScriptableObject _givesAssetReference;

    [SerializeField] protected UserData.Currency _takesCurrency = UserData.Currency.None;
    [SerializeField] protected UserData.Currency _givesCurrency = UserData.Currency.None;

    public virtual CharacterData tradeCharacter => _tradeCharacterAssetReference.asset;
    public bool removeFromPoolWhenComplete => _removeFromPoolWhenComplete;

    public double takesQuantity => _takesQuantity;
    public UserData.Currency takesCurrency => _takesCurrency;
    public virtual IProgressData takesAsset => _takesAssetReference.asset as IProgressData;

    public double givesQuantity => _givesQuantity;
    public UserData.Currency givesCurrency => _givesCurrency;
    public virtual IProgressData givesAsset => _givesAssetReference.asset as IProgressData;

    public override string ToString()
    {
        string takes = GetTakesDescription();
        string gives = GetGivesDescription();
        return $"{nameof(TradeData)} (name: {name}, {takes}, {gives})";
    }

    public string GetTakesDescription()
    {
        string takesNameString;
        // ScriptableObject assets are described by their asset name, and other progress data by
        // its display name; an asset named Crate with quantity 3 gives "Crate(3)".
        if (TakesAsset()) { takesNameString = takesAsset is ScriptableObject obj ? obj.name : takesAsset.GetDisplayName(); }
        else { takesNameString = takesCurrency.ToString(); }

        return $"{takesNameString}({takesQuantity})";
    }
    
    public string GetGivesDescription()
    {
        string givesNameString;
        if (GivesAsset()) { givesNameString = givesAsset is ScriptableObject obj ? obj.name : givesAsset.GetDisplayName(); }
        else { givesNameString = givesCurrency.ToString(); }

        return $"{givesNameString}({givesQuantity})";
    }

    /// <summary>
    /// A currency of None means that side uses no currency. A side can report both a currency and
    /// an asset at once, because the two checks are independent.
    /// </summary>
    public bool TakesCurrency() => takesCurrency != UserData.Currency.None;
    public bool TakesAsset() => takesAsset != null;
    public bool GivesCurrency() => givesCurrency != UserData.Currency.None;
    public bool GivesAsset() => givesAsset != null;
}
