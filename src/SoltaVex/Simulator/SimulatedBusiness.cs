/*
 * Simulates player actions on a business, each making the Business call and adding a line to the
 * simulator report. Buying customers also watches for a breakpoint during the purchase and opens
 * the breakpoint crate if one is reached.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedBusiness
    {
        public static void Automate(Business business)
        {
            business.PurchaseAutoCollect();
            ReportBuilder.instance.AddEntry("AUTOMATED business " + business.GetDisplayName());
        }

        /// <summary>
        /// Static flag set by Breakpointed while BuyCustomers is subscribed, and reset after every
        /// call.
        /// </summary>
        private static bool _breakpointed = false;

        public static void BuyCustomers(Business business)
        {
            int quantity = 0;
            // quantity starts at zero and is passed by ref to GetCost together with the cost.
            double cost = MultiBuyService.instance.GetCost(business, false, ref quantity);

            // Subscribing only around AddCustomers means that only breakpoints reached by this
            // purchase set the flag.
            business.onBreakpointReached += Breakpointed;

            business.AddCustomers(quantity, cost);
            ReportBuilder.instance.AddEntry(quantity + " CUSTOMERS bought for " + business.GetDisplayName());

            if (_breakpointed)
            {
                SimulatedBreakpoint.CollectCrate(business);
            }

            _breakpointed = false;

            business.onBreakpointReached -= Breakpointed;
        }

        private static void Breakpointed(BusinessData.Breakpoint b)
        {
            _breakpointed = true;
        }

        public static void Purchase(Business business)
        {
            business.Purchase();
            ReportBuilder.instance.AddEntry("PURCHASED business " + business.GetDisplayName());
        }

        public static void Build(Business business)
        {
            business.Build();
            ReportBuilder.instance.AddEntry("BUILT business " + business.GetDisplayName());
        }

        public static void CollectProduction(Business business)
        {
            if (business.IsCashWaiting())
            {
                business.CollectProduction();
                // The payout is read after collecting and before production restarts.
                ReportBuilder.instance.AddEntry("COLLECTED " + business.GetCurrentPayout() + " cash manually from " + business.GetDisplayName());
                business.StartProduction();
            }
        }

        public static void Upgrade(Business business)
        {
            // The log is written before Upgrade, so the target level is the current level plus
            // one.
            ReportBuilder.instance.AddEntry("UPGRADE business " + business.GetDisplayName() + " to " + (business.GetUpgradeLevel() + 1));
            business.Upgrade(false);        
        }
    }
}
