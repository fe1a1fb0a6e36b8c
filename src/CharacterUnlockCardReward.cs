/*
 * Serializable inspector data pairing an item rarity with a card count, both read-only to code.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterUnlockCardReward
{
    [SerializeField] private int _cardCount;
    [SerializeField] private ItemRarity _rarity = ItemRarity.None;

    public ItemRarity rarity { get { return _rarity; } }
    public int cardCount { get { return _cardCount; } }
}
