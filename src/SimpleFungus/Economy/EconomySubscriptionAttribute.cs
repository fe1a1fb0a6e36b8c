using System;

    /// <summary>
    /// Marks properties, carrying the display name for that subscription.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EconomySubscriptionAttribute : System.Attribute
    {
        public EconomySubscriptionAttribute(string displayName)
        {
            this.displayName = displayName;
        }

        public string displayName { get; private set; }
    }
