/*
 * Looks up the given crate among the current season's store trunks, charges its listed price in
 * its listed currency, then simulates opening it once; a crate not listed is neither charged nor
 * opened.
 */
using UnityEngine;

public class SimulatedStore
{
    public static void PurchaseTrunk(CrateData _crateData)
    {
        foreach (var c in SeasonService.instance.currentSeasonData.storeTrunkCrates)
        {
            if (c.crateData == _crateData)
            {
                UserData.current.RemoveCurrency(c.purchaseCurrency, c.purchasePrice);

                SimulatedCrate.SimulateCrateOpened(_crateData, "purchased trunk " + _crateData.displayName + " from store");

                break;
            }
        }
    }
}
