/*
 * Base asset for loot kinds, holding a display name, a sprite and a desired sprite count. Static
 * accessors resolve shared instances from configuration. Subclasses define giving, offset removal,
 * collect sounds and splitting into sprites. The default combining and listing methods assume
 * amounts are boxed doubles.
 */
using SoltaVex.Services.Localization;
using UnityEngine;

public abstract class LootType : ScriptableObject {

    [SerializeField]
    protected LocalizableString _displayName = null;

    [SerializeField]
    [Tooltip("How many sprites should ideally appear when this type appears?")]
    private int _desiredSpriteCount = 0;

    [SerializeField]
    private Sprite _displaySprite = null;

    public static LootType GetLootType(string name) {

        return DataManager.instance.lootConfigurationData.GetLootType(name);
    }

    public static LootType cash {

        get {

            // Permanent mode uses the configured type, time-limited events use the event theme's
            // type, and any other mode gets null.
            switch (UserData.current.contentMode) {

                case UserData.Content.Permanent:
                    return DataManager.instance.lootConfigurationData.cashType;

                case UserData.Content.TimeLimitedEvent:
                    return DataManager.instance.eventData.themeSettings.cashLootType;

                default:
                    return null;
            }

        }
    }

    public static LootType liquor {

        get {

            switch (UserData.current.contentMode) {

                case UserData.Content.Permanent:
                    return DataManager.instance.lootConfigurationData.liquorType;

                case UserData.Content.TimeLimitedEvent:
                    return DataManager.instance.eventData.themeSettings.liquorLootType;

                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Unlike cash and liquor, this does not depend on the content mode.
    /// </summary>
    public static LootType hashcoins {

        get {

            return DataManager.instance.lootConfigurationData.hashcoinsType;
        }
    }

    public static LootType card {

        get {

            return DataManager.instance.lootConfigurationData.cardType;
        }
    }

    public abstract void Give(object amountOrData);
    public abstract void RemoveOffset(object amountOrData, int groupId);
    public abstract AudioClip GetCollectedSound();
    public abstract LootSprite[] GetSprites(object amountOrData, double maxSpriteCount);

    public string displayName { get { return _displayName; } }
    public int desiredSpriteCount { get { return _desiredSpriteCount; } }
    public Sprite displaySprite { get { return _displaySprite; } }

    public virtual bool CanCombine(object amountOrData, object otherAmountOrData) {
        // Only two doubles can combine, for example 3 and 4.5 give a boxed 7.5 in Combine; Combine
        // casts without checking, so callers should check CanCombine first.
        return amountOrData is double && otherAmountOrData is double;
    }

    public virtual object Combine(object amountOrData, object otherAmountOrData) {
        return (double)amountOrData + (double)otherAmountOrData;
    }

    public virtual string GetListingDescription(object amountOrData) {
        // Rounds to a whole number, for example 2.6 lists as "3"; a value that is not a double
        // throws.
        return string.Format("{0:0}", (double)amountOrData);
    }

    public virtual double lootFactor { get { return 1f; } }

    public ILootTarget GetLootTarget() {
        // Asks the loot HUD for this type's target object and returns its ILootTarget component.
        return LootHudManager.instance.GetTarget(this).GetComponent<ILootTarget>();
    }
}
