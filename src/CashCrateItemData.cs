/*
 * A crate reward that grants cash, with a rarity set in the inspector. The quantity comes from the
 * base calculation unless overrideEquation is on; in that case it is drawn uniformly between the
 * two configured bounds. Rewarding adds cash to the current user, and the effect plays a cash loot
 * explosion while a matching currency offset is held.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Crate Item/Cash Crate Item Data")]
public class CashCrateItemData : CrateItemDataBase
{
    [SerializeField]
    protected ItemRarity _rarity;

    [SerializeField]
    protected double _cashRewardMin;

    [SerializeField]
    protected double _cashRewardMax;

    [SerializeField]
    private bool _overrideEquation;

    public bool overrideEquation { get { return _overrideEquation; } }

    public override ItemRarity GetRarity()
    {
        return _rarity;
    }

    public override bool IsRarityEqualOrBetter(ItemRarity rarity)
    {
        return _rarity >= rarity;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Cash;
    }

    public override CrateItemDataBase GenerateReward()
    {
        return this;
    }

    public override void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None)
    {
        UserData.current.AddCurrency(UserData.Currency.Cash, quantity, true, source, subsource, itemType, string.Empty, itemName, string.Empty, 0, itemAmount, contentMode);
    }

    public override string GetRewardName()
    {
        return "Cash!";
    }

    public override Sprite GetRewardIcon()
    {
        return DataManager.instance.coreConfigurationData.cashCurrencySettings.icon;
    }

    public override UserData.Currency GetCurrencyType()
    {
        return UserData.Currency.Cash;
    }

    public override bool CanRewardForEvent()
    {
        return true;
    }

    public override double GetRewardItemQuantity()
    {
        // With the override on, bounds given in the wrong order are swapped, so min 100 and max 50
        // become 50 to 100, and a Random.value of 0.5 then gives 75. The value is stored in
        // generatedQuantity before it is returned.
        if (_overrideEquation)
        {
            double min = _cashRewardMin;
            double max = _cashRewardMax;

            if (max < min)
            {
                double temp = min;

                min = max;
                max = temp;
            }

            generatedQuantity = UnityEngine.Random.value * (max - min) + min;

            return generatedQuantity;
        }

        return base.GetRewardItemQuantity();
    }

    public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
    {
        // Adding an offset of minus quantity returns a group id, and the completion callback uses
        // that id to clear the same offset, so the two calls stay paired.
        int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -quantity);

        LootExplosion.Explode(LootType.cash,
            quantity,
            new LootExplosion.SpawnParameters(worldPoint, "Products"),
            new LootExplosion.MentorParameters(false),
            new LootExplosion.OffsetParameters(true, groupId),
            complete: () => UserData.current.ClearCurrencyOffset(groupId));
    }
}
