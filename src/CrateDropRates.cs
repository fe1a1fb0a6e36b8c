/*
 * Builds a grouped table of percentage drop chances from a crate's weighted contents, to be
 * iterated as lists of DropRate. The constructor first sums the weight of every entry. It then
 * passes each entry through ProcessWeightedContents, which turns the weight into a percentage of
 * that sum and files it into the group whose first element matches, merging equal entries by
 * adding their chances. Every group therefore holds at least one entry, which CompareDropRates
 * relies on when it reads element zero. The groups are sorted once at the end, and the enumerator
 * yields them in that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Core;
using UnityEngine;

public class CrateDropRates : IEnumerable
{
    public CrateDropRates(List<WeightedCrateContents> contents)
    {
        _dropRates = new List<List<DropRate>>();

        // Sum used as the denominator: weights 1 and 3 give a total of 4, so the chances are 25
        // and 75 percent.
        var totalWeight = 0.0;
        foreach (var weightedCrateContent in contents)
        {
            totalWeight += weightedCrateContent.weight.Evaluate(null, false);
        }
        
        foreach (var weightedCrateContent in contents)
        {
	        ProcessWeightedContents(totalWeight, weightedCrateContent);
        }

        // Sorting runs only after all entries are grouped, so the comparison sees each group's
        // settled first element.
        _dropRates.Sort(CompareDropRates);
    }

    /// <summary>
    /// Classifies a crate item for display. Random card items go by their include flags and fixed
    /// card items by which data they hold, each checked business first, then character, then
    /// costume. Other items go by content type, with cash, hash coins and liquors all mapping to
    /// Currency. Anything unmatched stays Character, including a random card item with no flags
    /// set.
    /// </summary>
    public static CrateDropItemBaseType GetDropItemBaseType(CrateItemDataBase crateItem)
    {
	    var randomCardCrateItemData = crateItem as RandomCardCrateItemData;
	    var cardCrateItemData = crateItem as CardCrateItemData;
	    var baseType = CrateDropItemBaseType.Character;
	    var contentType = crateItem.GetCrateContentType();
	    
	    if (randomCardCrateItemData != null)
	    {
		    if (randomCardCrateItemData.includeBusinessCards)
		    {
			    baseType = CrateDropItemBaseType.BusinessCards;
		    }
		    else if (randomCardCrateItemData.includeCharacterCards)
		    {
			    baseType = CrateDropItemBaseType.CharacterCards;
		    }
		    else if (randomCardCrateItemData.includeCostumeCards)
		    {
			    baseType = CrateDropItemBaseType.CostumeCards;
		    }
	    }
	    else if (cardCrateItemData != null)
	    {
		    if (cardCrateItemData.GetBusinessData())
		    {
			    baseType = CrateDropItemBaseType.BusinessCards;
		    }
		    else if (cardCrateItemData.GetCharacterData())
		    {
			    baseType = CrateDropItemBaseType.CharacterCards;
		    }
		    else if (cardCrateItemData.GetCostumeData())
		    {
			    baseType = CrateDropItemBaseType.CostumeCards;
		    }
	    }
	    else
	    {
		    switch (contentType)
		    {
			    case CrateContentType.Character:
				    baseType = CrateDropItemBaseType.Character;
				    break;
			    case CrateContentType.Costume:
				    baseType = CrateDropItemBaseType.Costume;
				    break;
			    case CrateContentType.Cash:
			    case CrateContentType.HashCoins:
			    case CrateContentType.Liquors:
				    baseType = CrateDropItemBaseType.Currency;
				    break;
		    }
	    }

	    return baseType;
    }

    private int CompareDropRates(List<DropRate> x, List<DropRate> y)
    {
	    /*
	     * Currency < None
	     * None !IsRandomCard < None IsRandomCard
	     * All other groups unchanged
	    */
	    
	    var xx = x[0];
	    var yy = y[0];
	    
	    // Groups with a currency sort ahead of groups without one; when neither has a currency,
	    // random card groups sort after the rest.
	    var hasCurrency = xx.currency != UserData.Currency.None || yy.currency != UserData.Currency.None;

	    int result = 0;
	    if (hasCurrency)
	    {
		    if (xx.currency == yy.currency)
		    {
			    result = 0;
		    }  
		    else
		    {
			    result = xx.currency == UserData.Currency.None ? 1 : -1;
		    }
	    }
	    else
	    {
		    if (xx.IsRandomCard() == yy.IsRandomCard())
		    {
			    result = 0;
		    }
		    else
		    {
			    result = xx.IsRandomCard() ? 1 : -1;
		    }
	    }
	    
	    return result;
    }

    private void ProcessWeightedContents(double totalWeight, WeightedCrateContents weightedCrateContent)
    {
	    var crateItem = weightedCrateContent.item;
	    var progressData = crateItem.GetProgressData();
	    var rarity = crateItem.GetRarity();
	    var itemBaseType = GetDropItemBaseType(crateItem);
	    var currency = crateItem.GetCurrencyType();

	    List<DropRate> existingGroupDropRates = null;
	    var chance = weightedCrateContent.weight.EvaluateWorking(null) / totalWeight * 100;

	    if (progressData is CostumeData costumeData)
	    {
		    // A costume entry is filed under the first permanent character that supports that
		    // costume, so it groups with that character; First throws if no character supports it.
		    progressData = DataManager.instance.allPermanentCharactersData.First(x => x.SupportsCostume(costumeData));
	    }

	    var dropRate = new DropRate(itemBaseType, rarity, progressData, currency)
	    {
		    chance = chance
	    };
	    
	    foreach (var existingGroupDropRate in _dropRates)
	    {
		    var isMatch = false;
		    if (existingGroupDropRate.Count > 0)
		    {
			    var firstDropRate = existingGroupDropRate[0];
			    isMatch = firstDropRate.MatchesGroup(dropRate);
		    }

		    if (isMatch)
		    {
			    existingGroupDropRates = existingGroupDropRate;
			    break;
		    }
	    }

	    if (existingGroupDropRates == null)
	    {
		    existingGroupDropRates = new List<DropRate>();
		    _dropRates.Add(existingGroupDropRates);
	    }

	    // An entry equal to an existing one is merged into it: 10 and 15 percent become a single
	    // 25 percent entry.
	    var existingDropRate = existingGroupDropRates.Find(x => x.Equals(dropRate));

	    if (existingDropRate == null)
	    {
		    existingGroupDropRates.Add(dropRate);
	    }
	    else
	    {
		    existingDropRate.chance += chance;
	    }
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<List<DropRate>> GetEnumerator()
    {
        foreach (var existingGroupDropRates in _dropRates)
        {
            yield return existingGroupDropRates;
        }
    }

    private List<List<DropRate>> _dropRates;
}
