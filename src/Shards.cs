/*
 * A stored collection of Shard entries, one per shard type, whose counts change through AddShards
 * and RemoveShards. Each of these can first send a currency event to Mentor, then updates the
 * matching entry, then raises change events so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Services.Mentor;
using SoltaVex.GenericStore;

public class Shards : GSObject 
{
    public const string SHARD_LIST_KEY = "collection";

    public event Action<Shard, bool> onShardAdded;
    public event Action onShardRemoved;
    public event Action onShardsChanged;
    
    public void AddShards(ShardData shardData, int amount, bool sendMentorEvent, string source = "", string subsource = "", string itemName = "", int itemAmount = 0)
    {
        // When the flag is set, the Mentor event is sent before the collection changes.
        if(sendMentorEvent)
        {
            TPBCurrencyEvent shardEvent = new TPBCurrencyEvent();
            shardEvent.AddShardsIn(amount, source, subsource, shardData, itemName, itemAmount);
            Mentor.Instance.SendEvent(shardEvent);
        }

        Shard newShard = null;
        bool shardIsNew = false;
        string targetShardType = shardData.GetShardType ();
        int existingShardListIndex = _shards.FindIndex (delegate(Shard x) {
            return x.shardType == targetShardType;
        });

        // An entry with the same shard type is topped up in place, and a new entry is appended
        // only when none exists, so each type keeps a single entry.
        if (existingShardListIndex > -1)
        {
            newShard = _shards [existingShardListIndex];
            newShard.amount += amount;
        }
        else
        {
            shardIsNew = true;
            newShard = new Shard (shardData, amount);
            AddItemToListProperty (newShard, SHARD_LIST_KEY);
        }

        if (onShardAdded != null)
        {
            // Listeners get the entry and whether it was just created, and onShardsChanged
            // follows.
            onShardAdded (newShard, shardIsNew);
        }

        if (onShardsChanged != null)
        {
            onShardsChanged ();
        }
    }
    
    public void RemoveShards(ShardData shardData, int amount, bool sendMentorEvent, string source = "", string subsource = "", string itemName = "", int itemAmount = 0)
    {
        // Loop through the found shards, find the matching ID
        // Loop this way so that actual object is being modified, not a copy
        List<Shard> shards = _shards;
        string targetShardType = shardData.GetShardType ();
        // Only the first entry of the type is changed. With no match nothing happens: no Mentor
        // event is sent and no change events fire.
        for(int i = 0; i < shards.Count; i++)
        {
            if (shards[i].shardType == targetShardType)
            {
                if(sendMentorEvent)
                {
                    TPBCurrencyEvent shardEvent = new TPBCurrencyEvent ();
                    shardEvent.AddShardsOut (amount, source, subsource, shardData, itemName, itemAmount, false);
                    Mentor.Instance.SendEvent (shardEvent);
                }

                // The subtraction has no floor, and an entry that reaches zero stays in the list;
                // 3 minus 5 leaves -2.
                shards [i].amount -= amount;
                if (onShardRemoved != null)
                {
                    onShardRemoved ();
                }

                if (onShardsChanged != null)
                {
                    onShardsChanged ();
                }

                // Break out of the for loop
                break;
            }
        }
    }

    public void Reset()
    {
        // Empties the collection without raising any of the change events.
        ClearListProperty(SHARD_LIST_KEY);
    }

    private List<Shard> _shards
    {
        get { return GetListProperty<Shard>(SHARD_LIST_KEY); }
    }
}
