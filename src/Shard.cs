/*
 * One stored entry pairing a shard type string, taken from ShardData.GetShardType, with a count;
 * the parameterless constructor leaves amount at 0.
 */
using SoltaVex.GenericStore;

public class Shard : GSObject
{
    private const string SHARD_ID_KEY = "shardType";
    private const string AMOUNT_KEY = "amount";

    public Shard()
    {
    }
	
	public Shard(ShardData dataAsset, int amount)
	{
		shardType = dataAsset.GetShardType();
		this.amount = amount;
	}

	public string shardType 
	{
        get { return GetProperty<string>(SHARD_ID_KEY); }
        set { SetProperty(value, SHARD_ID_KEY); }
    }
	
	public int amount
	{
        get { return GetProperty(0, AMOUNT_KEY); }
        set { SetProperty(value, AMOUNT_KEY); }
    }
}
