/*
 * Abstract base for simulator input actions: each subclass fixes its category, condition flags and
 * behavior in the constructor, then Refresh recomputes the costs and the available flag, and
 * Perform carries out the action. Callers can poll Refresh and act on the value it returns.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public abstract class BaseInputAction
    {
        public enum Category
        {
            BusinessAddCustomers = 0,
            BusinessAutoCollect,
            BusinessPurchase,
            Build,
            Collection,
            StoreAction,
            Upgrade,
            VideoAds
        }

        public enum ConditionBehavior
        {
            Fixed,          // This action depends on a fixed action (say, not reaching a time constraint)
            Dynamic         // This action depends on an event (say, available cash or such)
        }

        /// <summary>
        /// Flags, so one action can combine conditions; for example CashCost | LiquorCost |
        /// CardCost is 1 + 4 + 8 = 13.
        /// </summary>
        [System.Flags]
        public enum ConditionType
        {
            None = 0,
            CashCost = 1,
            HashCoinCost = 2,
            LiquorCost = 4,
            CardCost = 8,
            CharacterRequirement = 16,
            ExternalConstraint = 32

        }

        public BaseInputAction(Category cat, ConditionType typ, ConditionBehavior behav)
        {
            category = cat;
            type = typ;
            behavior = behav;
        }

        /// <summary>
        /// Returns true only when available changed, so a caller can react to transitions alone;
        /// every subclass here compares the old and new value.
        /// </summary>
        public abstract bool Refresh();
        public abstract void Perform();

        public Category category { get; private set; }
        public ConditionType type { get; private set; }
        public ConditionBehavior behavior { get; private set; }

        /// <summary>
        /// Costs hold only what a subclass sets; a cost that is never assigned stays 0.
        /// </summary>
        public double costCash { get; protected set; }
        public double costCards { get; protected set; }
        public double costHash { get; protected set; }
        public double costLiquor { get; protected set; }
        public bool available { get; protected set; }
    }

}
