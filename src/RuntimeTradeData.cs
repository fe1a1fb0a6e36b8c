/*
 * Builds TradeData objects in memory at run time instead of loading them from assets. Four public
 * Create overloads each cover one pairing of what the trade takes and gives: currency for
 * currency, asset for currency, asset for asset, and currency for asset. Every overload forwards
 * to one private Create, which sets all fields. For each side, that private Create receives either
 * a currency with a null asset, or Currency.None with an asset. The character and both assets have
 * no setters, so they stay fixed once Create returns.
 */
using UnityEngine;

public class RuntimeTradeData : TradeData
{
    /// <summary>
    /// Backs the overridden tradeCharacter and is assigned only in the private Create.
    /// </summary>
    private CharacterData _tradeCharacter;
    /// <summary>
    /// Stays null when the trade takes a currency instead of an asset.
    /// </summary>
    private IProgressData _takesAsset;
    private IProgressData _givesAsset;

    /// <summary>
    ///   The character that is offering this trade.
    /// </summary>
    public override CharacterData tradeCharacter
    {
        get
        {
            return _tradeCharacter;
        }
    }

    /// <summary>
    ///   The asset that is requested by the character.
    /// </summary>
    public override IProgressData takesAsset
    {
        get
        {
            return _takesAsset;
        }
    }

    /// <summary>
    ///   The asset that is offered by the character.
    /// </summary>
    public override IProgressData givesAsset
    {
        get
        {
            return _givesAsset;
        }
    }

    /// <summary>
    /// Currency for currency, so both asset slots are passed as null.
    /// </summary>
    public static TradeData Create(CharacterData characterOfferingTrade, bool removeFromPoolWhenComplete, double takesQuantity, UserData.Currency takesCurrency, double givesQuantity, UserData.Currency givesCurrency)
    {
        return Create(characterOfferingTrade, removeFromPoolWhenComplete, takesQuantity, takesCurrency, null, givesQuantity, givesCurrency, null);
    }

    /// <summary>
    /// Asset for currency, so the takes currency is forced to Currency.None.
    /// </summary>
    public static TradeData Create(CharacterData characterOfferingTrade, bool removeFromPoolWhenComplete, double takesQuantity, IProgressData takesAsset, double givesQuantity, UserData.Currency givesCurrency)
    {
        return Create(characterOfferingTrade, removeFromPoolWhenComplete, takesQuantity, UserData.Currency.None, takesAsset, givesQuantity, givesCurrency, null);
    }

    /// <summary>
    /// Asset for asset, so both currencies are Currency.None.
    /// </summary>
    public static TradeData Create(CharacterData characterOfferingTrade, bool removeFromPoolWhenComplete, double takesQuantity, IProgressData takesAsset, double givesQuantity, IProgressData givesAsset)
    {
        return Create(characterOfferingTrade, removeFromPoolWhenComplete, takesQuantity, UserData.Currency.None, takesAsset, givesQuantity, UserData.Currency.None, givesAsset);
    }

    /// <summary>
    /// Currency for asset, so the takes asset is null and the gives currency is None.
    /// </summary>
    public static TradeData Create(CharacterData characterOfferingTrade, bool removeFromPoolWhenComplete, double takesQuantity, UserData.Currency takesCurrency, double givesQuantity, IProgressData givesAsset)
    {
        return Create(characterOfferingTrade, removeFromPoolWhenComplete, takesQuantity, takesCurrency, null, givesQuantity, UserData.Currency.None, givesAsset);
    }

    private static TradeData Create(CharacterData characterOfferingTrade, bool removeFromPoolWhenComplete, double takesQuantity, UserData.Currency takesCurrency, IProgressData takesAsset, double givesQuantity, UserData.Currency givesCurrency, IProgressData givesAsset)
    {
        // ScriptableObjects must be made with CreateInstance rather than new; the result exists
        // only in memory.
        RuntimeTradeData runtimeTradeData = CreateInstance<RuntimeTradeData>();
        runtimeTradeData._tradeCharacter = characterOfferingTrade;
        runtimeTradeData._removeFromPoolWhenComplete = removeFromPoolWhenComplete;
        runtimeTradeData._takesQuantity = takesQuantity;
        runtimeTradeData._takesCurrency = takesCurrency;
        runtimeTradeData._takesAsset = takesAsset;
        runtimeTradeData._givesQuantity = givesQuantity;
        runtimeTradeData._givesCurrency = givesCurrency;
        runtimeTradeData._givesAsset = givesAsset;
        return runtimeTradeData;
    }
}
