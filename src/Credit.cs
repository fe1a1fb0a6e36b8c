/*
 * Defines rewards that arrive as JSON and are granted to a player. The static Create factory
 * builds a concrete subclass from a Type, stores the source string, and then calls Initialize so
 * the subclass can read its own payload. Each subclass reports whether it can still be granted
 * (isValid), a priority used for ordering, how to grant itself to a UserData (Give), and an icon
 * and text for display. The Event variants mirror their permanent counterparts but also require
 * eventSummaryState.isForCurrentEvent, write to eventUserDataProgress, and tag grants as
 * TimeLimitedEvent content.
 */
using System;
using UnityEngine;

public abstract class Credit
{
	/// <summary>
	/// Evaluated at grant time, not at parse time, so a credit that was valid when queued can still
	/// be skipped later, for example once the item is already unlocked.
	/// </summary>
	public abstract bool isValid { get; }
	/// <summary>
	/// Lower values sort first because CreditService orders credits ascending: hash coins 1, liquor
	/// 2, cash 3, goals 4, characters and costumes 5, cards and shards 6.
	/// </summary>
	public abstract int priority { get; }
	public string source { get { return _source; } }

	/// <summary>
	/// Assigned only by Create, before Initialize runs.
	/// </summary>
	protected string _source;

	/// <summary>
	/// creditType needs a public parameterless constructor for Activator.CreateInstance. If the
	/// type does not derive from Credit, the "as" cast yields null and the next line throws. Any
	/// exception here reaches MakeCreditsFromJSON, which catches it and discards the whole list.
	/// </summary>
	public static Credit Create(Type creditType, SoltaVex.ThirdParty.LitJson.JsonData jsonData, SoltaVex.ThirdParty.LitJson.JsonData sourceData)
	{
		var credit = Activator.CreateInstance(creditType) as Credit;
		// Source is set before Initialize because HashCoinsCredit.Initialize branches on it.
		credit._source = (string)sourceData;
		credit.Initialize(jsonData);
		return credit;
	}

	/// <summary>
	/// jsonData is a bare value (a number or an asset name) for currency, character and costume
	/// credits, and an object with named fields for card, shard and goal credits.
	/// </summary>
	protected abstract void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData);
	public abstract void Give(UserData userData);
	public abstract Sprite GetCreditIcon();
	public abstract string GetCreditText();
}

public class CashCredit : Credit
{
	public double amount { get; private set; }

	public override bool isValid
	{
		get
		{
			// A zero or negative amount makes the credit invalid, so it is neither given nor
			// shown.
			return amount > 0;
		}
	}

	public override int priority
	{
		get
		{
			return 3;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		// If the JSON value cannot be cast to double, the exception propagates out of Create and
		// the entry gets no credits.
		amount = (double)jsonData;
	}

	public override void Give(UserData userData)
	{
		// Grants Cash as Permanent content, tagged "Credit" plus the source; the remaining
		// arguments are passed as empty strings and zeros.
		userData.AddCurrency(UserData.Currency.Cash, amount, true, "Credit", source, "", "", "", "", 0, 0, UserData.Content.Permanent);
	}

	public override Sprite GetCreditIcon()
	{
		return DataManager.instance.coreConfigurationData.cashCurrencySettings.creditIcon;
	}

	public override string GetCreditText()
	{
		return FormattingUtilities.GetFormattedNumber(amount);
	}
}

public class EventCashCredit : Credit
{
	public double amount { get; private set; }

	public override bool isValid
	{
		get
		{
			var summaryData = UserData.current.eventSummaryState;
			// The credit is valid only while the stored event summary belongs to the running
			// event, so a payload that arrives after the event has ended is dropped.
			return amount > 0f && summaryData.isForCurrentEvent;
		}
	}

	public override int priority
	{
		get
		{
			return 3;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		amount = (double)jsonData;
	}

	public override void Give(UserData userData)
	{
		// Same grant as CashCredit, but tagged TimeLimitedEvent so the cash lands in the event
		// economy.
		userData.AddCurrency(UserData.Currency.Cash, amount, true, "Credit", source, "", "", "", "", 0, 0, UserData.Content.TimeLimitedEvent);
	}

	public override Sprite GetCreditIcon()
	{
		// The icon comes from the event's alternative cash currency, not from the core
		// configuration.
		return DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Cash).currencySprite;
	}

	public override string GetCreditText()
	{
		return FormattingUtilities.GetFormattedNumber(amount);
	}
}

public class HashCoinsCredit : Credit
{
	public double amount { get; private set; }

	public override bool isValid
	{
		get
		{
			return amount > 0;
		}
	}

	public override int priority
	{
		get
		{
			return 1;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		// For the "emailsignup" source the JSON value is ignored and the amount is read from the
		// store configuration.
		if (source == "emailsignup")
		{
			amount = DataManager.instance.storeConfigurationData.freeOfferEmailSignupAmount;
		}
		else
		{
			amount = (double)jsonData;
		}
	}

	public override void Give(UserData userData)
	{
		// For trialPay, an analytics event is sent and the grant is tagged "Offer"/"Trialpay"
		// instead of "Credit"/source.
		if (source == "trialPay")
		{
			SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new TPBActionEvent("Offer", "Trialpay"));
			userData.AddCurrency(UserData.Currency.HashCoins, amount, true, "Offer", "Trialpay", "", "", "", "", 0, 0, UserData.Content.None);
		}
		else if (source == "emailsignup")
		{
			// The flag on the current user's one-time offer state limits this grant to one: a
			// second email signup credit passes isValid but adds nothing here.
			if (!UserData.current.oneTimeOffersState.emailSignupCreditReceived)
			{
				// The amount is re-read from the store configuration at grant time rather than
				// taken from the amount field.
				userData.AddCurrency(UserData.Currency.HashCoins, DataManager.instance.storeConfigurationData.freeOfferEmailSignupAmount, true, "Incent", "email", "", "", "", "", 0, 0, UserData.Content.None);
				// The flag is set only after the grant, so repeat deliveries of this source find
				// it already true.
				UserData.current.oneTimeOffersState.emailSignupCreditReceived = true;
			}
		}
		else
		{
			// Any other source grants the parsed amount with no content tag (Content.None).
			userData.AddCurrency(UserData.Currency.HashCoins, amount, true, "Credit", source, "", "", "", "", 0, 0, UserData.Content.None);
		}
	}

	public override Sprite GetCreditIcon()
	{
		return DataManager.instance.coreConfigurationData.hashcoinCurrencySettings.creditIcon;
	}

	public override string GetCreditText()
	{
		return FormattingUtilities.GetFormattedNumber(amount);
	}
}

public class LiquorCredit : Credit
{
	public double amount { get; private set; }

	public override bool isValid
	{
		get
		{
			return amount > 0;
		}
	}

	public override int priority
	{
		get
		{
			// Liquor sorts between hash coins (1) and cash (3).
			return 2;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		amount = (double)jsonData;
	}

	public override void Give(UserData userData)
	{
		// Grants Liquor as Permanent content, tagged "Credit" plus the source.
		userData.AddCurrency(UserData.Currency.Liquor, amount, true, "Credit", source, "", "", "", "", 0, 0, UserData.Content.Permanent);
	}

	public override Sprite GetCreditIcon()
	{
		return DataManager.instance.coreConfigurationData.liquorCurrencySettings.creditIcon;
	}

	public override string GetCreditText()
	{
		return FormattingUtilities.GetFormattedNumber(amount);
	}
}

public class EventLiquorCredit : Credit
{
	public double amount { get; private set; }

	public override bool isValid
	{
		get
		{
			var summaryData = UserData.current.eventSummaryState;
			// Requires both the current event and a positive amount; either one failing drops the
			// credit.
			return summaryData.isForCurrentEvent && amount > 0f;
		}
	}

	public override int priority
	{
		get
		{
			return 2;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		amount = (double)jsonData;
	}

	public override void Give(UserData userData)
	{
		// Writes liquor into the event economy (TimeLimitedEvent).
		userData.AddCurrency(UserData.Currency.Liquor, amount, true, "Credit", source, "", "", "", "", 0, 0, UserData.Content.TimeLimitedEvent);
	}

	public override Sprite GetCreditIcon()
	{
		// The icon comes from the event's alternative liquor currency.
		return DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Liquor).currencySprite;
	}

	public override string GetCreditText()
	{
		return FormattingUtilities.GetFormattedNumber(amount);
	}
}

public class CharacterCredit : Credit
{
	public CharacterData characterData {get; private set;}

	public override bool isValid
	{
		get
		{
			// Valid only if the asset name resolved and the character is not already unlocked in
			// permanent progress; a null lookup result is treated as invalid.
			return characterData != null && !UserData.current.IsUnlocked(UpgradeableType.Character, characterData, UserData.current.permanentUserDataProgress);
		}
	}

	public override int priority
	{
		get
		{
			return 5;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		// The JSON value is the character's asset name.
		characterData = DataManager.instance.GetDataFromAssetName<CharacterData>(UpgradeableType.Character, (string)jsonData);
	}

	public override void Give(UserData userData)
	{
		// The unlock check is repeated at grant time, so giving the same credit twice adds the
		// character only once.
		if (!userData.IsUnlocked(UpgradeableType.Character, characterData, userData.permanentUserDataProgress))
		{
			userData.AddUpgradeable(new Character(characterData), false, "Credit", source, userData.permanentUserDataProgress);
		}
	}

	public override Sprite GetCreditIcon()
	{
		return characterData.defaultHeadSprite;
	}

	public override string GetCreditText()
	{
		// The localized template is filled with the character's display name.
		return UILocalizationSettings.main.creditDialogCharacter.FormatLocalized(characterData.displayName);
	}
}

public class EventCharacterCredit : Credit
{
	public CharacterData characterData { get; private set; }

	public override bool isValid
	{
		get
		{
			var summaryData = UserData.current.eventSummaryState;
			// Unlock state is checked against event progress, so a character owned permanently can
			// still be credited in the event.
			return summaryData.isForCurrentEvent && characterData != null && !UserData.current.IsUnlocked(UpgradeableType.Character, characterData, UserData.current.eventUserDataProgress);
		}
	}

	public override int priority
	{
		get
		{
			return 5;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		characterData = DataManager.instance.GetDataFromAssetName<CharacterData>(UpgradeableType.Character, (string)jsonData);
	}

	public override void Give(UserData userData)
	{
		if (!userData.IsUnlocked(UpgradeableType.Character, characterData, userData.eventUserDataProgress))
		{
			// The character is added to eventUserDataProgress, not to permanent progress.
			userData.AddUpgradeable(new Character(characterData), false, "Credit", source, userData.eventUserDataProgress);
		}
	}

	public override Sprite GetCreditIcon()
	{
		return characterData.defaultHeadSprite;
	}

	public override string GetCreditText()
	{
		return UILocalizationSettings.main.creditDialogCharacter.FormatLocalized(characterData.displayName);
	}
}

public class CardCredit : Credit
{
	/// <summary>
	/// Stored as a string and resolved on each use through GetUpgradeable against the current
	/// user's permanent progress.
	/// </summary>
	public string cardType { get; private set; }
	public int amount { get; private set; }

	public override bool isValid
	{
		get
		{
			var upgradeable = GetUpgradeable();

			// Invalid when the card type does not resolve or when the amount is zero or less; an
			// entry without a card field leaves cardType null and amount 0.
			return (upgradeable != null) && (amount > 0);
		}
	}

	public override int priority
	{
		get
		{
			return 6;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		// An empty or null "card" value leaves both properties at their defaults, which makes
		// isValid false.
		if (!string.IsNullOrEmpty((string)jsonData["card"]))
		{
			cardType = (string)jsonData["card"];
			amount = (int)jsonData["amount"];
		}
	}

	IUpgradeable GetUpgradeable()
	{
		// Looks up UserData.current, not the UserData passed to Give.
		return UserData.current.GetUpgradeableFromCardType(cardType, UserData.current.permanentUserDataProgress);
	}

	public override void Give(UserData userData)
	{
		var upgradeable = GetUpgradeable();
		// Give relies on isValid having been checked, because a null upgradeable would fail here;
		// CreditService only gives credits that pass isValid.
		userData.permanentUserDataProgress.cards.AddCards(upgradeable.GetDataAsset(), amount, true, "Credit", source, "", "", 0, UserData.Content.Permanent);
	}

	public override Sprite GetCreditIcon()
	{
		var upgradeable = GetUpgradeable();
		return upgradeable.GetCardSprite();
	}

	public override string GetCreditText()
	{
		var upgradeable = GetUpgradeable();
		// The template receives the display name and the card count, for example a name and 3 for
		// three cards.
		return UILocalizationSettings.main.creditDialogCardAmount.FormatLocalized(upgradeable.GetDisplayName(), amount);
	}
}

public class EventCardCredit : Credit
{
	public string cardType { get; private set; }
	public int amount { get; private set; }

	public override bool isValid
	{
		get
		{
			var upgradeable = GetUpgradeable();
			var summaryData = UserData.current.eventSummaryState;
			// Adds the current-event check to the card lookup and amount checks.
			return (upgradeable != null) && (amount > 0) && summaryData.isForCurrentEvent;
		}
	}

	public override int priority
	{
		get
		{
			return 6;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		if (!string.IsNullOrEmpty((string)jsonData["card"]))
		{
			cardType = (string)jsonData["card"];
			amount = (int)jsonData["amount"];
		}
	}

	IUpgradeable GetUpgradeable()
	{
		// Resolves against event progress, so the card must be known in the event's progress.
		return UserData.current.GetUpgradeableFromCardType(cardType, UserData.current.eventUserDataProgress);
	}

	public override void Give(UserData userData)
	{
		var upgradeable = GetUpgradeable();
		// Cards go to event progress with TimeLimitedEvent content.
		userData.eventUserDataProgress.cards.AddCards(upgradeable.GetDataAsset(), amount, true, "Credit", source, "", "", 0, UserData.Content.TimeLimitedEvent);
	}

	public override Sprite GetCreditIcon()
	{
		var upgradeable = GetUpgradeable();
		return upgradeable.GetCardSprite();
	}

	public override string GetCreditText()
	{
		var upgradeable = GetUpgradeable();
		return UILocalizationSettings.main.creditDialogCardAmount.FormatLocalized(upgradeable.GetDisplayName(), amount);
	}
}

public class GoalCredit : Credit
{
	public GoalType goalType { get; private set; }
	/// <summary>
	/// Nullable so isValid can detect an index that was never set; Initialize assigns it from
	/// "level".
	/// </summary>
	public int? goalIndex { get; private set; }

	public override bool isValid
	{
		get
		{
			// If parsing failed, goalType keeps its default value; only GoalType.None is rejected
			// here.
			if (goalType != GoalType.None && goalIndex.HasValue)
			{
				// The completion query runs inside the permanent content context, so it reads
				// permanent goal state.
				return UserData.current.RetrieveValueFromContent(UserData.Content.Permanent, () => {
					return !GoalService.instance.IsGoalCompleted(goalType, goalIndex.Value);
				});
			}
			return false;
		}
	}

	public override int priority
	{
		get
		{
			return 4;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		// Logs the raw goal payload on each initialization.
		Debug.LogFormat("Initializing goal credit:\n{0}", jsonData.ToJson());
		var goalTypeString = (string)jsonData["type"];

		try
		{
			// Enum.Parse matches case-sensitively and throws on an unknown or null name; the
			// exception is swallowed, leaving goalType at its default.
			goalType = (GoalType)Enum.Parse(typeof(GoalType), goalTypeString);
		}
		catch {}

		// Unlike the type, a bad "level" value is not caught and empties the whole entry.
		goalIndex = (int)jsonData["level"];
	}

	public override void Give(UserData userData)
	{
		// Looks up the target data for this type and index, then compares it with the goal tracked
		// by the easy, medium and hard states in that order; only the first match is completed,
		// and no match completes nothing.
		var modified = UserData.current.RetrieveValueFromContent(UserData.Content.Permanent, () => {
			var trackData = SeasonService.instance.GetGoalTargetData(goalType, goalIndex.Value);

			if (userData.permanentUserDataProgress.easyGoalState.GetTrackedGoal() == trackData)
			{
				userData.permanentUserDataProgress.easyGoalState.CompleteViaCredit();
			}
			else if (userData.permanentUserDataProgress.mediumGoalState.GetTrackedGoal() == trackData)
			{
				userData.permanentUserDataProgress.mediumGoalState.CompleteViaCredit();
			}
			else if (userData.permanentUserDataProgress.hardGoalState.GetTrackedGoal() == trackData)
			{
				userData.permanentUserDataProgress.hardGoalState.CompleteViaCredit();
			}

			return true;
		});
		// The HUD is refreshed even when no tracked goal matched.
		ScreenManager.instance.mapScreen.goalDisplay.UpdateHud();
	}

	public override Sprite GetCreditIcon()
	{
		// Returns null when no target data exists for this type and index.
		var sprite = UserData.current.RetrieveValueFromContent(UserData.Content.Permanent, () => {
			var goalData = SeasonService.instance.GetGoalTargetData(goalType, goalIndex.Value);

			if (goalData != null)
			{
				return goalData.GetGoalIcon();
			}

			return null;
		});
		return sprite;
	}

	public override string GetCreditText()
	{
		// The goal type is passed as a single boxed argument to the localized template.
		return UILocalizationSettings.main.creditDialogGoalText.FormatLocalized((object)goalType);
	}
}

public class EventGoalCredit : Credit
{
	public GoalType goalType { get; private set; }
	public int? goalIndex { get; private set; }

	public override bool isValid
	{
		get
		{
			// The conditions are accumulated first, so the completion query runs only when the
			// type, index and current event all check out.
			bool isValid = false;
			bool isEventData = UserData.current.eventSummaryState.isForCurrentEvent;

			bool allParametersSet = true;
			allParametersSet &= goalType != GoalType.None;
			allParametersSet &= goalIndex.HasValue;
			allParametersSet &= isEventData;

			if (allParametersSet)
			{
				// Completion is queried inside the event content context, against event goal
				// state.
				isValid = UserData.current.RetrieveValueFromContent(UserData.Content.TimeLimitedEvent, () => {
					return !GoalService.instance.IsGoalCompleted(goalType, goalIndex.Value);
				}); 
			}

			return isValid;
		}
	}

	public override int priority
	{
		get
		{
			return 4;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		Debug.LogFormat("Initializing goal credit:\n{0}", jsonData.ToJson());
		var goalTypeString = (string)jsonData["type"];

		try
		{
			goalType = (GoalType)Enum.Parse(typeof(GoalType), goalTypeString);
		}
		catch { }

		goalIndex = (int)jsonData["level"];
	}

	public override void Give(UserData userData)
	{
		// Give checks the event again and does nothing once it has ended, even if isValid passed
		// earlier.
		var isEventData = UserData.current.eventSummaryState.isForCurrentEvent;

		if (isEventData)
		{
			var modified = UserData.current.RetrieveValueFromContent(UserData.Content.TimeLimitedEvent, () => {
				var trackData = SeasonService.instance.GetGoalTargetData(goalType, goalIndex.Value);

				if (userData.eventUserDataProgress.easyGoalState.GetTrackedGoal() == trackData)
				{
					userData.eventUserDataProgress.easyGoalState.CompleteViaCredit();
				}
				else if (userData.eventUserDataProgress.mediumGoalState.GetTrackedGoal() == trackData)
				{
					userData.eventUserDataProgress.mediumGoalState.CompleteViaCredit();
				}
				else if (userData.eventUserDataProgress.hardGoalState.GetTrackedGoal() == trackData)
				{
					userData.eventUserDataProgress.hardGoalState.CompleteViaCredit();
				}

				return true;
			});

			// The HUD is refreshed only on the event path.
			ScreenManager.instance.mapScreen.goalDisplay.UpdateHud();
		}
	}

	public override Sprite GetCreditIcon()
	{
		var sprite = UserData.current.RetrieveValueFromContent(UserData.Content.TimeLimitedEvent, () => {
			var goalData = SeasonService.instance.GetGoalTargetData(goalType, goalIndex.Value);

			if (goalData != null)
			{
				return goalData.GetGoalIcon();
			}

			return null;
		});

		return sprite;
	}

	public override string GetCreditText()
	{
		return UILocalizationSettings.main.creditDialogGoalText.FormatLocalized(goalType);
	}
}

public class CostumeCredit : Credit
{
	public CostumeData costumeData {get; private set;}

	public override bool isValid
	{
		get
		{
			// Same rule as CharacterCredit: valid only if the costume resolved and is still locked
			// in permanent progress.
			return costumeData != null && !UserData.current.IsUnlocked(UpgradeableType.Costume, costumeData, UserData.current.permanentUserDataProgress);
		}
	}

	public override int priority
	{
		get
		{
			return 5;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		costumeData = DataManager.instance.GetDataFromAssetName<CostumeData>(UpgradeableType.Costume, (string)jsonData);
	}

	public override void Give(UserData userData)
	{
		// Rechecked at grant time to avoid adding the costume twice.
		if (!userData.IsUnlocked(UpgradeableType.Costume, costumeData, userData.permanentUserDataProgress))
		{
			userData.AddUpgradeable(new Costume(costumeData), false, "Credit", source, userData.permanentUserDataProgress);
		}
	}

	public override Sprite GetCreditIcon()
	{
		return costumeData.GetDisplayIcon();
	}

	public override string GetCreditText()
	{
		return UILocalizationSettings.main.creditDialogCostume.FormatLocalized(costumeData.displayName);
	}
}

public class EventCostumeCredit : Credit
{
	public CostumeData costumeData { get; private set; }

	public override bool isValid
	{
		get
		{
			var summaryData = UserData.current.eventSummaryState;
			// The unlock check runs before the event check, so IsUnlocked is queried even for an
			// event that is over.
			return costumeData != null && !UserData.current.IsUnlocked(UpgradeableType.Costume, costumeData, UserData.current.eventUserDataProgress) && summaryData.isForCurrentEvent;
		}
	}

	public override int priority
	{
		get
		{
			return 5;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		costumeData = DataManager.instance.GetDataFromAssetName<CostumeData>(UpgradeableType.Costume, (string)jsonData);
	}

	public override void Give(UserData userData)
	{
		if (!userData.IsUnlocked(UpgradeableType.Costume, costumeData, userData.eventUserDataProgress))
		{
			// The costume is added to event progress.
			userData.AddUpgradeable(new Costume(costumeData), false, "Credit", source, userData.eventUserDataProgress);
		}
	}

	public override Sprite GetCreditIcon()
	{
		return costumeData.GetDisplayIcon();
	}

	public override string GetCreditText()
	{
		return UILocalizationSettings.main.creditDialogCostume.FormatLocalized(costumeData.displayName);
	}
}

public class ShardCredit : Credit
{
	public string shardType { get; private set; }
	public int amount { get; private set; }

	public override bool isValid
	{
		get
		{
			// Resolved on each use from the shard type string; an unknown type makes the credit
			// invalid.
			var shardData = ShardUtilities.GetShardData(shardType);

			return (shardData != null) && (amount > 0);
		}
	}

	public override int priority
	{
		get
		{
			return 6;
		}
	}

	protected override void Initialize(SoltaVex.ThirdParty.LitJson.JsonData jsonData)
	{
		// An empty or null "shard" leaves shardType null and amount 0, which isValid rejects.
		if (!string.IsNullOrEmpty((string)jsonData["shard"]))
		{
			shardType = (string)jsonData["shard"];
			amount = (int)jsonData["amount"];
		}
	}

	public override void Give(UserData userData)
	{
		var shard = ShardUtilities.GetShardData(shardType);
		// Shards are added directly to userData.shards, with no permanent or event content tag.
		userData.shards.AddShards(shard, amount, true, "Credit", source);
	}

	public override Sprite GetCreditIcon()
	{
		var shardData = ShardUtilities.GetShardData(shardType);
		return shardData.GetRewardIcon();
	}

	public override string GetCreditText()
	{
		var shardData = ShardUtilities.GetShardData(shardType);
		// The template receives the shard's display name and the amount.
		return UILocalizationSettings.main.creditDialogShardAmount.FormatLocalized(shardData.GetDisplayName(), amount);
	}
}
