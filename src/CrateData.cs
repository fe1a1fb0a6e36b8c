/*
 * A Unity asset that defines one loot crate: its name, type, a pool of weighted items, a cash
 * range, how many item picks it gives, a rarity guarantee and its chest art. Each roll first runs
 * GetValidContents, which copies the authored pool and keeps only entries the type-specific checks
 * accept. GetCrateWeightedContents then draws entries by weight without replacement, allowing at
 * most one character and one costume. GetCrateContents instead takes the first valid entries in
 * authored order. Both put a cash item first when a cash roll comes out positive. The remaining
 * methods read the pool for display: weight-sorted character or business lists and maximum reward
 * counts, with unlock state read from UserData.current and DataManager.instance.
 */
using SoltaVex.Services.Localization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

/// <summary>
/// Adds a "Data/Crate Data" entry to Unity's Assets &gt; Create menu so designers can author crates
/// as assets.
/// </summary>
[CreateAssetMenu(menuName="Data/Crate Data")]
public class CrateData : ScriptableObject
{
    [SerializeField]
    LocalizableString _displayName;
    
    [SerializeField]
    CrateType _crateType;
   
    /// <summary>
    /// The authored pool; each entry pairs an item with a weight equation. Rolls work on a filtered
    /// copy of this list, so removing picked entries never changes the asset.
    /// </summary>
    [SerializeField]
    List<WeightedCrateContents> _contents;
    
    /// <summary>
    /// Either cash equation may be left null; GetCrateRewardCash then treats the missing bound as
    /// 0.
    /// </summary>
    [EconomyDisplay("crateMinimumCashReward")]
    [SerializeField]
    EconomyEquation _minimumCashReward;
    
    [EconomyDisplay("crateMaximumCashReward")]
    [SerializeField]
    EconomyEquation _maximumCashReward;
    
    /// <summary>
    /// Number of item picks per roll, not counting the separate cash item. It also caps how many
    /// entries GetMaxLiquor and GetMaxCards add together.
    /// </summary>
    [SerializeField]
    int _numberOfRewards;

    /// <summary>
    /// Applies only to the first _numberOfGuaranteedRarityRewards picks, which draw from entries
    /// whose rarity is equal to or better than this value.
    /// </summary>
    [SerializeField]
    ItemRarity _guaranteedRarity;

    [SerializeField]
    int _numberOfGuaranteedRarityRewards;

    [SerializeField]
    CrateDialog.ChestArt _chestArt;

    /// <summary>
    /// Applies the same validity filter as a real roll, so the rates cover only entries that could
    /// drop for the current user unless ignoreUnlockFiltering is set.
    /// </summary>
    public static CrateDropRates GenerateCrateDropRates(CrateData crateData, bool ignoreUnlockFiltering)
    {
        List<WeightedCrateContents> generatedContent = crateData.GetValidContents(ignoreUnlockFiltering);

        return new CrateDropRates(generatedContent);
    }
    
    /// <summary>
    /// Skips GetValidContents entirely, so the caller's list is used exactly as given.
    /// </summary>
    public static CrateDropRates GenerateCrateDropRates(List<WeightedCrateContents> contents)
    {
        return new CrateDropRates(contents);
    }

    public string displayName
    {
        // Resolved through the localization service on every read, so the text follows the current
        // language.
        get { return _displayName.GetLocalized(); }
    }

    public CrateType crateType
    {
        get { return _crateType; }
    }

    public List<WeightedCrateContents> contents
    {
        get { return _contents; }
    }

    public EconomyEquation minimumCashReward
    {
        get { return _minimumCashReward; }
    }

    public EconomyEquation maximumCashReward
    {
        get { return _maximumCashReward; }
    }

    public int numberOfRewards
    {
        get { return _numberOfRewards; }
    }

    public ItemRarity guaranteedRarity
    {
        get { return _guaranteedRarity; }
    }

    public int numberOfGuaranteedRarityRewards
    {
        get { return _numberOfGuaranteedRarityRewards; }
    }

    public CrateDialog.ChestArt chestArt
    {
        get { return _chestArt; }
    }

    /// <summary>
    /// Returns 0 when either equation is null or the maximum evaluates to 0. Otherwise it
    /// interpolates uniformly from min toward max; for example, min 100, max 300 and Random.value
    /// 0.25 give 150. Unlike GetCrateRewardCash, it has no max-below-min check, so such a range
    /// yields a value between max and min.
    /// </summary>
    public double GenerateCashReward()
    {
        if (_minimumCashReward == null || _maximumCashReward == null || _maximumCashReward.Evaluate() == 0)
            return 0;

        return (Random.value * (_maximumCashReward.Evaluate() - _minimumCashReward.Evaluate()) + _minimumCashReward.Evaluate());
    }

    /// <summary>
    /// Main weighted roll. It returns items whose quantities are not yet generated; GetRewardItems
    /// turns them into actual rewards. Any failure during the draw returns an empty list,
    /// discarding the cash item and every item already picked.
    /// </summary>
    public List<CrateItemDataBase> GetCrateWeightedContents(bool ignoreUnlockFiltering = false)
    {
        List<WeightedCrateContents> tempCrateContents = GetValidContents(ignoreUnlockFiltering);

        // Passes when there are at least _numberOfRewards valid entries, or when a positive cash
        // maximum lets the crate still give something.
        if (!IsCrateContentsCorrect(tempCrateContents))
        {
            Debug.LogErrorFormat("Not enough items in the crate contents. Should have at least {0}", _numberOfRewards.ToString());
            return new List<CrateItemDataBase>();
        }

        // A chosen character and a chosen costume are kept aside rather than added at once, so
        // they end up at the end of the result.
        WeightedCrateContents weightedCrateItem;
        List<CrateItemDataBase> result = new List<CrateItemDataBase>();
        CrateItemDataBase newCharacter = null;
        CrateItemDataBase newCostume = null;

        // This amount only decides whether a cash item exists. The item itself receives the min
        // and max equations, so its real quantity is rolled again later.
        double rewardCash = GetCrateRewardCash();
        if (rewardCash > 0)
        {
            CashCrateItemData cashItem = ScriptableObject.CreateInstance<CashCrateItemData>();
            cashItem.SetRewardQuantityEquations(_minimumCashReward, _maximumCashReward);

            result.Add(cashItem);            
        }

        // Each pass draws one entry and removes it from tempCrateContents, so no entry can be
        // picked twice in one crate.
        for (int i = 0; i < _numberOfRewards; i++)
        {
            // The pool can run out early, either because IsCrateContentsCorrect passed on cash
            // alone or because picking a character or costume removed all others of that kind.
            if (tempCrateContents.Count == 0)
                break;
            
            // Example: 3 rewards with 1 guaranteed means pick 0 comes from the rarity-filtered
            // pool, and picks 1 and 2 come from whatever remains.
            if (_numberOfGuaranteedRarityRewards > 0 && i < _numberOfGuaranteedRarityRewards)
            {
                weightedCrateItem = GetCrateItemDataOfRarity(tempCrateContents, _guaranteedRarity);
                if (weightedCrateItem != null)
                {
                    UpdateTempCrateContentLists(weightedCrateItem, ref tempCrateContents, ref result, ref newCharacter, ref newCostume);
                }
                else
                {
                    // A missing item of the guaranteed rarity fails the whole roll rather than
                    // falling back to an ordinary pick.
                    Debug.LogErrorFormat("No item of guaranteed rarity \"{0}\" or better exists in the crate contents.", _guaranteedRarity.ToString());
                    return new List<CrateItemDataBase>();
                }
            }
            else
            {
                // GetCrateItemData returns null only for an empty list or one whose weights are
                // all null.
                weightedCrateItem = GetCrateItemData(tempCrateContents);

                if (weightedCrateItem != null)
                {
                    UpdateTempCrateContentLists(weightedCrateItem, ref tempCrateContents, ref result, ref newCharacter, ref newCostume);
                }
                else
                {
                    Debug.LogError("No items exist in the crate contents.");
                    return new List<CrateItemDataBase>();
                }
            }
        }

        // The costume is added before the character, so when both were picked the character is the
        // last element.
        if (newCostume != null)
        {
            result.Add(newCostume);
        }
        if (newCharacter != null)
        {
            result.Add(newCharacter);
        }

        return result;
    }    

    /// <summary>
    /// Deterministic roll that ignores weights: it takes the first _numberOfRewards valid entries
    /// in authored order. Only random card and random costume placeholders are resolved through
    /// GenerateReward; every other item is added as is.
    /// </summary>
    public List<CrateItemDataBase> GetCrateContents(bool ignoreUnlockFiltering = false)
    {
        List<WeightedCrateContents> tempCrateContents = GetValidContents(ignoreUnlockFiltering);

        if (!IsCrateContentsCorrect(tempCrateContents))
        {
            Debug.LogErrorFormat("Not enough items in the crate contents. Should have at least {0}", _numberOfRewards.ToString());
            return new List<CrateItemDataBase>();
        }

        List<CrateItemDataBase> result = new List<CrateItemDataBase>();
        CrateItemDataBase weightedCrateItem = null;

        double rewardCash = GetCrateRewardCash();

        if (rewardCash > 0)
        {
            CashCrateItemData cashItem = ScriptableObject.CreateInstance<CashCrateItemData>();
            cashItem.SetRewardQuantityEquations(_minimumCashReward, _maximumCashReward);

            result.Add(cashItem);
        }

        for (int i = 0; i < _numberOfRewards; i++)
        {
            // With fewer valid entries than _numberOfRewards, the result holds every valid entry
            // plus any cash item.
            if (i >= tempCrateContents.Count)
                break;

            weightedCrateItem = tempCrateContents[i].item;

            if (weightedCrateItem is RandomCardCrateItemData || weightedCrateItem is RandomCostumeCrateItemData)
            {
                result.Add(weightedCrateItem.GenerateReward());
            }
            else
            {
                result.Add(weightedCrateItem);
            }
        }

        return result;
    }

    /// <summary>
    /// Each entry is tested against the type checks in order, and the first check that accepts it
    /// keeps it. Cash, HashCoins and Liquors entries are kept by content type alone. An entry
    /// matching no check is dropped. ignoreUnlockFiltering affects only the specific card and
    /// random card checks.
    /// </summary>
    public List<WeightedCrateContents> GetValidContents(bool ignoreUnlockFiltering = false)
    {
        List<WeightedCrateContents> tempCrateContents = new List<WeightedCrateContents>();

        // Loops over a copy of the list. The entries themselves are the same objects, so callers
        // that remove from the returned list leave _contents intact.
        List<WeightedCrateContents> contentList = _contents.ToList();

        for (int i = 0; i < contentList.Count; i++)
        {
            if (IsValidCardCrateItemData(contentList[i].item, ignoreUnlockFiltering))
            {
                tempCrateContents.Add(contentList[i]);
            }
            else if (IsValidCharacterCrateItemData(contentList[i].item))
            {
                tempCrateContents.Add(contentList[i]);
            }
            else if (IsValidCostumeCrateItemData(contentList[i].item))
            {
                tempCrateContents.Add(contentList[i]);
            }
            else if (IsValidShardCrateItemData(contentList[i].item))
            {
                tempCrateContents.Add(contentList[i]);
            }
            else if (IsValidRandomCharacterCrateItemData(contentList[i].item))
            {
                tempCrateContents.Add(contentList[i]);
            }
            else if (IsValidRandomCostumeCrateItemData(contentList[i].item))
            {
                tempCrateContents.Add(contentList[i]);
            }
            else if (IsValidRandomCardCrateItemData(contentList[i].item, ignoreUnlockFiltering))
            {
                tempCrateContents.Add(contentList[i]);
            }
            else if (contentList[i].item.GetCrateContentType() == CrateContentType.Cash ||
                     contentList[i].item.GetCrateContentType() == CrateContentType.HashCoins ||
                     contentList[i].item.GetCrateContentType() == CrateContentType.Liquors)
            {
                tempCrateContents.Add(contentList[i]);
            }
        }

        return tempCrateContents;
    }    

    /// <summary>
    /// Records one pick. A character (specific or random) removes every remaining character entry
    /// and becomes newCharacter; a costume does the same for costumes and becomes newCostume. Any
    /// other item goes straight into result. This is what limits a crate to at most one character
    /// and one costume.
    /// </summary>
    private void UpdateTempCrateContentLists(WeightedCrateContents weightedCrateItem, ref List<WeightedCrateContents> tempContents, ref List<CrateItemDataBase> result, 
                                                                                      ref CrateItemDataBase newCharacter, ref CrateItemDataBase newCostume)
    {
        // Removing the picked entry first keeps the next weighted draw from selecting it again.
        tempContents.Remove(weightedCrateItem);

        CharacterCrateItemData character = weightedCrateItem.item as CharacterCrateItemData;
        RandomCharacterCrateItemData randCharacter = weightedCrateItem.item as RandomCharacterCrateItemData;

        if (character != null || randCharacter != null)
        {
            // remove remaining character rewards
            tempContents = RemoveAllCharactersInList(tempContents);

            newCharacter = weightedCrateItem.item;
        }
        else
        {
            CostumeCrateItemData costume = weightedCrateItem.item as CostumeCrateItemData;
            RandomCostumeCrateItemData randCostume = weightedCrateItem.item as RandomCostumeCrateItemData;

            if (costume != null || randCostume != null)
            {
                // remove remaining costume rewards
                tempContents = RemoveAllCostumesInList(tempContents);

                newCostume = weightedCrateItem.item;
            }
            else
            {
                result.Add(weightedCrateItem.item);
            }
        }
    }

    /// <summary>
    /// Example: 3 rewards, 2 valid entries and a maximum cash that evaluates to 50 gives true; the
    /// roll then yields 2 items plus cash. The same shortfall with a null or zero maximum gives
    /// false.
    /// </summary>
    public bool IsCrateContentsCorrect(List<WeightedCrateContents> contents)
    {
        if (contents.Count < _numberOfRewards && (maximumCashReward == null || maximumCashReward.Evaluate() <= 0))
            return false;
        
        return true;
    }

    /// <summary>
    /// Uses the same filter as the rolls, so a true result means the roll methods will not fail
    /// this count check.
    /// </summary>
    public bool CanGiveCrate(bool ignoreUnlockFiltering = false)
    {
        List<WeightedCrateContents> contents = GetValidContents(ignoreUnlockFiltering);

        return IsCrateContentsCorrect(contents);
    }

    /// <summary>
    /// A null equation counts as 0. A maximum below the minimum gives 0, and so does min 0 with max
    /// 0. For example, min 10 and max 50 with Random.value 0.5 give 30. A positive result is what
    /// makes the roll methods add a cash item.
    /// </summary>
    public double GetCrateRewardCash()
    {
        double rewardCashMin = 0;
        double rewardCashMax = 0;

        if (null != _minimumCashReward)
            rewardCashMin = _minimumCashReward.Evaluate();

        if (null != _maximumCashReward)
            rewardCashMax = _maximumCashReward.Evaluate();

        double rewardCash;

        if (rewardCashMax < rewardCashMin)
        {
            rewardCash = 0;
        }
        else
        {
            rewardCash = Random.value * (rewardCashMax - rewardCashMin) + rewardCashMin;
        }

        return rewardCash;
    }

    /// <summary>
    /// Produces exactly one generated reward per input item, in the same order, and leaves the
    /// input list unchanged.
    /// </summary>
    public List<CrateItemDataBase> GetRewardItems(List<CrateItemDataBase> crateItems)
    {
        List<CrateItemDataBase> result = new List<CrateItemDataBase>();

        for (int i = 0; i < crateItems.Count; i ++)
        {
            CrateItemDataBase reward = crateItems[i].GenerateReward();
            result.Add(reward);
        }
        
        return result;
    }

    /// <summary>
    /// Combines similar items that should not be duplicated within a crate.
    /// Card, liquor and hashcoin quantities are summed as whole numbers.
    /// i.e. A crate has 10 potential card rewards. 3 could have been selected.
    /// This would set the quantity of the card reward to 3 and remove 2 of those card rewards.
    /// i.e. A crate has 10 potential hashcoin rewards. 5 were selected. Combine them to have a lesser quantity of rewards.
    /// </summary>
    public static void CombineDuplicateRewardItems(List<CrateItemDataBase> items)
    {
        // Later duplicates are merged into the earliest matching item, which is changed in place,
        // and the list itself shrinks. For card, liquor and hashcoin items each quantity is cut to
        // a whole number before adding, so 2.7 and 1.6 give 3. Other types add the raw values.
        for (int i = 0; i < items.Count; i ++)
        {
            CrateItemDataBase checkItem = items[i];
            for (int j = i + 1; j < items.Count; j ++)
            {
                if (checkItem.GetRewardName() == items[j].GetRewardName() && 
                    checkItem.GetCrateContentType() == items[j].GetCrateContentType()
                   )
                {
                    if (checkItem.GetCrateContentType() == CrateContentType.Card ||
                        checkItem.GetCrateContentType() == CrateContentType.Liquors ||
                        checkItem.GetCrateContentType() == CrateContentType.HashCoins)
                    {
                        // Each quantity is truncated separately, not the sum, so fractional parts
                        // are lost before adding.
                        checkItem.generatedQuantity = (int)checkItem.generatedQuantity + (int)items[j].generatedQuantity;
                    }
                    else
                    {
                        checkItem.generatedQuantity = checkItem.generatedQuantity + items[j].generatedQuantity;
                    }

                    items.RemoveAt(j);
                    // RemoveAt shifts the next item into index j, so stepping back keeps that item
                    // from being skipped.
                    j--;
                }
            }
        }
    }

    /// <summary>
    /// Counts from startIndex to the end of the list, so refItem itself is included when it sits in
    /// that range. Only card, liquor and hashcoin matches add to the count, each truncated to an
    /// int; matches of other types add nothing.
    /// </summary>
    public static int GetRemainingDuplicateCount(List<CrateItemDataBase> items, CrateItemDataBase refItem, int startIndex)
    {
        int result = 0;
        for (int i = startIndex; i < items.Count; i ++)
        {
            CrateItemDataBase checkItem = items[i];
            if (checkItem.GetRewardName() == refItem.GetRewardName() && 
                    checkItem.GetCrateContentType() == refItem.GetCrateContentType()
                   )
            {
                if (checkItem.GetCrateContentType() == CrateContentType.Card ||
                    checkItem.GetCrateContentType() == CrateContentType.Liquors ||
                    checkItem.GetCrateContentType() == CrateContentType.HashCoins)
                {
                    result += (int)checkItem.generatedQuantity;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Reads the raw _contents without the validity filter. It keeps card entries tied to a
    /// character that are unlocked, or all of them when ignoreIsUnlocked is set, with positive
    /// weight only.
    /// </summary>
    public IList<KeyValuePair<CharacterData, double>> GetSpecificCharacterCards(bool ignoreIsUnlocked)
    {
        List<KeyValuePair<CharacterData, double>> results = new List<KeyValuePair<CharacterData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            CardCrateItemData card = weightedContent.item as CardCrateItemData;
            
            if (card != null)
            {
                CharacterData characterData = card.GetCharacterData();
                
                if (characterData != null)
                {
                    bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, characterData);
                    
                    if (isUnlocked || ignoreIsUnlocked)
                    {
                        double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                        if (weight > 0)
                        {
                            results.Add(new KeyValuePair<CharacterData, double>(characterData, weight));
                        }
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        return results;
    }
    
    /// <summary>
    /// Finds each card's business by reference identity against every business asset. Zero-weight
    /// entries are kept here, unlike in the character card list.
    /// </summary>
    public IList<KeyValuePair<BusinessData, double>> GetSpecificBusinessCardsByRarity(ItemRarity rarity, bool ignoreIsUnlocked)
    {
        List<KeyValuePair<BusinessData, double>> results = new List<KeyValuePair<BusinessData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            CardCrateItemData card = weightedContent.item as CardCrateItemData;
            
            if (card != null)
            {
                foreach (BusinessData businessData in DataManager.instance.allBusinessDatas)
                {
                    if (object.ReferenceEquals(card.asset, businessData))
                    {
                        bool ofRarity = businessData.businessRarity == rarity;
                        bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Business, businessData);

                        if (ofRarity)
                        {
                            if (isUnlocked || ignoreIsUnlocked)
                            {
                                double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                                results.Add(new KeyValuePair<BusinessData, double>(businessData, weight));
                            }
                        }
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<BusinessData, double> a, KeyValuePair<BusinessData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        return results;
    }
    
    /// <summary>
    /// Same matching as the rarity version, but with no rarity filter and no way to include locked
    /// businesses.
    /// </summary>
    public IList<KeyValuePair<BusinessData, double>> GetSpecificBusinessCards()
    {
        List<KeyValuePair<BusinessData, double>> results = new List<KeyValuePair<BusinessData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            CardCrateItemData card = weightedContent.item as CardCrateItemData;
            
            if (card != null)
            {
                foreach (BusinessData businessData in DataManager.instance.allBusinessDatas)
                {
                    if (object.ReferenceEquals(card.asset, businessData))
                    {
                        bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Business, businessData);

                        if (isUnlocked)
                        {
                            double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                            results.Add(new KeyValuePair<BusinessData, double>(businessData, weight));
                        }
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<BusinessData, double> a, KeyValuePair<BusinessData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        return results;
    }



    /// <summary>
    /// Adds the summed maxima of specific and random card entries; neither sum is capped by
    /// _numberOfRewards.
    /// </summary>
    public double GetMaximumCardRewardCount()
    {
        return GetMaximumItemRewardCount<CardCrateItemData>()
                + GetMaximumItemRewardCount<RandomCardCrateItemData>();
    }

    public double GetMaximumLiquorRewardCount()
    {
        return GetMaximumItemRewardCount<LiquorsCrateItemData>();
    }

    /// <summary>
    /// Collects the maximum quantity of each positive-weight liquor entry, rounded to the nearest
    /// whole number by adding 0.5 and truncating. Timed liquor entries use their displayed maximum
    /// instead. The list is sorted from largest to smallest and only the top numberOfRewards are
    /// added. Example: maxima 5, 3 and 8 with 2 rewards give 8 + 5 = 13.
    /// </summary>
    public int GetMaxLiquor()
    {
        // This works for the crates that can give more than one liquor from 1 item
        // Using the list of the external crates this works good enough and faster without the refactoring
        int result = 0;
        if(contents != null)
        {
            CrateItemDataBase weightedContent;
            List<int> max = new List<int>();
            for (int i = 0; i < contents.Count; i++)
            {
                if (null != contents[i].weight && contents[i].weight.Evaluate() > 0)
                {
                    weightedContent = contents[i].item;

                    if (weightedContent.GetCrateContentType() == CrateContentType.Liquors)
                    {
                        LiquorsTimedCrateItemData liquorsTimedCrateItemData = weightedContent as LiquorsTimedCrateItemData;
                        if (liquorsTimedCrateItemData == null)
                            max.Add( (int)(weightedContent.GetMaxRewardQuantity() + 0.5));
                        else
                            max.Add((int)(liquorsTimedCrateItemData.GetDisplayedMax() + 0.5));
                    }
                }
            }

            if(max.Count > 1)
                max.Sort((a, b) => b.CompareTo(a));

            // Caps the sum at numberOfRewards because one roll can pick at most that many entries.
            int loop = max.Count;
            if(loop > numberOfRewards)
                loop = numberOfRewards;

            for(int i = 0; i < loop; i ++)
                result += max[i];
        }
        return result;
    }

    /// <summary>
    /// Same top-N sum as GetMaxLiquor, restricted to card entries. It has no timed-item case and,
    /// like GetMaxLiquor, skips the validity filter.
    /// </summary>
    public int GetMaxCards()
    {
        // This works for the crates that can give more than one card from 1 item
        // Using the list of the external crates this works good enough and faster without the refactoring
        int result = 0;
        if(contents != null)
        {
            CrateItemDataBase weightedContent;
            List<int> max = new List<int>();
            for (int i = 0; i < contents.Count; i++)
            {
                if (null != contents[i].weight && contents[i].weight.Evaluate() > 0)
                {
                    weightedContent = contents[i].item;

                    if (weightedContent.GetCrateContentType() == CrateContentType.Card)
                    {
                        max.Add( (int)(weightedContent.GetMaxRewardQuantity() + 0.5));
                    }
                }
            }

            if(max.Count > 1)
                max.Sort((a, b) => b.CompareTo(a));

            int loop = max.Count;
            if(loop > numberOfRewards)
                loop = numberOfRewards;

            for(int i = 0; i < loop; i ++)
                result += max[i];
        }
        return result;
    }

    public double GetMaximumHashCoinRewardCount()
    {
        return GetMaximumItemRewardCount<HashCoinsCrateItemData>();
    }

    /// <summary>
    /// Sums the maximum quantity of every positive-weight entry of type T. It has no
    /// numberOfRewards cap, so it can exceed what a single crate actually gives.
    /// </summary>
    public double GetMaximumItemRewardCount<T>() where T : CrateItemDataBase
    {
        double result = 0;
        foreach (WeightedCrateContents weightedContent in _contents)
        {
            T crateItemData = weightedContent.item as T;
            if (crateItemData != null)
            {
                double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;

                if (weight > 0)
                {
                    result += crateItemData.GetMaxRewardQuantity();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Keeps specific character entries that are still locked and have positive weight. They are
    /// sorted by weight from highest to lowest, and only the character data is returned.
    /// </summary>
    public IList<CharacterData> GetSortedCharacterUnlocks()
    {
        List<KeyValuePair<CharacterData, double>> results = new List<KeyValuePair<CharacterData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            CharacterCrateItemData characterData = weightedContent.item as CharacterCrateItemData;
            
            if (characterData != null)
            {
                bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, characterData.characterData);

                if (!isUnlocked)
                {
                    double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;

                    if (weight > 0)
                    {
                        results.Add(new KeyValuePair<CharacterData, double>(characterData.characterData, weight));
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        // Extract just the CharacterData out
        List<CharacterData> characterResults = results.ConvertAll<CharacterData>(
            delegate(KeyValuePair<CharacterData, double> kvp) 
        {
            return kvp.Key;
        });

        return characterResults;
    }

    /// <summary>
    /// Matches exact rarity and still-locked characters. Zero-weight entries are kept here, unlike
    /// in GetSortedCharacterUnlocks.
    /// </summary>
    public IList<CharacterData> GetCharacterUnlocksByRarity(ItemRarity rarity)
    {
        List<KeyValuePair<CharacterData, double>> results = new List<KeyValuePair<CharacterData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            CharacterCrateItemData characterData = weightedContent.item as CharacterCrateItemData;
            
            if (characterData != null && characterData.characterData.characterRarity == rarity)
            {
                bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, characterData.characterData);

                if (!isUnlocked)
                {
                    double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                    results.Add(new KeyValuePair<CharacterData, double>(characterData.characterData, weight));
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        // Extract just the CharacterData out
        List<CharacterData> characterResults = results.ConvertAll<CharacterData>(
            delegate(KeyValuePair<CharacterData, double> kvp) 
        {
            return kvp.Key;
        });

        return characterResults;
    }
    
    /// <summary>
    /// Reads specific character entries and keeps those of the exact rarity that are already
    /// unlocked, or all of them when ignoreIsUnlocked is set.
    /// </summary>
    public IList<CharacterData> GetCharacterCardsByRarity(ItemRarity rarity, bool ignoreIsUnlocked = false)
    {
        List<KeyValuePair<CharacterData, double>> results = new List<KeyValuePair<CharacterData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            CharacterCrateItemData characterData = weightedContent.item as CharacterCrateItemData;
            
            if (characterData != null)
            {
                bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, characterData.characterData);
                bool ofRarity = characterData.characterData.characterRarity == rarity;

                if (ofRarity)
                {
                    if (isUnlocked || ignoreIsUnlocked)
                    {
                        double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                        results.Add(new KeyValuePair<CharacterData, double>(characterData.characterData, weight));
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        // Extract just the CharacterData out
        List<CharacterData> characterResults = results.ConvertAll<CharacterData>(
            delegate(KeyValuePair<CharacterData, double> kvp) 
        {
            return kvp.Key;
        });

        return characterResults;
    }

    /// <summary>
    /// Expands each random character entry of the exact rarity into its available characters. Each
    /// of them carries the entry's full weight, so two matching entries can list the same character
    /// twice.
    /// </summary>
    public IList<KeyValuePair<CharacterData, double>> GetRandomCharacterUnlocksByRarity(ItemRarity rarity)
    {
        List<KeyValuePair<CharacterData, double>> results = new List<KeyValuePair<CharacterData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            RandomCharacterCrateItemData characterData = weightedContent.item as RandomCharacterCrateItemData;
            
            if (characterData != null && characterData.rarity == rarity)
            {
                IList<CharacterData> availableCharacters = characterData.GetAvailableUnlocks(rarity);

                for (int i = 0; i < availableCharacters.Count; i ++)
                {
                    bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, availableCharacters[i]);

                    if (!isUnlocked)
                    {
                        double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                        if (weight > 0)
                        {
                            results.Add(new KeyValuePair<CharacterData, double>(availableCharacters[i], weight));
                        }
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        return results;
    }

    /// <summary>
    /// Like GetRandomCharacterUnlocksByRarity, but it draws from GetAvailableCards and keeps
    /// unlocked characters rather than locked ones.
    /// </summary>
    public IList<KeyValuePair<CharacterData, double>> GetRandomCharacterCardsByRarity(ItemRarity rarity, bool ignoreIsUnlocked = false)
    {
        List<KeyValuePair<CharacterData, double>> results = new List<KeyValuePair<CharacterData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            RandomCharacterCrateItemData characterData = weightedContent.item as RandomCharacterCrateItemData;
            
            if (characterData != null && characterData.rarity == rarity)
            {
                IList<CharacterData> availableCharacters = characterData.GetAvailableCards(rarity);

                for (int i = 0; i < availableCharacters.Count; i ++)
                {
                    bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, availableCharacters[i]);

                    if (isUnlocked || ignoreIsUnlocked)
                    {
                        double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                        if (weight > 0)
                        {
                            results.Add(new KeyValuePair<CharacterData, double>(availableCharacters[i], weight));
                        }
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        return results;
    }

    /// <summary>
    /// Offers the random card entry only purchased businesses with a data asset. Every returned
    /// card gets the entry's weight; the dictionary's own values are not used.
    /// </summary>
    public IList<KeyValuePair<IProgressData, double>> GetRandomBusinessByRarity(ItemRarity rarity)
    {
        List<KeyValuePair<IProgressData, double>> results = new List<KeyValuePair<IProgressData, double>>();

        foreach (WeightedCrateContents weightedContent in _contents)
        {
            RandomCardCrateItemData cardData = weightedContent.item as RandomCardCrateItemData;
            
            if (cardData != null && cardData.rarity == rarity)
            {
                Dictionary<IProgressData, double> availableCards = cardData.GetAvailableCards(rarity, UserData.current.businesses.Where(x=>x.purchased && x.GetDataAsset() != null).OfType<IUpgradeable>());

                for (int i = 0; i < availableCards.Count; i ++)
                {
                    double weight = (weightedContent.weight != null) ? (double)weightedContent.weight.Evaluate() : 0;
                    if (weight > 0)
                    {
                        results.Add(new KeyValuePair<IProgressData, double>(availableCards.ElementAt(i).Key, weight));
                    }
                }
            }          
        }

        // Sort by highest drop chance to lowest
        results.Sort(delegate(KeyValuePair<IProgressData, double> a, KeyValuePair<IProgressData, double> b) 
        {
            return b.Value.CompareTo(a.Value);
        });

        return results;
    }

    /// <summary>
    /// Returns true as soon as any specific character entry with positive weight points at a
    /// character the user has not unlocked.
    /// </summary>
    public bool ContainsUnlockedCharacter()
    {
        foreach (WeightedCrateContents weightedContent in _contents)
        {
            if (weightedContent.weight != null && weightedContent.weight.Evaluate() > 0)
            {
                CharacterCrateItemData characterData = weightedContent.item as CharacterCrateItemData;

                if (characterData != null)
                {
                    bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, characterData.characterData);

                    if (!isUnlocked)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan as ContainsUnlockedCharacter, returning that first locked character's data, or
    /// null when none qualifies.
    /// </summary>
    public CharacterData GetUnlockedCharacterData()
    {
        foreach (WeightedCrateContents weightedContent in _contents)
        {
            if (weightedContent.weight != null && weightedContent.weight.Evaluate() > 0)
            {
                CharacterCrateItemData characterData = weightedContent.item as CharacterCrateItemData;

                if (characterData != null)
                {
                    bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, characterData.characterData);

                    if (!isUnlocked)
                        return characterData.characterData;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// RemoveAll changes the passed list in place; the return value is that same list.
    /// </summary>
    List<WeightedCrateContents> RemoveAllCharactersInList(List<WeightedCrateContents> list)
    {
        list.RemoveAll(delegate(WeightedCrateContents w) {
            CharacterCrateItemData character = w.item as CharacterCrateItemData;
            if (character != null)
                return true;

            RandomCharacterCrateItemData randCharacter = w.item as RandomCharacterCrateItemData;
            if (randCharacter != null)
                return true;

            return false;
        });

        return list;
    }

    List<WeightedCrateContents> RemoveAllCostumesInList(List<WeightedCrateContents> list)
    {
        list.RemoveAll(delegate(WeightedCrateContents w) {
            CostumeCrateItemData costume = w.item as CostumeCrateItemData;
            if (costume != null)
                return true;

            RandomCostumeCrateItemData randCostume = w.item as RandomCostumeCrateItemData;
            if (randCostume != null)
                return true;

            return false;
        });

        return list;
    }    

    /// <summary>
    /// Accepts a specific card when its asset can still award cards, or in every case when
    /// ignoreCanAward is set.
    /// </summary>
    private bool IsValidCardCrateItemData(CrateItemDataBase item, bool ignoreCanAward)
    {
        CardCrateItemData card = item as CardCrateItemData;

        if (card != null)
        {
            if (card.asset.CanAwardCard() || ignoreCanAward)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsValidCharacterCrateItemData(CrateItemDataBase item)
    {
        CharacterCrateItemData character = item as CharacterCrateItemData;

        if (character == null)
            return false;

        return character.characterData.CanUnlock();
    }

    private bool IsValidCostumeCrateItemData(CrateItemDataBase item)
    {
        CostumeCrateItemData costume = item as CostumeCrateItemData;

        if (costume == null)
            return false;

        return costume.costumeData.CanUnlock();
    }

    private bool IsValidShardCrateItemData(CrateItemDataBase item)
    {
        ShardCrateItemData shard = item as ShardCrateItemData;

        if (shard == null)
            return false;

        return shard.shardData.CanAwardCard();
    }

    /// <summary>
    /// Accepts the placeholder when any character of exactly its rarity can still be unlocked.
    /// </summary>
    private bool IsValidRandomCharacterCrateItemData(CrateItemDataBase item)
    {
        RandomCharacterCrateItemData randCharacter = item as RandomCharacterCrateItemData;

        if (randCharacter != null)
        {
            // Go through all data, see if any are available to give rarity
            List<CharacterData> characterData = DataManager.instance.allCharacterDatas.ToList();
            for (int i = 0; i < characterData.Count; i++)
            {
                if (characterData[i].characterRarity == randCharacter.GetRarity() &&
                   characterData[i].CanUnlock())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Accepts the placeholder when any costume of exactly its rarity can still be unlocked.
    /// </summary>
    private bool IsValidRandomCostumeCrateItemData(CrateItemDataBase item)
    {
        RandomCostumeCrateItemData randCostume = item as RandomCostumeCrateItemData;

        if (randCostume != null)
        {
            // Go through all data, see if any are available to give rarity
            List<CostumeData> costumeData = DataManager.instance.allCostumeDatas.ToList();
            for (int i = 0; i < costumeData.Count; i++)
            {
                if (costumeData[i].rarity == randCostume.GetRarity() && 
                   costumeData[i].CanUnlock())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Accepts a random card when any enabled source has a candidate of the item's rarity: owned
    /// characters, costumes that can receive cards, or unlocked and purchased businesses.
    /// ignoreUnlocked affects only the business branch.
    /// </summary>
    private bool IsValidRandomCardCrateItemData(CrateItemDataBase item, bool ignoreUnlocked)
    {
        RandomCardCrateItemData randCard = item as RandomCardCrateItemData;

        if (randCard != null)
        {
            if (randCard.includeCharacterCards)
            {
                List<Character> characters = UserData.current.characters.ToList();
                for (int i = 0; i < characters.Count; i ++)
                {
                    if (characters[i].characterData.characterRarity == item.GetRarity())
                        return true;
                }
            }

            if (randCard.includeCostumeCards)
            {
                List<Costume> costumes = UserData.current.GetCostumesThatCanReceiveCards();
                for (int i = 0; i < costumes.Count; i ++)
                {
                    if (costumes[i].costumeData.rarity == item.GetRarity())
                        return true;
                }
            }
            
            if (randCard.includeBusinessCards)
            {
                List<Business> businesses = UserData.current.businesses.ToList();
                for (int i = 0; i < businesses.Count; i ++)
                {
                    bool isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Business, businesses[i].businessData);
                    bool purchased = businesses[i].purchased;
                    bool sameRarity = businesses[i].businessData.businessRarity == item.GetRarity();

                    // && binds tighter than ||, so with ignoreUnlocked set this returns true on
                    // the first business whatever its rarity or state, provided the business list
                    // is not empty.
                    if (isUnlocked && purchased && sameRarity || ignoreUnlocked)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Filters to entries of this rarity or better, then makes a normal weighted draw; it returns
    /// null when no entry qualifies.
    /// </summary>
    private WeightedCrateContents GetCrateItemDataOfRarity(List<WeightedCrateContents> list, ItemRarity rarity)
    {
        List<WeightedCrateContents> validItems = list.Cast<WeightedCrateContents>().Where(weightedItem => weightedItem.item.IsRarityEqualOrBetter(rarity)).ToList();

        WeightedCrateContents item = GetCrateItemData(validItems);

        return item;
    }

    /// <summary>
    /// Same two-step approach as the rarity version, filtering on an exact content type before the
    /// weighted draw.
    /// </summary>
    private WeightedCrateContents GetCrateItemDataOfType(List<WeightedCrateContents> list, CrateContentType type)
    {
        List<WeightedCrateContents> validItems = list.Cast<WeightedCrateContents>().Where(weightedItem => weightedItem.item.GetCrateContentType() == type).ToList();

        WeightedCrateContents item = GetCrateItemData(validItems);

        return item;
    }

    /// <summary>
    /// Roulette selection. Example: weights 1, 3 and 6 give a total of 10; a draw of 4.5 passes the
    /// running sums 1 and 4 and stops on 10, so the third entry is chosen. Entries with null
    /// weights are skipped both in the total and in the walk. When all weights are zero, the draw
    /// is 0 and the first entry with a non-null weight is returned.
    /// </summary>
    private WeightedCrateContents GetCrateItemData(List<WeightedCrateContents> list)
    {
        double totalWeight = list.Cast<WeightedCrateContents>().Where(weightedItem => weightedItem.weight != null).Select(weightedItem => (double)weightedItem.weight.Evaluate()).Sum();

        // Random.value lies in 0 to 1 inclusive, so the draw never goes past the total and some
        // entry is always reached when one has a non-null weight.
        double rand = Random.value * totalWeight;

        double currentWeight = 0.0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].weight == null)
                continue;

            if (null != list[i].weight)
            {
                currentWeight += (double)list[i].weight.Evaluate();

                if (currentWeight >= rand)
                    return list[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Decides the timed-liquor case purely from the crate type being Timer.
    /// </summary>
    public static bool IsLaheysLiquorCrate(CrateData crateData)
    {
        return crateData.crateType == CrateType.Timer;
    }
}
