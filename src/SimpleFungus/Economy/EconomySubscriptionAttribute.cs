using System;

namespace SimpleFungus.Economy
{
    /// <summary>
    /// Marks methods only, carrying the display name for that subscription.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EconomySubscriptionAttribute : System.Attribute
    {
        public EconomySubscriptionAttribute(string displayName)
        {
            this.displayName = displayName;
        }

        public string displayName { get; private set; }
    }
}
