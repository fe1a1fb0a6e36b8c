/*
 * Card loot adds the card count to the user's cards when given. It has no offset to remove and no
 * collect sound, and GetSprites always returns a single display sprite carrying the whole data.
 */
using SoltaVex.Services.Localization;
using UnityEngine;

public class CardLootType : LootType {

    public override void Give(object amountOrData) {
        var lootCardData = (LootCardData)amountOrData;
        // amountOrData must be a LootCardData or the cast throws; the amount is truncated to int.
        UserData.current.cards.AddCards(lootCardData.dataAsset, (int)lootCardData.amount, false);
    }

    public override void RemoveOffset(object amountOrData, int groupId = -1) {
    }

    public override AudioClip GetCollectedSound() {
        return null;
    }

    public override LootSprite[] GetSprites(object amountOrData, double maxSpriteCount) {
        return new LootSprite[] { new LootSprite(this, displaySprite, amountOrData) };
    }
}
