/*
 * Defines a crate item that picks one upgrade card at random from the player's purchased
 * businesses, characters and costumes, as enabled by its include flags. Only cards of the item's
 * rarity are candidates. Each card's weight is raised or lowered by the configured below and above
 * weights, depending on how far its upgrade level sits from the average level. GenerateReward
 * stores the chosen CardCrateItemData, and the name, icon, card type and RewardPlayer calls all
 * delegate to it, so they must come after GenerateReward; RewardPlayer then clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Core;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

[CreateAssetMenu(menuName = "Data/Crate Item/Random Card Crate Item Data")]
public class RandomCardCrateItemData : CrateItemDataBase, ICardCrateItem
{
    [SerializeField] private ItemRarity _rarity;
    [SerializeField] private bool _includeBusinessCards;
    [SerializeField] private bool _includeCharacterCards;
    [SerializeField] private bool _includeCostumeCards;

    /// <summary>
    /// Holds the last generated card between GenerateReward and RewardPlayer; being non-serialized,
    /// it is never saved with the asset.
    /// </summary>
    [NonSerialized] private CardCrateItemData _lastGeneratedReward;

    public ItemRarity rarity
    {
        get { return _rarity; }
    }
    
    public bool includeBusinessCards
    {
	    get { return _includeBusinessCards; }
    }

    public bool includeCharacterCards
    {
	    get { return _includeCharacterCards; }
    }
    
    public bool includeCostumeCards
    {
	    get { return _includeCostumeCards; }
    }
    
    public string displayName
    {
	    // Empty until a reward has been generated, and empty again after RewardPlayer clears it.
	    get { return _lastGeneratedReward != null ? _lastGeneratedReward.asset.GetDisplayName() : string.Empty; }
    }

    public override ItemRarity GetRarity()
    {
        return _rarity;
    }

    public override bool IsRarityEqualOrBetter(ItemRarity rarity)
    {
	    return this._rarity >= rarity;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Card;
    }

    /// <summary>
    /// Returns card weights for the upgradeables of the given rarity, or an empty map when none are
    /// passed in. The weighting comes from this item's own rarity, and the target level is averaged
    /// over every upgradeable passed in, not only those of that rarity. ToDictionary throws if two
    /// upgradeables share a data asset.
    /// </summary>
    public Dictionary<IProgressData, double> GetAvailableCards(ItemRarity rarity, IEnumerable<IUpgradeable> upgradeables)
    {
	    if (upgradeables.Count() == 0)
	    {
		    return new Dictionary<IProgressData, double>();
	    }

	    var weighting = DataManager.instance.coreConfigurationData.GetRandomCardWeighting(this._rarity);
	    var targetAverageLevel = (float) upgradeables.Average(x => x.GetUpgradeLevel());

	    return upgradeables
		    .Where(x => x.GetRarity() == rarity)
		    .ToDictionary(x => x.GetDataAsset(), x => (double)GetWeightForUpgradeable(x, weighting, targetAverageLevel));
    }

    /// <summary>
    /// Example: with target 5, both ramp rates 2 and curve degree 2, level 7 gives above (2/2)^2 =
    /// 1 and a weight of baseWeight - aboveWeight. Level 3 gives baseWeight + belowWeight, and
    /// level 5 gives baseWeight. The result can be negative.
    /// </summary>
    private float GetWeightForUpgradeable(IUpgradeable upgradeable, RandomCardWeighting weighting, float targetLevel)
    {
	    var aboveValue = Mathf.Max(upgradeable.GetUpgradeLevel() - targetLevel, 0);
	    aboveValue = Mathf.Pow(aboveValue / weighting.aboveRampRate, weighting.curveDegree);

	    var belowValue = Mathf.Max(targetLevel - upgradeable.GetUpgradeLevel(), 0);
	    belowValue = Mathf.Pow(belowValue / weighting.belowRampRate, weighting.curveDegree);

	    var weight = weighting.baseWeight - (aboveValue * weighting.aboveWeight)  + (belowValue * weighting.belowWeight);
	    return weight;
    }

    public override CrateItemDataBase GenerateReward()
    {
	    var availableCards = new Dictionary<IProgressData, double>();

	    var weighting = DataManager.instance.coreConfigurationData.GetRandomCardWeighting(this._rarity);
	    
	    if (_includeBusinessCards)
	    {
		    var characterCards = GetAvailableCards(_rarity, UserData.current.businesses.Where(x => x.purchased).OfType<IUpgradeable>());
		    // Merging with ToDictionary throws if a data asset appears in more than one enabled
		    // category.
		    availableCards = availableCards.Concat(characterCards).ToDictionary(x => x.Key, x => x.Value);
	    }

	    if (_includeCharacterCards)
	    {
		    var characterCards = GetAvailableCards(_rarity, UserData.current.characters.OfType<IUpgradeable>());
		    availableCards = availableCards.Concat(characterCards).ToDictionary(x => x.Key, x => x.Value);
	    }

	    if (_includeCostumeCards)
	    {
		    var characters = UserData.current.GetCostumesThatCanReceiveCards();
		    var cards = GetAvailableCards(_rarity, characters.OfType<IUpgradeable>());
		    availableCards = availableCards.Concat(cards).ToDictionary(x => x.Key, x => x.Value);
	    }

	    if (availableCards.Count > 0)
	    {
		    //Get the Minimum Value
		    var min = 0.0;
		    // min starts at zero, so it only records negative weights.
		    foreach (var availableCard in availableCards)
		    {
			    if (availableCard.Value < min)min = availableCard.Value;
		    }
		    
		    // Shifts every weight up so the lowest becomes zero: -2, 1 and 3 become 0, 3 and 5.
		    if (min<0)
		    {
			    var cards = availableCards.Keys.ToArray();
			    var offset = Math.Abs(min);
			    
			    for (var i = 0; i < cards.Length; i++)
			    {
				    availableCards[cards[i]] += offset;
			    }
		    }
		    
		    var cardCrateItemData = CreateInstance<CardCrateItemData>();
		    cardCrateItemData.SetRewardQuantityEquations(_rewardQuantityMin, _rewardQuantityMax);
		    
		    //Calculate new previous total
		    var total = availableCards.Values.Cast<double>().Select(weight => (double) weight).Sum();
            
		    // Roulette pick over cumulative weights: with 0, 3 and 5 (total 8), a roll of 4 passes
		    // floors 0 and 3 and stops at 8, choosing the third card.
		    var random = UnityEngine.Random.value * total;
		    double floor = 0;
            
		    foreach ( var availableCard in availableCards )
		    {
			    floor += availableCard.Value;
			    if (floor >= random)
			    {
				    cardCrateItemData.asset = availableCard.Key;
				    _lastGeneratedReward = cardCrateItemData;
				    return cardCrateItemData;
			    }
		    }

		    return null;
	    }

	    // No card of this rarity is available in any enabled category.
	    return null;
    }

    public override void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None)
    {
	    if (_lastGeneratedReward != null)
	    {
		    _lastGeneratedReward.RewardPlayer(quantity, source, subsource, itemType: itemType, itemName: itemName, itemAmount: itemAmount, contentMode: contentMode);
	    }
	    else
	    {
		    Debug.LogError("Tried rewarding player without generating reward! Call GenerateReward() first!");
	    }
	    // Cleared even when nothing was generated, so each payout needs a fresh GenerateReward.
	    _lastGeneratedReward = null;
    }

    public override string GetRewardName()
    {
	    if (_lastGeneratedReward != null)
	    {
		    return _lastGeneratedReward.GetRewardName();
	    }
	    
	    throw new Exception("Tried to get reward name before generating reward");
    }

    public override Sprite GetRewardIcon()
    {
	    if (_lastGeneratedReward != null)
	    {
		    return _lastGeneratedReward.GetRewardIcon();
	    }
	    
	    throw new Exception("Tried to get reward icon before generating reward");
    }

    public override bool CanRewardForEvent()
    {
	    return true;
    }

    #region ICardCrateItem implementation

    public string GetCardType()
    {
	    if (_lastGeneratedReward != null)
	    {
		    return _lastGeneratedReward.asset.GetLegacyCardType();
	    }

	    throw new Exception("Tried getting card type of random card before generating reward or after rewarding player!");
    }

    #endregion

	/// <summary>
	/// No reward effect is played for random cards.
	/// </summary>
	public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
	{
	}
}
