using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the x1/MAX buy mode and works out how many levels of a business can be bought and their
/// total cost, caching per-level prices.
/// </summary>
public class MultiBuyService : ServiceBase, IResettable
{
    static MultiBuyService _instance;																// reference to self for fast local access

    public event Action OnMultiBuyStateChanged = delegate { };										// triggered every time the multi buy state is changed.

    public string MultiBuyText { get; private set; }												// the text of the multi buy state (x1 or MAX).
    private MultiBuyState _multiBuyState;															// the current state of the multi buy.

    public MultiBuyState multiBuyState { get { return _multiBuyState; } }							// the current state of the multi buy.
    public static MultiBuyService instance { get {													// reference to self for fast local access.
            _instance = _instance ?? FindObjectOfType<MultiBuyService>();							// if no local reference is set, fetch one from the hierarchy.
            _instance.RegisterForReset(); return _instance; } }										// register for reset so we can free services upon level loads.
    void IResettable.Reset() { _instance = null; }



    public override void Initialize()																// called once per life time to initialize all services within their own dependency or load order.
    {																								// so we don't worry about initializing dependencies within the DataManager or UserData.
        base.Initialize();																			// set _isInitialized which is just a flag for this class to verify ready.
        UpdateText();																				// set the text of the multi buy state.
        OnMultiBuyStateChanged();																	// trigger the event to notify all listeners that the multi buy state has changed.
    }
    public void Next()																				// change the multi buy state to the next enum value, wrap around if we reach the end.
    {
        // Treats the enum value as its index, so MultiBuyState values must run 0..N-1 without
        // gaps; with only x1 and Max, Next toggles between them.
        Array enumValues = Enum.GetValues(typeof(MultiBuyState));									// get the enum values
        int index = (int)_multiBuyState;															// get the index of the current state
        if (index == enumValues.Length - 1)															// if the index is the last one
        {																							// we wrap around back to the first.
            index = 0;																				// the index of 0 automatically makes it the first value if nothing is changed.
        }
        else																						// else if we aren't on the last value of the enum
        {																							// we set to the next state.
            index++;																				// simply increment the index
        }
        _multiBuyState = (MultiBuyState)index;														// set the new multi buy state
        UpdateText();																				// update the dialog messaging
        OnMultiBuyStateChanged();																	// notify all listeners that the multi buy state has changed.
    }

    public void ClearCachedLevelUpPrices()															// only basic businesses store their own custom price algorithm, so clear the 
    {																								// cached values that Basic businesses can use when needed.
        // The price cache is static and keyed only by economy ID and level, so it is not refreshed
        // anywhere else and survives Reset; call this whenever level costs can change.
        _cachedLevelUpPricesPerBusiness = new Dictionary<int, Dictionary<int, double>>();			// create a new cached value set to contain level up cost / calculations within each business.
        OnMultiBuyStateChanged();																	// notify all listeners that the multi buy state has changed.
    }

    public double GetCost(Business business, bool withCashOffset, ref int quantity)					// sets the out quantity for how much we'll level up to and returns the cost for it.
    {																								// the withCashOffset flag determines whether to include any cash rewards we have currently 
        return GetMultipleLevelUpCost(_multiBuyState, business, withCashOffset, ref quantity);		// calls the static method utilizing the current multi buyers state to determine it's quantity.
    }																								// basically a wrapper to pass in the current local variable.

    public void UpdateText()																		// updates the text of the multi buy state.
    {
        // Any state other than x1 or Max leaves MultiBuyText as it was.
        switch (_multiBuyState)																		// switch on the current state of the multi buy.
        {																							// set the text accordingly.
            case MultiBuyState.x1:
                MultiBuyText = "x1";																// single buy = 1 level
                break;
            case MultiBuyState.Max:
                MultiBuyText = "MAX";																// max = max amount until the max level cap or how much cash you have, whichever comes first.
				break;
        }
    }

    /// <summary>
    /// For an unknown mode this returns 0 and leaves quantity unchanged.
    /// </summary>
    public static double GetMultipleLevelUpCost(MultiBuyState multiBuyMode, Business business, bool withCashOffset, ref int quantity)		// gets the quantity to level up as well as how much it'll cost.
    {
        if (multiBuyMode == MultiBuyState.x1)															// if the multi buy state is set to x1
        {																								// we simply set the quantity to 1
            quantity = 1;																				// set the buy amount to 1.
            return GetLevelUpTotalCost(business, 1);													// return the level up cost for 1 time.
        }
        else if (multiBuyMode == MultiBuyState.Max)														// if we are set to buy the max amount possible.
        {
            // E.g. level 37 with next breakpoint 50 gives 13. A negative value skips the
            // breakpoint cap below.
            int numberOfBreakPointsAhead = business.nextBreakpointLevel - business.level;				// how many level ups until we are on a break point
            double max = FindMax(business, withCashOffset, ref quantity);								// find the max amount we can buy.

            // FindMax leaves quantity as passed in when even one level is unaffordable, so this
            // holds only when callers pass 0.
            if (quantity == 0) // This can only happen if the player is so poor they can't afford level up x1.
            {
                quantity = 1; // Adding this here to prevent NRE later. If this is 0 when we do a real level up level will be negative or something.
                return GetLevelUpTotalCost(business, quantity); // This just needs to return something, doesn't really matter. The button should be disabled here and can't be clicked.
            }

            // E.g. 13 levels to the breakpoint and 20 affordable: quantity becomes 13 and the cost
            // covers levels 38 to 50. With 0 ahead, quantity and cost both become 0.
            if (numberOfBreakPointsAhead >= 0 && quantity > numberOfBreakPointsAhead)					// if we have some breakpoints and we want to buy more than our breakpoints.
            {																						// we change our buy amount and max amount to not pass the break point.
                quantity = numberOfBreakPointsAhead;													// we can't pass breakpoint 100 without hitting 100 first.
                return GetLevelUpTotalCost(business, numberOfBreakPointsAhead);							// all breakpoints are divisible by 100 so we don't worry about the cost of the breakpoint, it'll always be >= 1k
            }																							// it's the most rational and intuitive pricing.
            return max;																					// return the total cost of the max amount we can buy.
        }
        return 0;																						// can't happen but ugh, what if.
    }
    /// <summary>
    /// Sums the costs of levels level+1 through level+numberOfTimes, e.g. level 10 and 3 times adds
    /// levels 11, 12 and 13.
    /// </summary>
    private static double GetLevelUpTotalCost(Business business, int numberOfTimes = 1)				// get the total cost of leveling up the given number of times.
    {
        if (numberOfTimes <= 0)																			// if the amount is 0 or below then it's free
        {
            return 0;																					// it's free because costs are never negative
        }

        Dictionary<int, double> cachedVals;																// get the cached level up prices for this business.
        // Businesses that share an economy ID share one price table.
        if (!_cachedLevelUpPricesPerBusiness.TryGetValue(business.GetEconomyID(), out cachedVals))		// if there are no cached values for this business
        {																								// we need to create some
            cachedVals = new Dictionary<int, double>();													// new cached value set to contain level up cost / calculations within each business.
            _cachedLevelUpPricesPerBusiness.Add(business.GetEconomyID(), cachedVals);					// add the cached values to the business
        }
        double finalCost = 0;																			// the final cost of the level ups.
        int currentLevel = business.level + 1;															// starting with the current level +1 which is the next level.
        for (int i = 0; i < numberOfTimes; ++i)															// loop for this many times, starting at level 0 counting up...
        {																								// ideally ++i rather than i++ will make them equivalent. ++i should be faster.
            double levelCost = 0;
            if (!cachedVals.TryGetValue(currentLevel, out levelCost))									// if we haven't cached this level cost
            {																							// we cache it.
                // Each level is rounded up before summing, so two levels costing 1.2 each total 4,
                // not 3.
                levelCost = Math.Ceiling(business.GetLevelUpgradeCost(currentLevel, 1));				// round the cost since we don't do partial cents in this game.
                cachedVals.Add(currentLevel, levelCost);												// save this for faster calculation next time.
            }
            finalCost += levelCost;																		// add this level cost to the total cost.
            ++currentLevel;																				// increment our target level.
        }
        return finalCost;																				// return the final cost of all the level ups.
    }



    /// <summary>
    /// Exponential search followed by halving. low is always an affordable count, since 1 is
    /// checked first. Each affordable probe moves low up to high and grows high by twice the gap:
    /// 100, 298, 694 and so on. Each unaffordable probe shrinks high by half the gap. Every probe
    /// re-sums all levels up to high, using the cache.
    /// </summary>
    private static double FindMax(Business business, bool withCashOffset, ref int quantity)		// find the max amount we can buy.
    {
        double cash = (withCashOffset) ?															// if we want to include the cash offset
            UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.Cash) : 				// get the current amount of cash we have including the offset.
            UserData.current.cash;																	// otherwise we get just the current amount.
        double cost = GetLevelUpTotalCost(business, 1);												// get the cost of exactly 1 level up.
        // Quantity is not set on this path.
        if (cash < cost)																			// if we can't afford it
        {																							// we return the cost of a single level up
            return cost;																			// in 99.9% of all cases this means we can't afford an upgrade right now but we still return the cost.
        }																							// the business is disabled for level ups but we assume we get this event even when you can't make it work.

        int low = 1;																				// how many times we can afford to buy at least, min of 1
        int high = 1 * 100;																			// target to buy at.
        while (high - low > 1 && high < int.MaxValue)												// while the gap anywhere from 1-1 to 1-infinity (yeah right. no game gets that high for long)
        {																							// we try to buy more. This is bad for games that need more than int.MaxValue upgrades.
            cost = GetLevelUpTotalCost(business, high);												// check if we can afford this amount.
            if (cash < cost)																		// if the cash we have is below that amount
            {																						// we zero in by making the new amount the difference someone 
                // Integer division, e.g. low 1 and high 100 gives 51, 26, 14, 8, 5, 3, 2, where
                // the gap of 1 ends the loop.
                high -= (high - low) / 2;															// 100 becomes 50 then 25, 12, 6, 3, and settles at 2.
            }
            else																					// else we can afford that many.
            {																						// the low becomes that many and we challenge the algorithm by doubling the amount.
                int diff = (high - low) * 2;														// we "Double" that amount.
                low = high;
                // Summed as doubles so high + diff cannot overflow int; past the limit high is
                // clamped to int.MaxValue, which also ends the loop.
                if ((double)high + (double)diff < (double)int.MaxValue)
                {
                    high += diff;
                }
                else
                {
                    high = int.MaxValue;
                }
            }
        }																							// Note: this prevents us from overflowing the buying range.
        // The last shrink or the clamp leaves high untested, so it is checked here; if it is
        // unaffordable, low is the answer.
        cost = GetLevelUpTotalCost(business, high);													// re calc the cost of the zeroed in value.
        if (cash >= cost)																			// if we can afford it
        {																							// we are done, it's the max amount we can buy, most of the time.
            quantity = high;																		// we do traverse to find the actual quantity of upgrades for the best top value.
            return cost;																			// return the amount of levels we can buy along with the cash it costs.
        }
        quantity = low;																				// otherwise we return the low because that's what we can afford.
        return GetLevelUpTotalCost(business, low);													// return the amount of levels we can buy along with the cash it costs.
    }


    /**
     * Fields
	 */
    private static Dictionary<int, Dictionary<int, double>> _cachedLevelUpPricesPerBusiness = new Dictionary<int, Dictionary<int, double>>();			// cached value sets to contain level up cost / calculations within each business.
}
