/*
 * Splits a numeric amount into sprites by value rank. It fills greedily from the largest rank,
 * adds any remainder to the smallest rank, and scales counts down to maxSpriteCount. It then gives
 * equal floored shares to each sprite and adds leftovers to the most recent sprite. For example,
 * with ranks 100 and 10, an amount of 275 and a maximum of 10, it makes two sprites of 100, six of
 * 10 and one of 15, totalling 275. The sorted copy of the ranks is cached and rebuilt only while
 * it is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class SpriteRankLootType : LootType {

    [Serializable]
    public class LootTypeSpriteRank {

        [SerializeField]
        private Sprite _sprite = null;

        [SerializeField]
        [Tooltip("The value of this sprite - games are often exponential in growth, so this gets multiplied by lootFactor.")]
        private double _amount = 0;

        public Sprite sprite { get { return _sprite; } }
        public double amount { get { return _amount; } }
    }

    [SerializeField]
    private List<LootTypeSpriteRank> _lootSpriteRanks = null;

    [NonSerialized]
    private List<LootTypeSpriteRank> _sortedSpriteRanks = null;

    public List<LootTypeSpriteRank> lootSpriteRanks { get { return _lootSpriteRanks; } }

    public override LootSprite[] GetSprites(object amountOrData, double maxSpriteCount) {

        double amount = (double)amountOrData;

        if (_sortedSpriteRanks == null || _sortedSpriteRanks.Count == 0) {
            _sortedSpriteRanks = _lootSpriteRanks.ToList();
            // Sorts by amount from largest to smallest, so the greedy pass takes big ranks first.
            _sortedSpriteRanks.Sort((x, y) => Math.Sign(y.amount - x.amount));
        }

        List<LootSprite> rewardToSprite = new List<LootSprite>();

        // Divvy up the reward amount into its ranks.
        List<RankDivvyInfo> divvy = new List<RankDivvyInfo>();
        double totalCountOverRanks = 0;
        double amountReaminingToDivvy = amount;
        foreach (LootTypeSpriteRank rank in _sortedSpriteRanks) {

            // In the example, rank 100 takes floor(275/100) = 2 for 200, leaving 75, and rank 10
            // then takes 7 for 70, leaving 5.
            double rankedCount = Math.Floor(amountReaminingToDivvy / rank.amount);
            double amountForRank = rankedCount * rank.amount;

            amountReaminingToDivvy -= amountForRank;

            RankDivvyInfo info = new RankDivvyInfo { rank=rank, count=rankedCount, amountForRank=amountForRank };
            divvy.Add(info);

            totalCountOverRanks += rankedCount;
        }

        // if we have any amount remaining, lets add it to the end of our last ranking...
        if(amountReaminingToDivvy > 0f) {

            // The remaining 5 from the example is added to the last (smallest) rank, which makes
            // its amount 75; counts are unchanged.
            RankDivvyInfo lastInfo = divvy.LastOrDefault();
            if(lastInfo != null) {

                lastInfo.amountForRank += amountReaminingToDivvy;
                amountReaminingToDivvy -= amountReaminingToDivvy;
            }
        }

        // If our sprite count is too high, lets scale it back based on our desired sprite count.
        if (totalCountOverRanks > maxSpriteCount) {

            // With a maximum of 4, the factor is 4/9, so the counts become floor(0.89) = 0 and
            // floor(3.11) = 3.
            double spriteCountFactor = maxSpriteCount / totalCountOverRanks;

            totalCountOverRanks = 0;
            foreach (RankDivvyInfo info in divvy) {

                info.count = Math.Floor(info.count * spriteCountFactor);
                totalCountOverRanks += info.count;
            }
        }

        // Assign sprites based on rank divvying.
        double carriedAmount = 0;
        // The carried amount is added to this rank's pool, but the per-sprite share is computed
        // from the rank's own amount only.
        foreach (RankDivvyInfo info in divvy) {

            double amountRemainingForRank = info.amountForRank + carriedAmount;
            carriedAmount = 0;
            double amountPerSpriteForRank = Math.Floor(info.amountForRank / info.count);

            for(int i = 0; i < info.count; i++) {

                amountRemainingForRank -= amountPerSpriteForRank;

                rewardToSprite.Add(new LootSprite(this, info.rank.sprite, amountPerSpriteForRank));
            }

            // if we have any amount remaining, lets add it to the last sprite...
            if (amountRemainingForRank > 0f) {

                // A rank whose count fell to 0 adds its amount to an earlier sprite, or carries it
                // forward if none exists yet. With a maximum of 4, the 200 is carried, rank 10
                // makes three sprites of 25, and the last becomes 225. If every count reaches 0
                // the result is empty.
                LootSprite lastSprite = rewardToSprite.LastOrDefault();
                if (lastSprite != null) {
                    lastSprite.amountOrData = (double)lastSprite.amountOrData + amountRemainingForRank;
                } else {
                    carriedAmount = amountRemainingForRank;
                }
            }
        }

        return rewardToSprite.ToArray();
    }

    private class RankDivvyInfo {

        public LootTypeSpriteRank rank;
        public double count;
        public double amountForRank;
    }
}
