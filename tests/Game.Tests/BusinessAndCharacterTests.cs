using System;
using System.Collections.Generic;
using System.IO;
using SoltaVex.GenericStore;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using UnityEngine;
using UnityEngine.StandIn;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// The business and character model (jobs J10-J17, J26): a business is bought, earns cash as time
/// passes on the TimerService, gets customers and is renovated; a character card arrives from a
/// crate item and the character's upgrade raises the payout of the businesses it acts on.
/// The data is what the data files would hold: the core configuration's equations and upgrade
/// cost tables, one business, one character, one season with the business active.
/// </summary>
public class BusinessAndCharacterTests : IDisposable
{
	readonly GameObject _services;
	readonly TimerService _timer;
	readonly UserData _user;
	readonly CoreConfigurationData _core;
	readonly BusinessData _kiosk;
	readonly CharacterData _clerk;
	readonly SeasonData _season;

	public BusinessAndCharacterTests()
	{
		_services = new GameObject("services");
		_timer = _services.AddComponent<TimerService>();
		typeof(TimerService).Set("_instance", _timer);
		// Time passes as in the simulator: each tick leaps to the next scheduled event.
		_timer.mode = TimerService.TimerServiceMode.SimulatedTime;
		_timer.ForceUpdateNow();
		_timer.StartSimulation();

		var economy = _services.AddComponent<EconomyService>();
		typeof(EconomyService).Set("_main", economy);
		typeof(SeasonService).Set("_instance", _services.AddComponent<SeasonService>());
		var multiBuy = _services.AddComponent<MultiBuyService>();
		typeof(MultiBuyService).Set("_instance", multiBuy);
		multiBuy.ClearCachedLevelUpPrices();

		// A fresh save: the progress lives in the generic store.
		GenericStore.instance.Reset();
		_user = new UserData();
		UserData.current = _user;
		// Once the services are up, DataManager puts the player in the permanent game.
		_user.contentMode = UserData.Content.Permanent;

		// Names are shown through the localization library (empty here: names show as missing).
		if (typeof(LocalizationManager).Get("_instance") == null)
			LocalizationManager.Init(ScriptableObject.CreateInstance<LocalizationMetaData>());
		if (LocalizationManager.Instance.Get("_currentLibrary") == null)
			LocalizationManager.Instance.SetLibrary(ScriptableObject.CreateInstance<LocalizationLibrary>()
				.Set("_lookUp", new LocalizationLibrary.LocalizationLookup())
				.Set("_language", ScriptableObject.CreateInstance<LocalizationLanguage>()));

		_core = ScriptableObject.CreateInstance<CoreConfigurationData>();
		_core.businessPayout = EconomyEquation.Create("businessPayout", "basePayout * level * bonus");
		_core.businessTimer = EconomyEquation.Create("businessTimer", "baseTimerDuration / timerReduction");
		_core.businessUpgradeCost = EconomyEquation.Create("businessUpgradeCost", "baseUpgradeCost * level * rampingCoefficient");
		_core.Set("_commonBusinessUpgradeCosts", new List<UpgradeCosts> { Costs(2, 5, 10), Costs(4, 10, 20) });
		_core.Set("_commonCharacterUpgradeCosts", new List<UpgradeCosts> { Costs(0, 0, 0), Costs(3, 5, 0) });

		_kiosk = ScriptableObject.CreateInstance<BusinessData>();
		_kiosk.name = "Kiosk";
		_kiosk.Set("_economyID", 7001).Set("_basePayout", 10.0).Set("_baseTimerDuration", 4.0)
			.Set("_baseUpgradeCost", 5.0).Set("_rampingCoefficient", 1.5).Set("_buyingCost", 50.0)
			.Set("_upgradePerks", new List<UpgradePerk> { Perk(payout: 2f), Perk(speed: 2f) });

		var role = ScriptableObject.CreateInstance<CharacterRoleData>();
		role.Set("_upgradeBonuses", new List<UpgradePerk> { Perk(), Perk(payout: 1.5f) });
		_clerk = ScriptableObject.CreateInstance<CharacterData>();
		_clerk.name = "Clerk";
		_clerk.Set("_characterRoleType", CharacterRoleType.BusinessModifier)
			.Set("_businessInfluence", BusinessInfluence.All)
			.Set("_characterRoleData", role);

		DataManager data = DataManager.instance;
		foreach (string field in DataFields)
			_dataBefore[field] = data.Get(field);
		data.Set("coreConfigurationData", _core);
		data.Set("allPermanentBusinessesData", new List<BusinessData> { _kiosk });
		data.Set("allEventBusinessesData", new List<BusinessData>());
		data.Set("allPermanentCharactersData", new List<CharacterData> { _clerk });
		data.Set("allEventCharactersData", new List<CharacterData>());
		data.Set("allPermanentCostumesData", new List<CostumeData>());
		data.Set("allEventCostumesData", new List<CostumeData>());

		// The season has the kiosk active, with a breakpoint at 3 customers that doubles its payout.
		var active = ScriptableObject.CreateInstance<ActiveBusinessData>();
		active.Set("_businessDataAssetReference", new AssetReferenceBusinessData().Set("_cachedAsset", _kiosk));
		var breakpoint = new BusinessData.Breakpoint().Set("_level", 3).Set("_modifier", 2.0);
		active.Set("_breakpoints", new List<BusinessData.Breakpoint> { breakpoint });
		active.Set("_canAutoCollect", true).Set("_autoCollectCost", EconomyEquation.Create("autoCollectCost", "20"));
		_season = ScriptableObject.CreateInstance<SeasonData>();
		_season.Set("_activeBusinessesAssetReference", new[] { new AssetReferenceActiveBusinessData().Set("_cachedAsset", active) });
		data.Set("allPermanentSeasonsData", new List<SeasonData> { _season });

		// The ad bonus as the data holds it: while a watched ad's bonus runs, its modifier makes
		// payoutBonus (1) payoutBonus * adBonus (2).
		var economyData = ScriptableObject.CreateInstance<Economy>();
		EconomyVariable adBonus = EconomyVariable.Create(economyData, "adBonus", 2), payoutBonus = EconomyVariable.Create(economyData, "payoutBonus", 1);
		economyData.Set("_auxVariables", new List<EconomyVariable> { adBonus, payoutBonus });
		economy.SetEconomy(economyData);
		EconomyModifier modifier = EconomyModifier.Create("adBonusModifier").Set("_transformationEquation", EconomyEquation.Create("adBonusPayout", "payoutBonus * adBonus"));
		modifier.target = payoutBonus;
		data.Set("permanentAdBonusData", ScriptableObject.CreateInstance<AdBonusData>().Set("_adBonus", adBonus).Set("_adBonusModifier", modifier));
		data.Set("adMediationConfigurationData", ScriptableObject.CreateInstance<AdMediationConfigurationData>()
			.Set("_bonusIncrement", (SoltaVex.Core.SerializableTimeSpan)TimeSpan.FromMinutes(1)));
	}

	static readonly string[] DataFields =
	{
		"coreConfigurationData", "allPermanentBusinessesData", "allEventBusinessesData", "allPermanentCharactersData",
		"allEventCharactersData", "allPermanentCostumesData", "allEventCostumesData", "allPermanentSeasonsData",
		"permanentAdBonusData", "adMediationConfigurationData", "notificationConfigurationData",
	};
	readonly Dictionary<string, object> _dataBefore = new Dictionary<string, object>();

	public void Dispose()
	{
		foreach (KeyValuePair<string, object> field in _dataBefore)
			DataManager.instance.Set(field.Key, field.Value);
		UnityEngine.Object.DestroyImmediate(_services);
		typeof(TimerService).Set("_instance", null);
		typeof(SeasonService).Set("_instance", null);
		typeof(MultiBuyService).Set("_instance", null);
		typeof(EconomyService).Set("_main", null);
		typeof(LocalNotificationService).Set("_instance", null);
		typeof(GoalService).Set("_instance", null);
		typeof(TradeService).Set("_instance", null);
		UserData.current = null;
		GenericStore.instance.Reset();
	}

	static UpgradeCosts Costs(int cards, double liquor, double cash)
	{
		return new UpgradeCosts().Set("_cards", cards).Set("_liquor", liquor).Set("_cash", cash);
	}

	static UpgradePerk Perk(float payout = 1f, float speed = 1f, float discount = 1f)
	{
		return new UpgradePerk().Set("_payoutMultiplier", payout).Set("_speedMultiplier", speed)
			.Set("_discountMultiplier", discount).Set("_tapPowerMultiplier", 1f);
	}

	/// <summary>A crate item granting cards of the given asset, as a crate data file would hold it.</summary>
	static CardCrateItemData CardItem(IProgressData asset, int quantity = 0)
	{
		var item = ScriptableObject.CreateInstance<CardCrateItemData>();
		item.asset = asset;
		item.Set("_rewardQuantityMin", EconomyEquation.Create("min", quantity.ToString()))
			.Set("_rewardQuantityMax", EconomyEquation.Create("max", quantity.ToString()));
		return item;
	}

	Business AddKiosk()
	{
		var business = new Business(_kiosk);
		_user.AddUpgradeable(business, false);
		return business;
	}

	/// <summary>What MapPanelItem.CollectPayoutTapped does with the business.</summary>
	void CollectPayout(Business business)
	{
		business.CollectProduction();
		_user.AddCurrency(UserData.Currency.Cash, business.GetCurrentPayout());
		business.StartProduction();
	}

	/// <summary>What MapPanelItem.UpgradeButtonTapped does with the business.</summary>
	void BuyCustomers(Business business)
	{
		int count = 0;
		double cost = MultiBuyService.instance.GetCost(business, true, ref count);
		business.AddCustomers(count, cost);
	}

	[Fact]
	public void BusinessIsBoughtEarnsCashOverTimeGetsCustomersAndIsRenovated()
	{
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 100, false);

		// Bought (MapPanelItem.BuyButtonTapped): the buying cost is paid, it is built and produces.
		business.Purchase();
		Assert.True(business.purchased && business.isBuilt);
		Assert.Equal(1, business.level);
		Assert.Equal(50, _user.cash);
		Assert.True(business.IsProducing());

		// The 4 s cycle ends when the timer service reaches it; then the cash waits for a tap.
		PlayerLoop.Tick();
		Assert.True(business.IsCashWaiting());
		CollectPayout(business);
		Assert.Equal(60, _user.cash);
		Assert.Equal(1, business.numberOfCollect);
		Assert.True(business.IsProducing());

		// One customer (x1) costs ceil(5 * 2 * 1.5) = 15 and raises the level and the payout.
		BuyCustomers(business);
		Assert.Equal(2, business.level);
		Assert.Equal(45, _user.cash);
		Assert.Equal(20, business.GetCurrentPayout());

		// Renovated with business cards from a crate, liquor and cash: the first perk doubles the payout.
		CardItem(_kiosk).RewardPlayer(3, "Trunk", "test");
		_user.AddCurrency(UserData.Currency.Liquor, 5, false);
		Assert.True(_user.CanAffordUpgrade(business));
		business.Upgrade(false);
		Assert.Equal(1, business.GetUpgradeLevel());
		Assert.Equal(40, business.GetCurrentPayout());
		Assert.Equal(1, business.GetNumberOfOwnedCards());
		Assert.Equal(0, _user.liquors);
		Assert.Equal(35, _user.cash);

		// The next cycle pays the renovated payout.
		PlayerLoop.Tick();
		CollectPayout(business);
		Assert.Equal(75, _user.cash);
	}

	[Fact]
	public void CharacterCardFromACrateUpgradesTheCharacterAndRaisesBusinessPayout()
	{
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 50, false);
		business.Purchase();
		double payoutBefore = business.GetCurrentPayout();

		// The character arrives from a character crate item, its cards from a card crate item.
		var characterItem = ScriptableObject.CreateInstance<CharacterCrateItemData>();
		characterItem.characterData = _clerk;
		characterItem.RewardPlayer(1, "Trunk", "test");
		Character character = _user.GetUpgradeableFromData<Character>(UpgradeableType.Character, _clerk);
		Assert.NotNull(character);
		Assert.Equal(1, character.level);
		CardItem(_clerk).RewardPlayer(3, "Trunk", "test");
		Assert.Equal(3, character.GetNumberOfOwnedCards());

		_user.AddCurrency(UserData.Currency.Liquor, 5, false);
		Assert.True(_user.CanAffordUpgrade(character));
		character.Upgrade(false);

		Assert.Equal(2, character.level);
		Assert.Equal(0, character.GetNumberOfOwnedCards());
		Assert.Equal(0, _user.liquors);
		Assert.Equal(payoutBefore * 1.5, business.GetCurrentPayout(), 6);
	}

	[Fact]
	public void OpeningACrateGrantsItsCardsOnlyForUnlockedCharacters()
	{
		// Two card entries, one crate reward: the first entry's character is locked, so the crate
		// passes it over and grants 3 cards of the clerk, who is unlocked.
		var locked = ScriptableObject.CreateInstance<CharacterData>();
		locked.name = "Locked";
		((List<CharacterData>)DataManager.instance.allPermanentCharactersData).Add(locked);
		_user.AddUpgradeable(new Character(_clerk), false);
		var crate = ScriptableObject.CreateInstance<CrateData>();
		crate.Set("_crateType", CrateType.StoreBronze).Set("_numberOfRewards", 1).Set("_minimumCashReward", null).Set("_maximumCashReward", null)
			.Set("_contents", new List<WeightedCrateContents> { Entry(CardItem(locked, 5)), Entry(CardItem(_clerk, 3)) });
		var opened = new List<CrateType>();
		_user.onCrateOpened += opened.Add;

		// What the game does when a crate is opened (PromoService.ShowCrateDialogAsync's grant).
		_user.AddCrate(crate.crateType);
		List<CrateItemDataBase> rewards = crate.GetRewardItems(crate.GetCrateContents());
		foreach (CrateItemDataBase item in rewards)
		{
			item.GetRewardItemQuantity();
			item.RewardPlayer(item.generatedQuantity, "Trunk", "test");
		}

		Assert.Single(rewards);
		Assert.Equal(3, _user.cards.GetCardAmount(_clerk.GetLegacyCardType()));
		Assert.Equal(0, _user.cards.GetCardAmount(locked.GetLegacyCardType()));
		Assert.Equal(new List<CrateType> { CrateType.StoreBronze }, opened);
	}

	static WeightedCrateContents Entry(CrateItemDataBase item)
	{
		return new WeightedCrateContents().Set("_weight", EconomyEquation.Create("weight", "1")).Set("_item", item);
	}

	[Fact]
	public void CustomersStopAtTheNextBreakpointWhichMultipliesPayoutAndAutoCollectPaysWithoutATap()
	{
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 1000, false);
		business.Purchase();
		var reached = new List<int>();
		business.onBreakpointReached += breakpoint => reached.Add(breakpoint.level);

		// MAX buys as many customers as the cash allows, but not past the breakpoint at 3:
		// levels 2 and 3 cost 15 + 23.
		MultiBuyService.instance.Next();
		Assert.Equal(MultiBuyState.Max, MultiBuyService.instance.multiBuyState);
		BuyCustomers(business);
		Assert.Equal(3, business.level);
		Assert.Equal(950 - 38, _user.cash);
		Assert.Equal(new List<int> { 3 }, reached);
		Assert.Equal(10 * 3 * 2, business.GetCurrentPayout());
		Assert.Equal(-1, business.nextBreakpointLevel);

		// Without the cash for one customer, MAX still prices one, above the cash (the button is off).
		_user.RemoveCurrency(UserData.Currency.Cash, _user.cash, false);
		int count = 0;
		double cost = MultiBuyService.instance.GetCost(business, true, ref count);
		Assert.Equal(1, count);
		Assert.True(cost > _user.cash);

		// Auto collect (20 cash): each finished cycle pays at once; 12 s away are 3 cycles of 60.
		_user.AddCurrency(UserData.Currency.Cash, 20, false);
		business.PurchaseAutoCollect();
		Assert.True(business.hasAutoCollect);
		Assert.Equal(0, _user.cash);
		business.SimulateTime(12);
		Assert.Equal(180, _user.cash);
		Assert.Equal(180, _user.cashWhileAway);
		Assert.False(business.IsCashWaiting());
		Assert.True(business.IsProducing());
	}

	[Fact]
	public void WatchedAdDoublesWhatACollectPaysUntilTheBonusEnds()
	{
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 50, false);
		business.Purchase();
		PlayerLoop.Tick();
		CollectPayout(business);
		Assert.Equal(10, _user.cash);

		// The rewarded video's reward: a one minute bonus, during which a collect pays twice as much.
		VideoAdButtonUtils.GiveVideoReward();
		Assert.Equal(TimerService.instance.utcNow.AddMinutes(1), _user.adBonusEndTimeUtc);
		business.SpeedUp();
		CollectPayout(business);
		Assert.Equal(30, _user.cash);

		// Once the minute has passed, the bonus ends and the payout is back to 10.
		Assert.True(PlayerLoop.RunUntil(() => _user.adBonusEndTimeUtc == DateTime.MinValue, 100));
		CollectPayout(business);
		Assert.Equal(40, _user.cash);
	}

	[Fact]
	public void AutomatedBusinessInTheMainGameSchedulesTheGoalNotificationUnderItsOwnKey()
	{
		// The kiosk, automated, earns 10 cash every 4 s.
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 70, false);
		business.Purchase();
		business.PurchaseAutoCollect();
		DataManager.instance.notificationConfigurationData = ScriptableObject.CreateInstance<NotificationConfigurationData>()
			.Set("_notifications", new[] { Notification("CashGoalReady"), Notification("EventCashGoalReady") });

		// A goal of 100 cash to collect starts in the easy slot, as GoalService.UpdateGoals starts it.
		GoalTargetData goal = ScriptableObject.CreateInstance<GoalTargetData>().Set("_cashCollectRequired", 100d).Set("_dynamicCashCollectRequired", null);
		_season.Set("_easyGoalsAssetReference", new[] { new AssetReferenceGoalTargetData().Set("_cachedAsset", goal) });
		_user.easyGoalState.ResetGoalProgress();
		_user.easyGoalState.SetCurrentGoal(goal);

		_services.AddComponent<LocalNotificationService>();
		_services.AddComponent<TradeService>();
		_services.AddComponent<GoalService>().Initialize();

		// The goal is 40 s away; the device holds its notification under the main game's key.
		string id = _user.notificationState.GetIdForStoredNotification("CashGoalReady");
		CrossPlatformNotification notification = Assert.Single(NPBinding.NotificationService.scheduledNotifications, n => n.GetNotificationID() == id);
		Assert.InRange((notification.FireDate - DateTime.Now).TotalSeconds, 38, 40);
		Assert.True(string.IsNullOrEmpty(_user.notificationState.GetIdForStoredNotification("EventCashGoalReady")));
	}

	static NotificationData Notification(string name)
	{
		return ScriptableObject.CreateInstance<NotificationData>().Set("_referenceName", name);
	}

	[Fact]
	public void TimeSkipPaysWhatTheAutomatedBusinessesEarnInItsHours()
	{
		// The kiosk earns 10 cash every 4 s, but bought and not automated it waits for a tap. The
		// reward of a one hour skip, as the time skip dialog works it out:
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 70, false);
		business.Purchase();
		Assert.Equal(0, _user.GetTimeSkipRewardAmount(_timer.now.AddHours(1)));

		// Automated, it earns 2.5 cash a second: 9000 in the hour.
		business.PurchaseAutoCollect();
		Assert.Equal(9000, _user.GetTimeSkipRewardAmount(_timer.now.AddHours(1)));
	}

	[Fact]
	public void BusinessBoughtInAnEarlierSeasonIsBuiltForItsCostOnlyOnce()
	{
		// Bought last season; the new season keeps it bought, but not built and without customers.
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 50, false);
		business.Purchase();
		var seasons = (List<SeasonData>)DataManager.instance.Get("allPermanentSeasonsData");
		seasons.Add(seasons[0]);
		_user.ResetOnAscension();
		Assert.Same(business, _user.GetUpgradeableFromData<Business>(UpgradeableType.Business, _kiosk));
		Assert.True(business.purchased);
		Assert.False(business.isBuilt);
		Assert.Equal(0, business.level);
		_user.AddCurrency(UserData.Currency.Cash, 120 - _user.cash, false);
		bool purchasedAgain = false;
		business.onPurchased += b => purchasedAgain = true;

		// MapPanelItem.BuyButtonTapped on a bought business builds it.
		business.Build();
		Assert.True(business.isBuilt);
		Assert.Equal(1, business.level);
		Assert.Equal(70, _user.cash);
		Assert.True(business.IsProducing());
		Assert.False(purchasedAgain);

		business.Build();
		Assert.Equal(70, _user.cash);
	}

	[Fact]
	public void RenovationNeedsAllItsCostsSpeedsTheRunningCycleAndEndsAtTheLastLevel()
	{
		Business business = AddKiosk();
		_user.AddCurrency(UserData.Currency.Cash, 80, false);
		business.Purchase();

		// One card of the two the first renovation takes is not enough.
		CardItem(_kiosk).RewardPlayer(1, "Trunk", "test");
		_user.AddCurrency(UserData.Currency.Liquor, 15, false);
		Assert.False(_user.CanAffordUpgrade(business));
		CardItem(_kiosk).RewardPlayer(5, "Trunk", "test");
		Assert.True(_user.CanAffordUpgrade(business));
		business.Upgrade(false);

		// Half of the 4 s cycle has run; the second renovation halves the cycle, which stays half done.
		business.SimulateTime(2);
		Assert.Equal(0.5f, business.ProductionCompletionPercent(), 3);
		Assert.True(_user.CanAffordUpgrade(business));
		business.Upgrade(false);
		Assert.Equal(2, business.GetUpgradeLevel());
		Assert.Equal(2.0, business.timerReductionMultiplier);
		Assert.Equal(0.5f, business.ProductionCompletionPercent(), 3);
		Assert.Equal(0, business.GetNumberOfOwnedCards());
		Assert.Equal(0, _user.liquors);
		Assert.Equal(0, _user.cash);

		// The cost table has two levels: the business is fully upgraded and a further upgrade does nothing.
		Assert.True(business.isFullyUpgraded);
		Assert.False(_user.CanAffordUpgrade(business));
		business.Upgrade(false);
		Assert.Equal(2, business.GetUpgradeLevel());
	}

	[Fact]
	public void CharacterActsOnlyOnItsBusinessAndItsDiscountLowersCustomerPrices()
	{
		var bar = ScriptableObject.CreateInstance<BusinessData>();
		bar.name = "Bar";
		bar.Set("_economyID", 7002).Set("_basePayout", 10.0).Set("_baseTimerDuration", 4.0)
			.Set("_baseUpgradeCost", 5.0).Set("_rampingCoefficient", 1.5);
		((List<BusinessData>)DataManager.instance.allPermanentBusinessesData).Add(bar);
		Business kiosk = AddKiosk();
		var barBusiness = new Business(bar);
		_user.AddUpgradeable(barBusiness, false);
		kiosk.Purchase();
		barBusiness.Purchase();

		// The clerk now works at the kiosk only, and his second level gives a 2x discount.
		_clerk.Set("_businessInfluence", BusinessInfluence.One)
			.Set("_upgradeBusinessData", new AssetReferenceBusinessData().Set("_path", "Kiosk").Set("_cachedAsset", _kiosk));
		_clerk.Get("_characterRoleData").Set("_upgradeBonuses", new List<UpgradePerk> { Perk(), Perk(payout: 1.5f, discount: 2f) });
		_clerk.Get("_characterRoleData").Set("_upgradeBonusesCache", null);
		var clerk = new Character(_clerk);
		_user.AddUpgradeable(clerk, false);
		int count = 0;
		Assert.Equal(15, MultiBuyService.instance.GetCost(kiosk, true, ref count));

		// Two of the three cards the upgrade takes are not enough.
		CardItem(_clerk).RewardPlayer(2, "Trunk", "test");
		_user.AddCurrency(UserData.Currency.Liquor, 5, false);
		Assert.False(_user.CanAffordUpgrade(clerk));
		CardItem(_clerk).RewardPlayer(1, "Trunk", "test");
		Assert.True(_user.CanAffordUpgrade(clerk));
		clerk.Upgrade(false);

		Assert.Equal(15, kiosk.GetCurrentPayout());
		Assert.Equal(10, barBusiness.GetCurrentPayout());
		Assert.Equal(8, MultiBuyService.instance.GetCost(kiosk, true, ref count));
		Assert.Equal(15, MultiBuyService.instance.GetCost(barBusiness, true, ref count));

		// The cost table has two levels: the clerk is fully upgraded.
		Assert.True(clerk.isFullyUpgraded);
		clerk.Upgrade(false);
		Assert.Equal(2, clerk.level);
	}

	[Fact]
	public void CostumeFromACrateIsEquippedAndItsBonusRaisesPayoutPerLevel()
	{
		// The clerk's suit has a bonus for every business: 1.5x payout at level 1, another 1x payout
		// and a 2x discount at level 2.
		var bonus = ScriptableObject.CreateInstance<CostumeBonusData>();
		bonus.Set("_businessInfluence", BusinessInfluence.All)
			.Set("_perks", new List<UpgradePerk> { Perk(payout: 1.5f), Perk(payout: 2f, discount: 2f) });
		var suit = ScriptableObject.CreateInstance<CostumeData>();
		suit.name = "Suit";
		suit.Set("_rarity", ItemRarity.Common);
		suit.Set("_bonuses", new List<AssetReferenceCostumeBonusData> { (AssetReferenceCostumeBonusData)new AssetReferenceCostumeBonusData().Set("_path", "SuitBonus").Set("_cachedAsset", bonus) });
		_clerk.Set("_costumes", new List<AssetReferenceCostumeData> { (AssetReferenceCostumeData)new AssetReferenceCostumeData().Set("_path", "Suit").Set("_cachedAsset", suit) });
		((List<CostumeData>)DataManager.instance.allPermanentCostumesData).Add(suit);
		_core.Set("_commonCostumeUpgradeCosts", new List<UpgradeCosts> { Costs(0, 0, 0), Costs(2, 0, 0) });
		Business kiosk = AddKiosk();
		kiosk.Purchase();
		_user.AddUpgradeable(new Character(_clerk), false);
		Assert.Equal(10, kiosk.GetCurrentPayout());
		// An unnamed costume is shown under the UI strings' default costume name.
		UILocalizationSettings strings = DataManager.instance.uiLocalizationSettings;
		DataManager.instance.Set("uiLocalizationSettings", ScriptableObject.CreateInstance<UILocalizationSettings>());
		try
		{

		var costumeItem = ScriptableObject.CreateInstance<CostumeCrateItemData>();
		costumeItem.costumeData = suit;
		costumeItem.RewardPlayer(1, "Trunk", "test");
		Costume costume = _user.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, suit);
		Assert.NotNull(costume);
		Assert.Equal(15, kiosk.GetCurrentPayout());

		_clerk.EquipCostume(suit);
		Assert.Equal(suit, _clerk.currentCostumeData);

		int count = 0;
		Assert.Equal(15, MultiBuyService.instance.GetCost(kiosk, true, ref count));
		CardItem(suit).RewardPlayer(1, "Trunk", "test");
		Assert.False(_user.CanAffordUpgrade(costume));
		CardItem(suit).RewardPlayer(1, "Trunk", "test");
		Assert.True(_user.CanAffordUpgrade(costume));
		costume.Upgrade(false);
		Assert.Equal(2, costume.level);
		Assert.Equal(25, kiosk.GetCurrentPayout());
		Assert.Equal(8, MultiBuyService.instance.GetCost(kiosk, true, ref count));
		Assert.True(costume.isFullyUpgraded);
		}
		finally
		{
			DataManager.instance.Set("uiLocalizationSettings", strings);
		}
	}

	[Fact]
	public void ShardsFromCratesUnlockTheCharacterOnceEnoughAreHeld()
	{
		var shards = ScriptableObject.CreateInstance<ShardData>();
		shards.name = "ClerkShards";
		shards.Set("_characterUnlockData", new ShardData.CharacterUnlockData
		{
			requiredShards = 5,
			characterDataReference = (AssetReferenceCharacterData)new AssetReferenceCharacterData().Set("_path", "Clerk").Set("_cachedAsset", _clerk),
		});
		_clerk.Set("_shardData", new AssetReferenceShardData().Set("_path", "ClerkShards").Set("_cachedAsset", shards));
		var shardItem = ScriptableObject.CreateInstance<ShardCrateItemData>();
		shardItem.shardData = shards;
		// The shards' name is the character's name and the UI strings' word for shards.
		object strings = typeof(UILocalizationSettings).Get("_main");
		typeof(UILocalizationSettings).Set("_main", ScriptableObject.CreateInstance<UILocalizationSettings>());
		try
		{
			shardItem.RewardPlayer(3, "Trunk", "test");
			Assert.False(shards.CanAfford());
			Assert.True(shards.CanUnlock());
			Assert.False(shards.IsUnlocked());
			shardItem.RewardPlayer(2, "Trunk", "test");
			Assert.True(shards.CanAfford());

			// What the character screen does when the locked card is pressed with enough shards.
			var character = new Character(_clerk);
			_user.currentUserDataProgress.AddCharacter(character, false, "Collect Shards", shards.GetShardType());
			_user.shards.RemoveShards(shards, shards.characterUnlockData.requiredShards, true, "Unlock", shards.GetShardType(), character.characterDataName, 1);

			Assert.True(_clerk.IsUnlocked());
			Assert.Same(character, _user.GetUpgradeableFromData<Character>(UpgradeableType.Character, _clerk));
			Assert.True(shards.IsUnlocked());
			Assert.False(shards.CanUnlock());
			Assert.False(shards.CanAfford());
			Assert.False(shards.CanAwardCard());
		}
		finally
		{
			typeof(UILocalizationSettings).Set("_main", strings);
		}
	}

	/// <summary>The device store, as GameController.SetupGenericStore registers it, over the given folder.</summary>
	static void StartStore(string folder)
	{
		GenericStore.instance.Reset();
		var local = new LocalStoreService(folder);
		local.ActivateCategory(Category.User);
		local.ActivateCategory(Category.PermanentProgression);
		local.ActivateCategory(Category.EventProgression);
		GenericStore.instance.AddStoreService(local);
		GenericStore.instance.Initialize();
	}

	[Fact]
	public void BusinessMidCycleAndUpgradedCharacterSurviveASaveAndALoad()
	{
		string folder = Path.Combine(Path.GetTempPath(), "t-model-" + Guid.NewGuid().ToString("N"));
		StartStore(folder);
		var user = new UserData();
		UserData.current = user;
		user.contentMode = UserData.Content.Permanent;
		Business business = new Business(_kiosk);
		user.AddUpgradeable(business, false);
		user.AddCurrency(UserData.Currency.Cash, 100, false);
		business.Purchase();
		BuyCustomers(business);
		business.SimulateTime(2);
		var clerk = new Character(_clerk);
		user.AddUpgradeable(clerk, false);
		clerk.Upgrade(true);
		bool saved = false;
		GSError saveError = null;
		GenericStore.instance.SaveAsync(e => { saved = true; saveError = e; });
		Assert.True(PlayerLoop.RunUntil(() => saved, 2000));
		Assert.Null(saveError);

		// The next start loads the save from the device.
		StartStore(folder);
		bool loaded = false;
		GSError loadError = null;
		GenericStore.instance.LoadAsync((method, e) => { loaded = true; loadError = e; });
		Assert.True(PlayerLoop.RunUntil(() => loaded, 2000));
		Assert.Null(loadError);
		UserData.current = new UserData();
		UserData.current.contentMode = UserData.Content.Permanent;
		Business loadedBusiness = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _kiosk);
		Character loadedClerk = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _clerk);

		Assert.NotNull(loadedBusiness);
		Assert.NotSame(business, loadedBusiness);
		Assert.True(loadedBusiness.purchased && loadedBusiness.isBuilt);
		Assert.Equal(2, loadedBusiness.level);
		Assert.Equal(35, UserData.current.cash);
		Assert.Equal(0.5f, loadedBusiness.ProductionCompletionPercent(), 2);
		Assert.Equal(2, loadedClerk.level);
		Assert.Equal(30, loadedBusiness.GetCurrentPayout());

		// The map panel starts the loaded business again; its cycle ends when the timer reaches it.
		loadedBusiness.StartProduction();
		PlayerLoop.Tick();
		Assert.True(loadedBusiness.IsCashWaiting());
		Directory.Delete(folder, true);
	}
}
