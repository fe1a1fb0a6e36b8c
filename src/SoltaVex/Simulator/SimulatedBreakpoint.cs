/*
 * Opens the current season's breakpoint crate for a business and records the business name and
 * level as the reason.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedBreakpoint
    {    
        public static void CollectCrate(Business business)
        {
            SimulatedCrate.SimulateCrateOpened(SeasonService.instance.currentSeasonData.GetActiveBusinessData(business.businessData).breakpointCrateData, string.Format("business {0} reached breakpoint level {1}", business.dataName, business.level));
        }
    }
}
