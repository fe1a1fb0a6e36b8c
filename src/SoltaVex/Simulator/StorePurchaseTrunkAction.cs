/*
 * Offers buying one seasonal store trunk: Refresh leaves affordability to the crate entry's
 * CanAfford for the current user, and Perform passes its crate data to
 * SimulatedStore.PurchaseTrunk, which finds the matching entry, charges it and opens the crate.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class StorePurchaseTrunkAction : BaseInputAction
    {
        SeasonData.SeasonalStoreCrateData _seasonalCrate;

        public StorePurchaseTrunkAction(SeasonData.SeasonalStoreCrateData crate) : base(Category.StoreAction, ConditionType.HashCoinCost, 
            ConditionBehavior.Dynamic)
        {
            _seasonalCrate = crate;
        }

        public override bool Refresh()
        {
            bool old = available;

            available = _seasonalCrate.CanAfford(UserData.current);

            return old != available;
        }

        public override void Perform()
        {
            SimulatedStore.PurchaseTrunk(_seasonalCrate.crateData);
        }
    }
}
