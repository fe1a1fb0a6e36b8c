/*
 * Pairs a loot type and sprite with the amount or data that one spawned piece carries; the amount
 * can be changed internally so that the last sprite can be topped up.
 */
using UnityEngine;

public class LootSprite {

    public LootSprite(LootType lootType, Sprite sprite, object amountOrData) {

        this.sprite = sprite;
        this.lootType = lootType;
        this.amountOrData = amountOrData;
    }

    public Sprite sprite { get; private set; }

    public LootType lootType { get; private set; }

    public object amountOrData { get; internal set; }
}
