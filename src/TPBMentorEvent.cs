/*
 * Builds analytics event payloads on top of the base mentor event. AddEventData stamps each event
 * with the asset version. The AddCurrency, AddCards, AddShards and AddEconomyVariable methods each
 * append one Hashtable record describing a currency movement to the base event's incoming or
 * outgoing list. The card and shard helpers compute a balance and then delegate to the economy
 * variable methods. Static helpers scale large numbers, prefix event currency names and build
 * reward strings for subclasses.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services;
using SoltaVex.Services.Mentor;
using UnityEngine;

/// <summary>
/// Base mentor event to be extended by other custom events.
/// </summary>
public class TPBMentorEvent : MentorEvent
{
	public TPBMentorEvent(string eventName) : base(eventName)
	{

	}
	/// <summary>
	/// Runs the base payload first and then sets assetVersion, so this key overwrites any value of
	/// the same name that the base added.
	/// </summary>
	public override void AddEventData(Hashtable data)
	{
		base.AddEventData(data);

		data["assetVersion"] = BaseGameController.assetVersion;
	}
	public void AddCurrencyIn(UserData.Currency currency, double amount, string source, string subsource, string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string itemDisplayName, bool isTimeLimitedEvent = false)
	{
		Hashtable container = new Hashtable();

		string currencyName = currency.ToString().ToLower();

		if(isTimeLimitedEvent)
		{
			currencyName = PrefixCurrencyForTimeLimitedEvent(currencyName);
		}

		container.Add("currencyName", currencyName);
		// The cast truncates the double amount toward zero, so 12.9 is logged as 12 and -3.7 as
		// -3.
		container.Add("amount", (int)amount);
		// Null text fields become empty strings before FormatString is applied with a size of 64;
		// itemSubType and itemDisplayName are stored without that size applied.
		container.Add("source", FormatString((source == null) ? string.Empty : source, 64));
		container.Add("subsource", FormatString((subsource == null) ? string.Empty : subsource, 64));
		container.Add("itemType", FormatString((itemType == null) ? string.Empty : itemType, 64));
		container.Add("itemSubType", (itemSubType == null) ? string.Empty : itemSubType);
		container.Add("itemName", FormatString((itemName == null) ? string.Empty : itemName, 64));
		container.Add("itemAmount", numPurchases);
		container.Add("itemCount", itemCountPerPurchase);
		container.Add("itemDisplayName", (itemDisplayName == null) ? string.Empty : itemDisplayName);

		// Adds currencyBalance only for some currencies, so records for other currencies lack that
		// key.
		AddCurrencyBalanceField(currency, container);

		_currencyIn.Add(container);
	}
	public void AddCurrencyOut(UserData.Currency currency, double amount, string source, string subsource, string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string itemDisplayName, bool isTimeLimitedEvent = false)
	{
		Hashtable container = new Hashtable();

		string currencyName = currency.ToString().ToLower();

		if (isTimeLimitedEvent)
		{
			currencyName = PrefixCurrencyForTimeLimitedEvent(currencyName);
		}

		container.Add("currencyName", currencyName);
		container.Add("amount", (int)amount);
		container.Add("source", FormatString((source == null) ? string.Empty : source, 64));
		container.Add("subsource", FormatString((subsource == null) ? string.Empty : subsource, 64));
		container.Add("itemType", FormatString((itemType == null) ? string.Empty : itemType, 64));
		container.Add("itemSubType", (itemSubType == null) ? string.Empty : itemSubType);
		container.Add("itemName", FormatString((itemName == null) ? string.Empty : itemName, 64));
		container.Add("itemAmount", numPurchases);
		container.Add("itemCount", itemCountPerPurchase);
		container.Add("itemDisplayName", (itemDisplayName == null) ? string.Empty : itemDisplayName);

		AddCurrencyBalanceField(currency, container);

		_currencyOut.Add(container);
	}
	/// <summary>
	/// A null container is left unchanged. Liquor and HashCoins get the current balance as a double
	/// with its fraction removed, so 1234.8 becomes 1234; any other currency adds nothing.
	/// </summary>
	private void AddCurrencyBalanceField(UserData.Currency currency, Hashtable container)
	{
		if(container == null)
		{
			return;
		}

		if(currency == UserData.Currency.Liquor)
		{
			container.Add("currencyBalance", Math.Truncate(UserData.current.liquors));
		}
		else if(currency == UserData.Currency.HashCoins)
		{
			container.Add("currencyBalance", Math.Truncate(UserData.current.hashCoins));
		}
	}
	public void AddCardsIn(int amount, string source, string subsource, IProgressData dataAsset, string itemName, int itemAmount, bool isTimeLimitedEvent = false)
	{
		string currencyName = "cards";

		if(isTimeLimitedEvent)
		{
			currencyName = PrefixCurrencyForTimeLimitedEvent(currencyName);
		}

		// dataAsset must also be a ScriptableObject; otherwise the as cast yields null and reading
		// name throws.
		string itemType = (dataAsset as ScriptableObject).name;
		string legacyCardType = dataAsset.GetLegacyCardType();
		// The balance is the stored card count plus the granted amount. With 5 held and 3 granted
		// the record shows 8, which is the count after the grant if user data has not yet been
		// updated.
		int currencyBalance = UserData.current.cards.GetCardAmount(legacyCardType) + amount;

		AddEconomyVariableIn(currencyName, amount, source, subsource, itemType, itemName, itemAmount, currencyBalance);
	}
	public void AddCardsOut(int amount, string source, string subsource, IUpgradeable cardAssociation, string itemName, int itemAmount, bool isTimeLimitedEvent = false)
	{
		string currencyName = "cards";

		if (isTimeLimitedEvent)
		{
			currencyName = PrefixCurrencyForTimeLimitedEvent(currencyName);
		}

		IProgressData dataAsset = cardAssociation.GetDataAsset();

		ScriptableObject dataObject = dataAsset as ScriptableObject;
		string itemType = dataObject.name;
		string legacyCardType = dataAsset.GetLegacyCardType();
		// Subtracts instead of adding, so 5 held and 2 spent reports 3. The asset returned by
		// cardAssociation must also be a ScriptableObject.
		int currencyBalance = UserData.current.cards.GetCardAmount(legacyCardType) - amount;

		AddEconomyVariableOut(currencyName, amount, source, subsource, itemType, itemName, itemAmount, currencyBalance);
	}
	public void AddShardsIn(int amount, string source, string subsource, ShardData shardData, string itemName, int itemAmount)
	{
		string currencyName = "shards";

		string itemType = shardData.name;
		string shardType = shardData.GetShardType();
		int currencyBalance = ShardUtilities.GetShardAmount(shardType) + amount;

		AddEconomyVariableIn(currencyName, amount, source, subsource, itemType, itemName, itemAmount, currencyBalance);
	}
	public void AddShardsOut(int amount, string source, string subsource, ShardData shardData, string itemName, int itemAmount, bool isTimeLimitedEvent = false)
	{
		string currencyName = "shards";

		string itemType = shardData.name;
		string shardType = shardData.GetShardType();
		int currencyBalance = ShardUtilities.GetShardAmount(shardType) - amount;

		AddEconomyVariableOut(currencyName, amount, source, subsource, itemType, itemName, itemAmount, currencyBalance);
	}
	/// <summary>
	/// Writes the same field names as AddCurrencyIn, with itemSubType and itemDisplayName empty and
	/// itemCount 0. The integer balance is supplied by the caller rather than read here.
	/// </summary>
	public void AddEconomyVariableIn(string currencyName, int amount, string source, string subsource, string itemType, string itemName, int itemAmount, int currencyBalance)
	{
		Hashtable container = new Hashtable();

		container.Add("currencyName", currencyName);
		container.Add("amount", amount);
		container.Add("source", FormatString(source ?? string.Empty, 64));
		container.Add("subsource", FormatString(subsource ?? string.Empty, 64));
		container.Add("itemType", FormatString(itemType ?? string.Empty, 64));
		container.Add("itemSubType", string.Empty);
		// Unlike source, subsource and itemType, itemName is stored as passed, with no null
		// replacement or formatting.
		container.Add("itemName", itemName);
		container.Add("itemAmount", itemAmount);
		container.Add("itemCount", 0);
		container.Add("itemDisplayName", string.Empty);
		container.Add("currencyBalance", currencyBalance);

		_currencyIn.Add(container);
	}
	public void AddEconomyVariableOut(string currencyName, int amount, string source, string subsource, string itemType, string itemName, int itemAmount, int currencyBalance)
	{
		Hashtable container = new Hashtable();

		container.Add("currencyName", currencyName);
		container.Add("amount", amount);
		container.Add("source", FormatString(source ?? string.Empty, 64));
		container.Add("subsource", FormatString(subsource ?? string.Empty, 64));
		container.Add("itemType", FormatString(itemType ?? string.Empty, 64));
		container.Add("itemSubType", string.Empty);
		container.Add("itemName", itemName);
		container.Add("itemAmount", itemAmount);
		container.Add("itemCount", 0);
		container.Add("itemDisplayName", string.Empty);
		container.Add("currencyBalance", currencyBalance);

		_currencyOut.Add(container);
	}
	/// <summary>
	/// Divides by 1000 while the value exceeds 999, adding 3 to the exponent each time: 1,234,567
	/// becomes 1234.567 with exponent 3, then 1.234567 with exponent 6. Values of 999 or less,
	/// negatives included, come back unchanged with exponent 0, while 999.5 becomes 0.9995 with
	/// exponent 3.
	/// </summary>
	public static float SplitDoubleIntoComponents(double amount, out int exponent)
	{
		exponent = 0;

		while (amount > 999)
		{
			amount /= 1000;
			exponent += 3;
		}

		return (float)amount;
	}
	public static string PrefixCurrencyForTimeLimitedEvent(string currencyName)
	{
		// Capitalizes the first letter and prefixes event, so cards becomes eventCards; an empty
		// name throws at the index.
		return "event" + char.ToUpper(currencyName[0]) + currencyName.Substring(1);
	}
	/// <summary>
	/// Builds pipe-terminated name,quantity pairs: cash comes first and only when above zero, then
	/// one pair per reward. A card named Ace with quantity 2 adds Ace card,2|, and no cash with no
	/// rewards gives an empty string.
	/// </summary>
	protected static string GenerateRewardString(double cashReward, List<CrateItemDataBase> rewards)
	{
		StringBuilder builder = new StringBuilder();

		if(cashReward > 0)
		{
			builder.AppendFormat("cash,{0}|", FormattingUtilities.GetFormattedNumber(cashReward, true, true, 3));
		}

		for(int i = 0; i < rewards.Count; i++)
		{
			builder.AppendFormat("{0},{1:F0}|", GetRewardName(rewards[i]), rewards[i].generatedQuantity);
		}

		return builder.ToString();
	}
	protected static string GetRewardName(CrateItemDataBase item)
	{
		// Cards and characters get a type suffix, shards keep their reward name as is, the three
		// currency types map to fixed labels, and any other content type is logged as unknown.
		switch (item.GetCrateContentType())
		{
			case CrateContentType.Card:
				return item.GetRewardName() + " card";
			case CrateContentType.Cash:
				return "cash";
			case CrateContentType.Character:
				return item.GetRewardName() + " character";
			case CrateContentType.HashCoins:
				return "hash coins";
			case CrateContentType.Liquors:
				return "liquors";
			case CrateContentType.Shard:
				return item.GetRewardName();
			default:
				return "unknown";
		}
	}
}
