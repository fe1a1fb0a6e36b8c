/*
 * Turns crate items the player already owns into card rewards. An unlocked character or costume
 * becomes a card with a count from the matching fallback equation. Shards for an unlocked
 * character become cards, with a count derived from the rolled shard amount. Any other item, or
 * any item not yet unlocked, is returned unchanged. Every result gets a fresh quantity roll, so
 * its generatedQuantity is set.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Crate Item/Fallbacks/CrateItemFallbackGenerator")]
public class CrateItemFallbackGenerator : ScriptableObject
{
    [SerializeField]
    [EconomyDisplay("characterCardCountFallback")]
    private EconomyEquation _characterCardCountFallback;
    [SerializeField]
    [EconomyDisplay("costumeCardCountFallback")]
    private EconomyEquation _costumeCardCountFallback;
    [SerializeField]
    [EconomyDisplay("shardCardCountFallback")]
    private EconomyEquation _shardCardCountFallback;

    /// <summary>
    /// Picks the overload by runtime type. An unmatched type falls through as the original item.
    /// </summary>
    public CrateItemDataBase GenerateFallback(CrateItemDataBase source, UserProgressData userProgressData)
    {
        var crateData = source;

        if (source is CharacterCrateItemData)
        {
            crateData = GenerateFallback(source as CharacterCrateItemData, userProgressData);
        }
        else if (source is CostumeCrateItemData)
        {
            crateData = GenerateFallback(source as CostumeCrateItemData, userProgressData);
        }
        else if (source is ShardCrateItemData)
        {
            crateData = GenerateFallback(source as ShardCrateItemData, userProgressData);
        }

        // Rolls the quantity on whichever item is returned, whether converted or not.
        crateData.GetRewardItemQuantity();

        return crateData;
    }

    private CrateItemDataBase GenerateFallback(CharacterCrateItemData characterCrateItemData, UserProgressData userProgressData)
    {
        CrateItemDataBase crateData = characterCrateItemData;

        var hasUnlockedCharacter = userProgressData.HasUnlockedCharacter(characterCrateItemData.characterData);
        if (hasUnlockedCharacter)
        {
            // A new card asset is created on each call, not cached.
            var cardCrateData = ScriptableObject.CreateInstance<CardCrateItemData>();
            cardCrateData.asset = characterCrateItemData.characterData;

            // The same equation is used as both min and max, so the card count is that equation's
            // value.
            cardCrateData.SetRewardQuantityEquations(_characterCardCountFallback, _characterCardCountFallback);

            crateData = cardCrateData;
        }

        return crateData;
    }

    private CrateItemDataBase GenerateFallback(CostumeCrateItemData costumeCrateItemData, UserProgressData userProgressData)
    {
        CrateItemDataBase crateData = costumeCrateItemData;

        var hasUnlockedCostume = userProgressData.HasUnlockedCostume(costumeCrateItemData.costumeData);
        if (hasUnlockedCostume)
        {
            var cardCrateData = ScriptableObject.CreateInstance<CardCrateItemData>();
            cardCrateData.asset = costumeCrateItemData.costumeData;

            cardCrateData.SetRewardQuantityEquations(_costumeCardCountFallback, _costumeCardCountFallback);

            crateData = cardCrateData;
        }

        return crateData;
    }

    private CrateItemDataBase GenerateFallback(ShardCrateItemData shardCrateItemData, UserProgressData userProgressData)
    {
        CrateItemDataBase crateData = shardCrateItemData;

        // For shards, the quantity is rolled first, because the card count depends on the actual
        // shard amount.
        var hasUnlockedCharacter = userProgressData.HasUnlockedCharacter(shardCrateItemData.shardData.characterUnlockData.characterData);
        if (hasUnlockedCharacter)
        {
            var shardsReward = shardCrateItemData.GenerateReward();

            var shardRewardQuantity = shardsReward.generatedQuantity;
            var shardRewardQuantityToCharacterCardEquationValue = _shardCardCountFallback.Evaluate();
            var shardFallbackAmount = GetShardFallbackAmount(shardRewardQuantity, shardRewardQuantityToCharacterCardEquationValue);

            var fallbackEquationValue = shardFallbackAmount.ToString();
            // The equation is a constant holding the card count. Its name records the source item,
            // the shard amount and the card count.
            var equationName = $"{shardCrateItemData.name}_{shardRewardQuantity}x_Shards_Converted_To_{fallbackEquationValue}x_Cards";

            var rewardEquation = EconomyEquation.Create(equationName, fallbackEquationValue);

            var cardCrateData = ScriptableObject.CreateInstance<CardCrateItemData>();
            cardCrateData.asset = shardCrateItemData.shardData.characterUnlockData.characterData;

            cardCrateData.SetRewardQuantityEquations(rewardEquation, rewardEquation);

            crateData = cardCrateData;
        }

        return crateData;
    }

    /// <summary>
    /// Rounds up. For example, 25 shards at 10 per card gives 2.5, which becomes 3 cards. With a
    /// divisor of zero, double division gives infinity for a positive amount and NaN for zero.
    /// </summary>
    public static double GetShardFallbackAmount(double shardRewardQuantity, double shardRewardQuantityPerCharacterCard)
    {
        return Math.Ceiling(shardRewardQuantity / shardRewardQuantityPerCharacterCard);
    }
}
