using System;
using System.Collections.Generic;
using System.IO;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.ThirdParty.LitJson;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Seasons, goals, rewarded video ads, backend replies and Facebook friends, run through the
/// services and dialogs the game itself calls.
/// </summary>
public class SeasonEventAndServiceTests : IDisposable
{
	readonly List<GameObject> _objects = new List<GameObject>();
	readonly AssetShelf _shelf = new AssetShelf();
	readonly List<AssetBundle> _shipped = new List<AssetBundle>();
	readonly object _previousAssetSource;
	readonly HashSet<ScriptableObject> _assetsBefore = new HashSet<ScriptableObject>(UnityEngine.Object.FindObjectsOfType<ScriptableObject>());

	public SeasonEventAndServiceTests()
	{
		ResetQueue.RunResetSteps();
		PlayerLoop.DestroySceneObjects();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "t-season-" + Guid.NewGuid().ToString("N"));

		// A fresh save: the user and its permanent progress, as the game's load makes them.
		GenericStore.instance.Reset();
		GenericStore.instance.Initialize();
		var user = new User();
		GenericStore.instance.Set("user", user);
		user.userData.contentMode = UserData.Content.Permanent;
		Assert.NotNull(user.userData);

		Scene<BaseGameController>().user = user;
		Scene<TimerService>().Initialize();
		Scene<AudioController>();
		ScreenManager screens = Scene<ScreenManager>();
		screens.Set("_dialogContainer", new GameObject("Dialogs", typeof(RectTransform)).GetComponent<RectTransform>());
		_objects.Add(screens.dialogContainer.gameObject);
		DataManager.instance.Set("_dialogPrefabMap", new Dictionary<string, AssetReferencePrefab>());
		_previousAssetSource = typeof(AssetManager).Get("_ABTestService");
		typeof(AssetManager).Set("_ABTestService", _shelf);
	}

	public void Dispose()
	{
		foreach (AssetBundle bundle in _shipped)
		{
			((Dictionary<string, AssetBundle>)AssetManager.Instance.Get("_loadedBundles")).Remove(bundle.name);
			bundle.Unload(true);
		}
		typeof(AssetManager).Set("_ABTestService", _previousAssetSource);
		foreach (GameObject go in _objects)
			if (go != null) UnityEngine.Object.DestroyImmediate(go);
		// The data assets the test made (and those made to fill their fields) are unloaded, so no
		// later object is filled with them.
		foreach (ScriptableObject asset in UnityEngine.Object.FindObjectsOfType<ScriptableObject>())
			if (!_assetsBefore.Contains(asset)) UnityEngine.Object.DestroyImmediate(asset);
		PlayerLoop.DestroySceneObjects();
		ResetQueue.RunResetSteps();
	}

	// A scene object holding the component, as the "Loading" or map scene has it.
	T Scene<T>() where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		_objects.Add(go);
		return go.AddComponent<T>();
	}

	// The dialog prefab that the dialog configuration names, as a plain inactive object.
	T DialogPrefab<T>(string name) where T : DialogBase
	{
		var prefab = new GameObject(name);
		prefab.SetActive(false);
		_objects.Add(prefab);
		T dialog = prefab.AddComponent<T>();
		var reference = new AssetReferencePrefab();
		reference.Set("_path", name).Set("_cachedAsset", prefab);
		_shelf.assets[name] = prefab;
		((Dictionary<string, AssetReferencePrefab>)DataManager.instance.Get("_dialogPrefabMap"))[name] = reference;
		return dialog;
	}

	// A bundle the game ships (src/StreamingAssets), loaded as the asset manager loads it at start.
	AssetBundle Shipped(string name)
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "src", "StreamingAssets"))) dir = Path.GetDirectoryName(dir);
		AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(dir, "src", "StreamingAssets", "AssetBundles", BuildConfig.PLATFORM, "Local", name));
		var bundles = (Dictionary<string, AssetBundle>)AssetManager.Instance.Get("_loadedBundles");
		if (bundles == null) AssetManager.Instance.Set("_loadedBundles", bundles = new Dictionary<string, AssetBundle>());
		bundles[bundle.name] = bundle;
		_shipped.Add(bundle);
		return bundle;
	}

	static T Asset<T>() where T : ScriptableObject
	{
		return ScriptableObject.CreateInstance<T>();
	}

	#region Jobs

	[Fact]
	public void RewardedVideoAdShownThroughAdMediationGivesTheAdBonus()
	{
		var adConfig = Asset<AdMediationConfigurationData>()
			.Set("_ironSourceAndroidAppKey", "local-app-key")
			.Set("_bonusIncrement", (SerializableTimeSpan)TimeSpan.FromHours(4))
			.Set("_maxBonusTime", (SerializableTimeSpan)TimeSpan.FromHours(4))
			.Set("_maxBonusDisplayOffset", (SerializableTimeSpan)TimeSpan.FromMinutes(30));
		DataManager.instance.Set("adMediationConfigurationData", adConfig);
		var adBonus = Asset<AdBonusData>().Set("_adBonusModifier", Asset<EconomyModifier>());
		DataManager.instance.Set("permanentAdBonusData", adBonus);
		DialogPrefab<ActivityIndicatorDialog>("ActivityIndicatorDialog");
		DialogPrefab<VideoAdSuccessDialog>("VideoAdSuccessDialog");

		AdMediation mediation = Scene<AdMediation>();
		mediation.Initialize();
		Assert.True(PlayerLoop.RunUntil(() => mediation.isInitialized && mediation.isAdAvailable, 100));

		// The watch button of the confirm dialog hands the video button to the mediation.
		VideoAdButton button = Scene<VideoAdButton>();
		DateTime before = TimerService.instance.utcNow;
		mediation.ShowRewardedVideoAd(adConfig.GetAdPlacementName("Multiplier"), button);
		PlayerLoop.Run(5);

		Assert.True(UserData.current.adBonusEndTimeUtc >= before.AddHours(4));
		Assert.True(adBonus.IsBonusActive());
		Assert.Contains(FindObjects<VideoAdSuccessDialog>(), d => d.gameObject.activeInHierarchy);
		Assert.DoesNotContain(FindObjects<ActivityIndicatorDialog>(), d => d.gameObject.activeInHierarchy);
	}

	[Fact]
	public void EachWatchedAdExtendsTheBonusUpToItsMaximum()
	{
		var adConfig = Asset<AdMediationConfigurationData>()
			.Set("_ironSourceAndroidAppKey", "local-app-key")
			.Set("_bonusIncrement", (SerializableTimeSpan)TimeSpan.FromMinutes(30))
			.Set("_maxBonusTime", (SerializableTimeSpan)TimeSpan.FromMinutes(40))
			.Set("_maxBonusDisplayOffset", (SerializableTimeSpan)TimeSpan.Zero);
		DataManager.instance.Set("adMediationConfigurationData", adConfig);
		DataManager.instance.Set("permanentAdBonusData", Asset<AdBonusData>().Set("_adBonusModifier", Asset<EconomyModifier>()));
		DialogPrefab<ActivityIndicatorDialog>("ActivityIndicatorDialog");
		DialogPrefab<VideoAdSuccessDialog>("VideoAdSuccessDialog");
		AdMediation mediation = Scene<AdMediation>();
		mediation.Initialize();
		Assert.True(PlayerLoop.RunUntil(() => mediation.isInitialized && mediation.isAdAvailable, 100));
		VideoAdButton button = Scene<VideoAdButton>();

		DateTime start = TimerService.instance.utcNow;
		mediation.ShowRewardedVideoAd("Multiplier", button);
		PlayerLoop.Run(5);
		Assert.InRange(UserData.current.adBonusEndTimeUtc, start.AddMinutes(30), start.AddMinutes(31));

		// A second ad adds another 30 minutes, but the bonus never reaches past 40 from now.
		mediation.ShowRewardedVideoAd("Multiplier", button);
		PlayerLoop.Run(5);
		Assert.InRange(UserData.current.adBonusEndTimeUtc, start.AddMinutes(40), start.AddMinutes(41));
		Assert.True(DataManager.instance.adBonusData.IsBonusActive());
	}

	[Fact]
	public void ABonusStillRunningWhenTheGameStartsGoesOnOnceTheMainGameIsPlayed()
	{
		var adBonus = Asset<AdBonusData>().Set("_adBonusModifier", Asset<EconomyModifier>());
		DataManager.instance.Set("permanentAdBonusData", adBonus);
		UserData.current.Set("_contentMode", UserData.Content.None);
		UserData.current.permanentUserDataProgress.adBonusEndTimeUtc = TimerService.instance.utcNow.AddMinutes(1);

		// The services start, then the start sets the content played.
		Scene<AdMediation>().Initialize();
		UserData.current.contentMode = UserData.Content.Permanent;
		Assert.True(adBonus.IsBonusActive());
	}

	[Fact]
	public void BackendReplyParsedThroughLitJsonSetsServerTimeAndFriendRecords()
	{
		// The server clock runs two hours ahead; every reply carries it as auxiliary data.
		TimerService timer = TimerService.instance;
		string serverTime = BackendServiceCallManager.DateTimeToServerTimeString(DateTime.UtcNow.AddHours(2));
		JsonData reply = JsonMapper.ToObject("{\"success\":1,\"serverTime\":\"" + serverTime + "\",\"friendInfo\":{\"2001\":{\"season\":4},\"2002\":{\"season\":0,\"userData\":[]}}}");
		typeof(BackendServiceCallManager).GetMethod("HandleAuxiliaryData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(BackendServiceCallManager.instance, new object[] { reply });
		Assert.InRange(timer.serverOffset.TotalHours, 1.9, 2.1);

		List<TPBFacebookLeadeboardUserData> friends = FacebookLeaderboardUtils.GenerateTPBUsers(reply);
		Assert.Equal(new[] { "2001:4", "2002:0" }, friends.ConvertAll(f => f.appId + ":" + f.seasonIndex));
	}

	[Fact]
	public void FacebookConnectTapLogsInAndCountsTheFriendsWhoPlay()
	{
		FacebookUser deviceUser = FB.LocalUser;
		try
		{
			FB.Init();
			FB.LocalUser = new FacebookUser("1001", "Player");
			foreach (string id in new[] { "2001", "2002", "2003" })
				FB.LocalUser.friends.Add(new FacebookUser(id, "Friend " + id));
			UserData.current.facebookConnectState.creditReceived = true;
			FacebookConnectService connect = Scene<FacebookConnectService>();
			FacebookLeaderboardService leaderboard = Scene<FacebookLeaderboardService>();

			// The backend knows two of the friends as players; the third never played.
			using (var backend = new LocalBackend())
			{
				backend.replies["friends"] = "{\"success\":1,\"friendInfo\":{\"2001\":{\"season\":3},\"2002\":{\"season\":0}}}";

				FacebookConnectButton button = Scene<FacebookConnectButton>();
				bool connected = false;
				button.onConnectFlowEnded += error => connected = error == null;
				((UnityEngine.UI.Button)button.Get("_button")).onClick.Invoke();
				Assert.True(PlayerLoop.RunUntil(() => connected, 100));
				Assert.True(FB.IsLoggedIn);

				// The friends leaderboard asks the service for the players among the friends.
				List<AbstractFacebookPlayer> players = null;
				FacebookLeaderboardServiceError failure = null;
				leaderboard.RequestPlayers((provider, result) => players = new List<AbstractFacebookPlayer>(result), error => failure = error);
				Assert.True(RunFor(TimeSpan.FromSeconds(10), () => players != null || failure != null));
				Assert.Null(failure);
			}

			Assert.Equal(2, UserData.current.facebookConnectState.friendsCount);
		}
		finally
		{
			FB.LogOut();
			FB.LocalUser = deviceUser;
		}
	}

	[Fact]
	public void ClaimedGoalGrantsItsLiquorRewardAndTheNextGoalTakesItsSlot()
	{
		var lootConfig = Asset<LootConfigurationSettings>()
			.Set("_lootItemPrefab", null)
			.Set("_liquorType", Asset<CurrencyLootType>().Set("_currency", UserData.Currency.Liquor));
		DataManager.instance.Set("lootConfigurationData", lootConfig);
		DataManager.instance.Set("audioConfigurationData", Asset<AudioConfigurationData>());
		Scene<EconomyService>();
		GoalTargetData claimed = Goal()
			.Set("_rewardCurrency", UserData.Currency.Liquor)
			.Set("_rewardAmount", Equation("25"));
		GoalTargetData next = Goal();
		SeasonData season = Season(new[] { claimed, next }, 0);
		DataManager.instance.Set("allPermanentSeasonsData", new[] { season });
		GoalService goals = GoalWorld();
		goals.UpdateGoals();
		Assert.Null(goals.GetClaimableGoalTargetData());

		// Enough cash makes the goal claimable; the claimed dialog's close completes it.
		UserData.current.AddCurrency(UserData.Currency.Cash, 100);
		Assert.Same(claimed, goals.GetClaimableGoalTargetData());
		goals.CompleteGoal(claimed);
		Assert.True(PlayerLoop.RunUntil(() => goals.easyGoalTargetData == next, 300));

		Assert.Equal(25, UserData.current.liquors);
		Assert.True(goals.IsGoalCompleted(GoalType.Easy, 0));
	}

	[Fact]
	public void WonFinaleCompletesTheSeasonAndTheNextSeasonStartsWithItsCashAndGoals()
	{
		GoalTargetData lastGoal = Goal(), nextSeasonGoal = Goal();
		Scene<EconomyService>();
		CrateData crate = WeightedLiquorCrate()
			.Set("_minimumCashReward", Equation("300"))
			.Set("_maximumCashReward", Equation("300"));
		var crateReference = new AssetReferenceCrateData();
		crateReference.Set("_path", "FinaleCrate").Set("_cachedAsset", crate);
		var bar = new FinaleBossData.RewardBar().Set("_barHealth", 100d).Set("_rewardCrateAssetReference", crateReference);
		var boss = Asset<FinaleBossData>().Set("_duration", 30f).Set("_rewardBars", new List<FinaleBossData.RewardBar> { bar });
		var bossReference = new AssetReferenceFinaleBossData();
		bossReference.Set("_path", "Boss").Set("_cachedAsset", boss);
		// The ended season's business: its content is released with the season.
		var shopReference = new AssetReferenceBusinessData();
		shopReference.Set("_cachedAsset", Asset<BusinessData>());
		var activeShop = new AssetReferenceActiveBusinessData();
		activeShop.Set("_cachedAsset", Asset<ActiveBusinessData>().Set("_businessDataAssetReference", shopReference));
		SeasonData first = Season(new[] { lastGoal }, 0).Set("_finaleBossDataAssetReference", bossReference)
			.Set("_activeBusinessesAssetReference", new[] { activeShop });
		// The next season's trade: the player's trader gives liquor for cash.
		CharacterData trader = Asset<CharacterData>().Set("_specialCharacter", SpecialCharacter.Ricky);
		UserData.current.AddUpgradeable(new Character(trader), false);
		TradeData trade = Asset<TradeData>().Set("_tradeCharacterAssetReference", new AssetReferenceCharacterData().Set("_cachedAsset", trader))
			.Set("_takesCurrency", UserData.Currency.Cash).Set("_takesQuantity", 10d).Set("_givesCurrency", UserData.Currency.Liquor).Set("_givesQuantity", 5d);
		trade.name = "LiquorForCash";
		SeasonData second = Season(new[] { nextSeasonGoal }, 500).Set("_availableTradeDataAssetReference", new[] { new AssetReferenceTradeData().Set("_cachedAsset", trade) });
		DataManager.instance.Set("allPermanentSeasonsData", new[] { first, second });
		DataManager.instance.Set("allPermanentBusinessesData", new BusinessData[0]);
		DataManager.instance.Set("audioConfigurationData", Asset<AudioConfigurationData>());
		GoalService goals = GoalWorld();
		Scene<TradeService>();
		Scene<SequenceService>();
		// The finale dialog's panels fade through their canvas groups; the busted title animates.
		FinaleCrateDialog finalePrefab = DialogPrefab<FinaleCrateDialog>("FinaleCrateDialog");
		foreach (string panel in new[] { "_continueButton", "_bustedText", "_rootContainer", "_seasonComplete", "_seasonCompleteText", "_bustedPanel", "_trunkPanel" })
		{
			object field = finalePrefab.Get(panel);
			GameObject panelObject = field as GameObject ?? ((Component)field).gameObject;
			panelObject.AddComponent<CanvasGroup>();
			if (panel == "_bustedText") panelObject.AddComponent<Animator>();
		}
		CrateCardRevealArt();
		DialogPrefab<NewSeasonDialog>("NewSeasonDialog");
		SeasonService seasons = SeasonService.instance;
		goals.UpdateGoals();
		goals.CompleteGoal(lastGoal, true);
		UserData.current.AddCurrency(UserData.Currency.Cash, 1000);

		// The boss was beaten (every bar cleared) when the game was left; at start the game
		// resumes the finale, which goes on to the finale crate.
		UserData.current.finaleBossState.barIndex = 1;
		seasons.ResumeBossFight();
		Assert.True(seasons.bossFightPending);
		FinaleCrateDialog crateDialog = UnityEngine.Object.FindObjectOfType<FinaleCrateDialog>();
		Assert.NotNull(crateDialog);
		// The crate's cash roll and its cash item (300 each, as a promo crate grants them), and
		// its one reward rolled by weight.
		Assert.Equal(1600, UserData.current.cash);
		Assert.Equal(7, UserData.current.liquors);

		// The dialog plays its busted frame and pans to the crate; the crate is opened by a crowbar
		// drag (touch input) and its cards tapped through, after which the dialog closes itself.
		Assert.True(PlayerLoop.RunUntil(() => (FinaleCrateDialog.FinaleSequence)crateDialog.Get("_finaleSequence") == FinaleCrateDialog.FinaleSequence.Reward, 600));
		Assert.Equal(0, UserData.current.seasonIndex);
		crateDialog.Close();
		Assert.True(PlayerLoop.RunUntil(() => UserData.current.seasonIndex == 1, 300));

		Assert.Same(second, seasons.currentSeasonData);
		Assert.False(shopReference.IsAssetLoaded);
		Assert.False(seasons.bossFightPending);
		Assert.Equal(500, UserData.current.cash);
		Assert.False(goals.IsGoalCompleted(GoalType.Easy, 0));
		Assert.Same(nextSeasonGoal, goals.easyGoalTargetData);
		// The trade offered as the season started (its trader's bubble shows) is still on offer.
		Assert.Same(trade, UserData.current.tradeState.currentTradeData);
		PlayerLoop.Run(2);
		Assert.Contains(FindObjects<NewSeasonDialog>(), d => d.gameObject.activeInHierarchy);
	}

	[Fact]
	public void ClaimedGoalGrantsItsCrateRolledByWeight()
	{
		GoalTargetData goal = Goal();
		var crateReference = new AssetReferenceCrateData();
		crateReference.Set("_path", "GoalCrate").Set("_cachedAsset", WeightedLiquorCrate());
		goal.Set("_rewardCrateAssetReference", crateReference);
		DataManager.instance.Set("allPermanentSeasonsData", new[] { Season(new[] { goal, Goal() }, 0) });
		DataManager.instance.Set("audioConfigurationData", Asset<AudioConfigurationData>());
		Scene<EconomyService>();
		GoalService goals = GoalWorld();
		DialogPrefab<CrateDialog>("CrateDialog");
		CrateCardRevealArt();
		goals.UpdateGoals();

		goals.CompleteGoal(goal);
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<CrateDialog>() != null, 10));
		Assert.Equal(7, UserData.current.liquors);
	}

	// The store's liquor crate (the timer crate) credits its liquor with the friends' bonus its card shows: one friend, one more.
	[Fact]
	public void TheLiquorCrateCreditsItsLiquorWithTheFriendsBonus()
	{
		DataManager.instance.Set("facebookFriendsConfigurationData", Shipped("data").LoadAsset<FacebookFriendsConfigurationData>("FacebookFriendsSettings.asset"));
		DataManager.instance.Set("audioConfigurationData", Asset<AudioConfigurationData>());
		Scene<EconomyService>();
		DialogPrefab<CrateDialog>("CrateDialog");
		CrateCardRevealArt();
		UserData.current.facebookConnectState.friendsCount = 1;

		ScreenManager.instance.RewardAndShowCrateDialog(WeightedLiquorCrate().Set("_crateType", CrateType.Timer), "Store", "Timer", "Crate Reward");
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<CrateDialog>() != null, 10));
		Assert.Equal(8, UserData.current.liquors);
	}

	[Fact]
	public void TheShippedFirstSeasonEndsIntoTheSecondWithItsCashAndGoals()
	{
		AssetBundle data = Shipped("data");
		List<SeasonData> shipped = data.LoadAsset<SeasonDataSortedList>("SeasonDataList.asset").SeasonData;
		DataManager.instance.Set("allPermanentSeasonsData", shipped.ToArray());
		DataManager.instance.Set("allPermanentBusinessesData", new BusinessData[0]);
		GoalService goals = GoalWorld();
		goals.UpdateGoals();
		Assert.Equal("EarnCash100", goals.easyGoalTargetData.name);
		// A season has a goal beyond those that end it: the goal panel, with the boss fight, hides
		// once every goal is done.
		Assert.All(shipped, season => Assert.True(season.totalGoalsInSeason > season.goalsUntilComplete));

		UserData.current.ResetOnAscension();
		goals.UpdateGoals();

		Assert.Same(shipped[1], SeasonService.instance.currentSeasonData);
		Assert.Equal(100, UserData.current.cash);
		Assert.Equal("EarnCash5000", goals.easyGoalTargetData.name);
	}

	[Fact]
	public void ShardsFromTheShippedGoalCrateUnlockTheLockedRepeaterOnItsCard()
	{
		AssetBundle data = Shipped("data");
		Shipped("costumes");
		Scene<EconomyService>();
		var lenny = data.LoadAsset<CharacterData>("Lenny.asset");
		DataManager.instance.Set("allShardDatas", data.LoadAsset<ShardDataList>("ShardDataList.asset").shardData);
		Assert.False(lenny.IsUnlocked());
		Assert.True(RepeaterUtilities.IsCharacterRepeater(lenny));

		// Goal crates hand out its shards, twice enough for the unlock.
		CrateData crate = data.LoadAsset<CrateData>("GoalCrate.asset");
		for (int i = 0; i < 2; i++)
		{
			CrateItemDataBase shards = crate.GetCrateContents().Find(item => item is ShardCrateItemData);
			shards.RewardPlayer(shards.GetRewardItemQuantity(), "Goal", "test");
		}
		Assert.True(ShardUtilities.CanAfford(lenny.shardData));

		// A tap on the locked card unlocks the character and starts its reveal on the map.
		var map = new GameObject("MapScreen");
		map.SetActive(false);
		_objects.Add(map);
		ScreenManager.instance.Set("_mapScreen", map.AddComponent<MapScreen>());
		Scene<BadgeNotificationService>();
		Scene<CharacterScreen>().GetType().GetMethod("HandleCharacterCardPressed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(UnityEngine.Object.FindObjectOfType<CharacterScreen>(), new object[] { new Character(lenny) });

		Assert.True(lenny.IsUnlocked());
		Assert.InRange(ShardUtilities.GetShardAmount("lennyshards"), 0, 9);
		Assert.True(ScreenManager.instance.inCharacterRevealSequence);
	}

	[Fact]
	public void TheShippedSeasonalPromoTurnsNewOnceTheFirstGoalIsDoneThoughTheOperatorsPromoWasClosed()
	{
		AssetBundle data = Shipped("data");
		DataManager.instance.Set("allPermanentSeasonsData", data.LoadAsset<SeasonDataSortedList>("SeasonDataList.asset").SeasonData.ToArray());
		DataManager.instance.Set("permanentPromoConfigurationData", data.LoadAsset<PromoConfigurationData>("PromoSettings.asset"));
		Scene<EconomyService>();
		Scene<SeasonService>();
		Scene<StoreService>().Set("_initialized", true);
		PromoService promos = Scene<PromoService>();
		var promo = (SeasonalPromoData)data.LoadAsset<PromoData>("StarterPackPromo.asset");
		Assert.False(promo.IsCriteriaMet(UserData.current.currentUserDataProgress, SeasonService.instance.currentSeasonData));
		// The operator's promo 0 closed for good, as its dialog dismisses it, leaves the season's own promo as it was.
		promos.DismissPromo(data.LoadAsset<GlobalPromoConfigurationData>("GlobalPromoConfigurationData.asset").GetPromoData(0));

		UserData.current.easyGoalState.CompleteGoalIndex(0);
		promos.Refresh();
		Assert.True(PlayerLoop.RunUntil(() => promos.GetActivePromo() != null, 10));
		Assert.Equal(PromoRepoState.NEW, promos.GetActivePromo().state);
	}

	[Fact]
	public void ThousandsReadWithTheShippedSuffix()
	{
		AssetBundle data = Shipped("data");
		if (typeof(LocalizationManager).Get("_instance") == null)
			LocalizationManager.Init(ScriptableObject.CreateInstance<LocalizationMetaData>());
		object library = LocalizationManager.Instance.Get("_currentLibrary");
		try
		{
			LocalizationManager.Instance.SetLibrary(data.LoadAsset<LocalizationLibrary>("english.asset"));
			DataManager.instance.Set("coreConfigurationData", data.LoadAsset<CoreConfigurationData>("CoreSettings.asset"));
			// The hard goal's 100000 cash, as its progress shows it.
			Assert.Equal("100.0K", FormattingUtilities.GetFormattedNumber(100000, true, true, 1));
		}
		finally
		{
			LocalizationManager.Instance.Set("_currentLibrary", library);
		}
	}

	[Fact]
	public void SimulatedTimeFiresATriggerDueInThePastWithoutGoingBack()
	{
		TimerService timer = TimerService.instance;
		timer.mode = TimerService.TimerServiceMode.SimulatedTime;
		timer.StartSimulation();
		DateTime start = timer.now;
		bool fired = false;
		// A new player's free trunk: due four hours after a collect time that never was.
		timer.CreateTrigger(start, DateTime.MinValue.AddHours(4), () => fired = true);
		PlayerLoop.Tick();

		Assert.True(fired);
		Assert.True(timer.now >= start);
	}

	[Fact]
	public void EndingASeasonStartsOneFinaleAtATimeAndTutorialsWaitForTheirSeason()
	{
		var boss = Asset<FinaleBossData>().Set("_duration", 30f)
			.Set("_rewardBars", new List<FinaleBossData.RewardBar> { new FinaleBossData.RewardBar(), new FinaleBossData.RewardBar() });
		var bossReference = new AssetReferenceFinaleBossData();
		bossReference.Set("_path", "Boss").Set("_cachedAsset", boss);
		SeasonData withFinale = Season(new[] { Goal() }, 0).Set("_finaleBossDataAssetReference", bossReference);
		SeasonData withoutFinale = Season(new[] { Goal() }, 0);
		DataManager.instance.Set("allPermanentSeasonsData", new[] { withoutFinale, withFinale });
		DataManager.instance.Set("coreConfigurationData", Asset<CoreConfigurationData>());
		DialogPrefab<FinaleBossFightDialog>("FinaleBossFightDialog");
		SeasonService seasons = Scene<SeasonService>();

		// A season without a finale cannot be ended.
		seasons.EndSeason();
		Assert.False(seasons.bossFightPending);

		// Ending the season resets the saved fight to its full time and opens the fight.
		UserData.current.seasonIndex = 1;
		UserData.current.finaleBossState.barIndex = 2;
		UserData.current.finaleBossState.damageInflicted = 40;
		seasons.EndSeason();
		PlayerLoop.Run(2);
		Assert.True(seasons.bossFightPending);
		Assert.Equal(0, UserData.current.finaleBossState.barIndex);
		Assert.Equal(0, UserData.current.finaleBossState.damageInflicted);
		Assert.Equal(30f, UserData.current.finaleBossState.secondsRemaining);
		Assert.Single(FindObjects<FinaleBossFightDialog>(), d => d.gameObject.activeInHierarchy);

		// While it runs, another end or resume neither restarts it nor opens a second fight.
		UserData.current.finaleBossState.barIndex = 1;
		seasons.EndSeason();
		seasons.ResumeBossFight();
		PlayerLoop.Run(2);
		Assert.Equal(1, UserData.current.finaleBossState.barIndex);
		Assert.Single(FindObjects<FinaleBossFightDialog>(), d => d.gameObject.activeInHierarchy);

		// The costume and shards tutorials wait for their seasons and let the queue go on.
		int ended = 0;
		seasons.TryRunCostumeFTUE(() => ended++);
		seasons.TryRunShardsFTUE(() => ended++);
		Assert.Equal(2, ended);
		Assert.False(UserData.current.hasSeenCostumeFTUE);
		Assert.False(UserData.current.hasSeenShardsFTUE);
	}

	[Fact]
	public void EndSeasonDialogAsShippedEndsTheSeasonOnItsYesTapOnceAndCloses()
	{
		var boss = Asset<FinaleBossData>().Set("_duration", 30f).Set("_rewardBars", new List<FinaleBossData.RewardBar> { new FinaleBossData.RewardBar() });
		var bossReference = new AssetReferenceFinaleBossData();
		bossReference.Set("_path", "Boss").Set("_cachedAsset", boss);
		DataManager.instance.Set("allPermanentSeasonsData", new[] { Season(new[] { Goal() }, 0).Set("_finaleBossDataAssetReference", bossReference) });
		DataManager.instance.Set("coreConfigurationData", Asset<CoreConfigurationData>());
		DialogPrefab<FinaleBossFightDialog>("FinaleBossFightDialog");
		SeasonService seasons = Scene<SeasonService>();

		// The dialog as the bundle ships it: its Yes button calls the dialog's OK handler.
		string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/StreamingAssets/AssetBundles/Android/Local/prefabs/Dialogs/EndSeasonDialog.prefab.json");
		var dialog = UnityEngine.Object.Instantiate((GameObject)AssetJson.LoadFile(file, typeof(GameObject), null)).GetComponent<EndSeasonDialog>();
		_objects.Add(dialog.gameObject);
		int closed = 0;
		dialog.onClosed += d => closed++;
		var yes = dialog.yesButton.GetComponent<UnityEngine.UI.Button>();
		yes.onClick.Invoke();
		Assert.Equal(1, closed);
		Assert.False(yes.interactable);
		yes.onClick.Invoke();
		PlayerLoop.Run(2);
		Assert.True(seasons.bossFightPending);
		Assert.Single(FindObjects<FinaleBossFightDialog>(), d => d.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BackendErrorRepliesAreReadByTheirErrorKey()
	{
		string serverTime = BackendServiceCallManager.DateTimeToServerTimeString(new DateTime(2026, 3, 1, 12, 30, 0));
		var maintenance = new BackendError(JsonMapper.ToObject("{\"success\":0,\"error\":\"MAINTENANCE_MODE\",\"serverTime\":\"" + serverTime + "\"}"));
		Assert.Equal(BackendError.BackendErrorTypeKey.MAINTENANCE_MODE, maintenance.type);
		Assert.Equal(new DateTime(2026, 3, 1, 12, 30, 0), maintenance.serverTime);
		Assert.Equal(string.Empty, maintenance.errorDescription);

		Assert.Equal(BackendError.BackendErrorTypeKey.UNKNOWN, new BackendError(JsonMapper.ToObject("{\"success\":0,\"error\":\"SOMETHING_NEW\"}")).type);
		Assert.Equal(BackendError.BackendErrorTypeKey.MALFORMED_RESPONSE, new BackendError(JsonMapper.ToObject("{\"success\":0}")).type);
		Assert.Equal(BackendError.BackendErrorTypeKey.NO_RESPONSE, new BackendError(JsonMapper.ToObject("{}")).type);
		Assert.Equal(DateTime.MinValue, new BackendError(JsonMapper.ToObject("{}")).serverTime);
	}

	[Fact]
	public void OperatorsRunningEventMakesTheEventPlayable()
	{
		DataManager.instance.Set("eventData", Asset<EventData>().Set("_eventID", new ImmutableString("streetfood1")).Set("_minimumRequiredSeason", 0).Set("_themeSettings", null));
		try
		{
			using (new StandInBackend("{\"eventUrls\":{\"eventId\":\"streetfood1\",\"startDate\":-60,\"expireDate\":1440}}"))
			{
				Scene<SeasonService>();
				EventService events = Scene<EventService>();
				events.Initialize();
				// The game controller's start asks for the event data.
				typeof(BaseGameController).GetMethod("InvokeOnInitialized", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(BaseGameController.instance, null);
				Assert.True(RunFor(TimeSpan.FromSeconds(10), () => events.currentState == EventGameState.Playable));
				Assert.InRange((events.activeEventManifest.utcEndTime - DateTime.UtcNow).TotalMinutes, 1430, 1441);
			}
		}
		finally
		{
			DataManager.instance.Set("eventData", null);
		}
	}

	[Fact]
	public void OperatorsNewsItemsAreReadByTheNewsService()
	{
		using (new StandInBackend("{\"news\":[{\"newsId\":7,\"forceView\":true,\"imageUrl\":\"\",\"body\":\"Street food week\",\"urlText\":\"\",\"url\":\"\"}]}"))
		{
			NewsService news = Scene<NewsService>();
			bool done = false;
			news.GetNews(() => done = true, () => done = true);
			Assert.True(RunFor(TimeSpan.FromSeconds(10), () => done));
			Assert.Equal(new[] { "7:Street food week" }, news.news.ConvertAll(n => n.id + ":" + n.text));
		}
	}

	[Fact]
	public void OperatorsCreditRidesOnThePlayersRepliesAndIsGrantedOnce()
	{
		using (new StandInBackend("{\"credits\":{\"1\":{\"sorry1\":{\"message\":\"Sorry\",\"creditItems\":{\"hashCoins\":50}}}}}"))
		{
			Scene<SequenceService>();
			var item = new GameObject("CreditItem");
			_objects.Add(item);
			DialogPrefab<CreditDialog>("CreditDialog").Set("_creditItemPrefab", item.AddComponent<CreditDialogItem>().gameObject);
			CreditService credits = Scene<CreditService>();
			credits.Set("_creditTypes", new List<CreditService.CreditTypeLookup> { new CreditService.CreditTypeLookup()
				.Set("_key", "hashCoins").Set("_type", new TypeReference().Set("_typeName", typeof(HashCoinsCredit).AssemblyQualifiedName)) });
			credits.Initialize();

			// Both replies to player 1 carry the grant (no save lists it as claimed yet); it is given once.
			for (int i = 0; i < 2; i++)
			{
				Assert.NotNull(Load(BackendServiceCallManager.instance.GenerateDefaultUserAuthenticationData()));
				RunFor(TimeSpan.FromSeconds(1), () => false);
			}
			Assert.Equal(50, UserData.current.hashCoins);
			Assert.Equal(new[] { "sorry1" }, UserData.current.claimedCreditIDs);
		}
	}

	[Fact]
	public void EventLeaderboardListsThePlayersSavedProgressAndRanksThemOnceTheEventHasEnded()
	{
		string saves = Path.Combine(Application.persistentDataPath, "Backend.json");
		BackendServiceCallManager calls = BackendServiceCallManager.instance;
		UserData.current.eventSummaryState.Set("eventID", "streetfood1").Set("progress", 500.0);
		UserData.current.eventSummaryState.hasBeenBucketed = true;
		Scene<GlobalLeaderboardService>();
		Scene<GlobalResultsLeaderboardService>();
		List<AbstractPlayer> players = null;
		LeaderboardServiceError failure = null;
		using (new StandInBackend("{\"eventUrls\":{\"eventId\":\"streetfood1\",\"startDate\":-60,\"expireDate\":1440}}", saves))
		{
			// Another player's device, then this one, saved their event progress (this player is known to the backend once it has).
			int saved = 0;
			foreach (var (device, cash) in new[] { ("other-device", 900), (calls.GetConnectorID(), 500) })
				calls.SaveUserData(device, "", calls.GetPlatform(), "user", "{\"user\":{\"userData\":{\"eventSummaryState\":{\"eventID\":\"streetfood1\",\"progress\":"
					+ cash + ".0,\"cashPerSecond\":0.0,\"updatedAt\":{\"~dateTicks\":" + DateTime.UtcNow.Ticks + "}}}}}", _ => saved++, _ => { });
			Assert.True(RunFor(TimeSpan.FromSeconds(10), () => saved == 2));
			GlobalLeaderboardService.instance.RequestPlayerProvider(provider => provider.RequestPlayers(list => players = new List<AbstractPlayer>(list), e => failure = e), e => failure = e);
			Assert.True(RunFor(TimeSpan.FromSeconds(10), () => players != null || failure != null));
			Assert.Null(failure?.ToString());
			Assert.All(players, p => Assert.StartsWith("Player ", p.name));
			Assert.Equal(new[] { "900", "500" }, players.ConvertAll(p => p.lifeTimeCashEarned.ToString()));

			// No final ranking while it runs.
			GlobalResultsLeaderboardService.instance.RequestPlayerProvider(provider => provider.RequestPlayers(list => { }, e => failure = e), e => failure = e);
			Assert.True(RunFor(TimeSpan.FromSeconds(10), () => failure != null));
			Assert.Equal(BackendError.BackendErrorTypeKey.EVENT_NOT_ENDED, failure.backendError.type);
		}
		players = null;
		using (new StandInBackend("{\"eventUrls\":{\"eventId\":\"streetfood1\",\"startDate\":-1440,\"expireDate\":-1}}", saves))
		{
			GlobalResultsLeaderboardService.instance.RequestPlayerProvider(provider => provider.RequestPlayers(list => players = new List<AbstractPlayer>(list), e => failure = e), e => failure = e);
			Assert.True(RunFor(TimeSpan.FromSeconds(10), () => players != null));
		}
		// The player's own row becomes their result, listed last.
		Assert.All(players, p => Assert.StartsWith("Player ", p.name));
		Assert.Equal(new[] { "900", "500" }, players.ConvertAll(p => p.lifeTimeCashEarned.ToString()));
		Assert.IsType<GlobalResultPlayer>(players[1]);
	}

	[Fact]
	public void GameServicesSignInLinksTheSaveAndAnotherDeviceLoadsItThroughTheLink()
	{
		try
		{
			using (new StandInBackend("{}"))
			{
				PlatformSyncService sync = Scene<PlatformSyncService>();
				JsonData first = Load(BackendServiceCallManager.instance.GenerateDefaultUserAuthenticationData());
				NPBinding.GameServices.LocalUser.Authenticate((success, error) => { });
				sync.OnGameServicesAuthResponseReceivedHandler(true, null, null);
				Assert.True(RunFor(TimeSpan.FromSeconds(10), () => GenericStore.instance.loadDataUsingGameServiceID));
				Assert.Equal(NPBinding.GameServices.LocalUser.Identifier, GenericStore.instance.gameServicesID);

				// Another device signed in to the same account loads this save.
				UserAuthenticationData other = BackendServiceCallManager.instance.GenerateDefaultUserAuthenticationData();
				other.platformId = "another-device";
				Assert.Equal((long)first["user"]["uid"], (long)Load(other)["user"]["uid"]);
			}
		}
		finally
		{
			NPBinding.GameServices.LocalUser.SignOut(null);
		}
	}

	// The shipped event's milestone goal (its economy's lifetime cash) follows the cash earned in the event once
	// the player enters the event's content.
	[Fact]
	public void EnteringTheShippedEventMakesItsMilestoneGoalFollowTheEventCash()
	{
		Shipped("data");
		Shipped("event");
		EventData eventData = AssetManager.Instance.GetAssetFromBundle<EventData>("event", "EventRoot.asset", null);
		DataManager.instance.Set("eventData", eventData).Set("eventEconomy", eventData.economy)
			.Set("allEventSeasonsData", eventData.seasons.SeasonData);
		try
		{
			Scene<EconomyService>();
			Scene<TradeService>();
			GoalWorld();
			SeasonService.instance.Initialize();
			UserData.current.contentMode = UserData.Content.TimeLimitedEvent;
			// With no cash earned yet, the logarithmic style shows no progress.
			eventData.milestoneSettings.Set("_distributionStyle", EventMilestoneSettings.DistributionStyle.Logarithmic);
			Assert.Equal(0f, eventData.milestoneSettings.GetCurrentTotalProgress());
			// An equation on the goal's variable hears each change once, also after its economy was set again (as a content change does).
			EconomyEquation follower = Equation(EventMilestoneList.LIFE_TIME_CASH_EARNED_GOAL_TYPE);
			int changes = 0;
			follower.onDependencyValueChanged += _ => changes++;
			follower.Evaluate();
			UserData.current.AddCurrency(UserData.Currency.Cash, 40);
			Assert.Equal(40, eventData.milestoneSettings.milestones.EvaluateGoalVariable());
			int once = changes;
			EconomyService.main.SetEconomy(DataManager.instance.economy);
			follower.Evaluate();
			changes = 0;
			UserData.current.AddCurrency(UserData.Currency.Cash, 40);
			Assert.Equal(once, changes);
		}
		finally
		{
			eventData.milestoneSettings.Set("_distributionStyle", EventMilestoneSettings.DistributionStyle.Even);
			DataManager.instance.Set("eventData", null).Set("eventEconomy", null).Set("allEventSeasonsData", null);
		}
	}

	// The operator's news, credit and promo as a player meets them on the start after the first (played through the
	// season's tutorial, to the shop's first collect): the forced news, read and closed
	// (waited for inside the start-up sequence), then the costume tutorial (the first season is its season), then the credit
	// of Lenny's shards queued behind it, then the HUD's promo. The tutorial hands Julian his suit, its finger leads to the suit's card in his
	// dialog, whose tap ends it; its costume bonuses list the suit's payout (x1, then x1.5 at the next level), and the map's
	// buttons come back.
	[Fact]
	public void OperatorsForcedNewsThenTheCostumeTutorialThenCreditThenPromoShowOnTheNextStart()
	{
		string data = Path.Combine(Path.GetTempPath(), "t-operator-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		string news = "\"news\":[{\"newsId\":1,\"forceView\":true,\"imageUrl\":\"\",\"body\":\"Street food week\",\"urlText\":\"Read more\",\"url\":\"http://www.studio.example/news\"}],"
			+ "\"globalPromo\":{\"main\":{\"title\":\"Weekend sale\",\"promoId\":0,\"dateStart\":-60,\"dateEnd\":2880}}";
		try
		{
			File.WriteAllText(Path.Combine(data, "Operator.json"), "{" + news + "}");
			ScreensAndPlotPointTests.PlayHostOn(data, "tap NextButton", "wait 1.5", "tap NextButton", "wait 2", "tap AcceptButton",
				"wait 1.5", "tap GoButton", "wait 1", "tap TextPanel", "tap TextPanel", "wait 1", "tap TextPanel", "wait 1",
				"tap Canvas/ScreenManager/MapScreen/MapScroller/MapContainer/BusinessList/MapPanelItemRight(Clone)/BuyButton #2", "wait 1.5",
				"tap ContinueButton", "wait 10", "tap CollectButton", "wait 2");
			File.WriteAllText(Path.Combine(data, "Operator.json"), "{" + news + ",\"credits\":{\"1\":{\"sorry1\":{\"message\":\"Sorry\",\"creditItems\":{\"shard\":{\"shard\":\"lennyshards\",\"amount\":7}}}}}}");
			string[] screens = ScreensAndPlotPointTests.PlayHostOn(data, "wait 1", "screen", "tap UrlButton", "wait 1", "tap CloseButton", "wait 1", "screen", "tap TextPanel",
				"tap CharacterScreenButton", "wait 1", "tap Canvas/ScreenManager/CharacterScreen/Scroller/Content/CharacterList/CharacterCard(Clone) #1", "wait 1",
				"screen", "tap CostumeCard_PagedElement1", "tap TextPanel", "tap CostumeBonusesButton", "wait 1", "screen", "tap BonusListingDialog/CloseButton",
				"tap UpgradeCharacterCardDialog/CloseButton", "tap CloseButton", "wait 1", "screen",
				"tap OkButtonHolder", "wait 1", "tap Container", "wait 1", "screen").Split(new[] { "> screen" }, StringSplitOptions.None);
			Assert.Contains("[over] NewsDialog\n  \"Street food week\"", screens[1]);
			Assert.Contains("tap TextPanel  \"Julian\"  \"A new suit! Let's go and try it on.\"", screens[2]);
			Assert.Contains("tap CostumeCard_PagedElement1  \"SHARP SUIT\"  \"Common\"  \"1\"  \"0/2\"  (finger)", screens[3]);
			Assert.Contains("\"SHARP SUIT\"\n  \"x1\"\n  \"x1.5\"", screens[4]);
			Assert.Contains("[over] CreditDialog", screens[5]);
			Assert.Contains("\"7 Lenny Shards\"", screens[5]);
			Assert.Contains("tap AutoCollectBuyButton", screens[5]);
			Assert.Contains("[over] SeasonalPromoDialog", screens[6]);
			Assert.Contains("\"Weekend sale\"", screens[6]);
			Assert.Contains("for only $2.99!\"", screens[6]);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}

	// Loads the user's save through the backend and returns the reply.
	static JsonData Load(UserAuthenticationData authentication)
	{
		JsonData reply = null;
		BackendServiceCallManager.instance.LoadUserData(authentication, string.Empty, 0, r => reply = r, e => { });
		RunFor(TimeSpan.FromSeconds(10), () => reply != null);
		return reply;
	}

	[Fact]
	public void GoalSlotsFillFromTheSeasonChainsAndMoveOnWhenAGoalIsCompleted()
	{
		GoalTargetData easy1 = Goal(), easy2 = Goal(), medium1 = Goal();
		var season = Asset<SeasonData>()
			.Set("_maxSimultaneousGoals", 2)
			.Set("_easyGoalsAssetReference", new[] { GoalReference(easy1), GoalReference(easy2) })
			.Set("_mediumGoalsAssetReference", new[] { GoalReference(medium1) })
			.Set("_hardGoalsAssetReference", new AssetReferenceGoalTargetData[0]);
		DataManager.instance.Set("allPermanentSeasonsData", new[] { season });
		SeasonService seasons = Scene<SeasonService>();
		GoalService goals = Scene<GoalService>();
		Scene<StoreService>();
		Scene<PromoService>();

		Assert.Equal(GoalType.Medium, seasons.GetTypeForGoal(medium1));
		Assert.Equal(1, seasons.GetGoalIndexForChain(easy2, GoalType.Easy));
		Assert.Equal(-1, seasons.GetGoalIndexForChain(easy2, GoalType.Medium));
		Assert.Null(seasons.GetGoalTargetData(GoalType.Easy, 2));

		goals.UpdateGoals();
		Assert.Same(easy1, goals.easyGoalTargetData);
		Assert.Same(medium1, goals.mediumGoalTargetData);
		Assert.Null(goals.hardGoalTargetData);

		goals.CompleteGoal(easy1, true);
		Assert.True(goals.IsGoalCompleted(GoalType.Easy, 0));
		Assert.Same(easy2, goals.easyGoalTargetData);
		Assert.Same(medium1, goals.mediumGoalTargetData);
	}

	// The season asset with its easy goals and the cash a new season starts with.
	static SeasonData Season(GoalTargetData[] easyGoals, double startingCash)
	{
		return Asset<SeasonData>()
			.Set("_startingCash", startingCash)
			.Set("_maxSimultaneousGoals", 1)
			.Set("_goalPlotPoints", new List<SeasonData.GoalPlotPointData>())
			.Set("_easyGoalsAssetReference", Array.ConvertAll(easyGoals, GoalReference))
			.Set("_mediumGoalsAssetReference", new AssetReferenceGoalTargetData[0])
			.Set("_hardGoalsAssetReference", new AssetReferenceGoalTargetData[0]);
	}

	// The art configuration's card reveal that every crate dialog places.
	void CrateCardRevealArt()
	{
		var reveal = new GameObject("CrateCardReveal");
		reveal.SetActive(false);
		_objects.Add(reveal);
		reveal.AddComponent<CrateCardReveal>();
		var art = Asset<ArtConfigurationData>();
		art.crateCardRevealPrefab = new AssetReferencePrefab();
		art.crateCardRevealPrefab.Set("_path", "CrateCardReveal").Set("_cachedAsset", reveal);
		var artReference = new AssetReferenceArtConfigurationData();
		artReference.Set("_path", "Art").Set("_cachedAsset", art);
		DataManager.instance.Set("coreConfigurationData", Asset<CoreConfigurationData>().Set("_artConfigurationData", artReference));
	}

	// A crate of one reward from two liquor entries: 5 liquor never drawn (weight 0), 7 always.
	static CrateData WeightedLiquorCrate()
	{
		var entries = new List<WeightedCrateContents>();
		foreach (string amount in new[] { "5", "7" })
		{
			var liquor = Asset<LiquorsCrateItemData>().Set("_rewardQuantityMin", Equation(amount)).Set("_rewardQuantityMax", Equation(amount));
			entries.Add(new WeightedCrateContents().Set("_weight", Equation(amount == "5" ? "0" : "1")).Set("_item", liquor));
		}
		return Asset<CrateData>().Set("_numberOfRewards", 1).Set("_contents", entries).Set("_minimumCashReward", null).Set("_maximumCashReward", null);
	}

	// The services of the map scene that goals run through.
	GoalService GoalWorld()
	{
		Scene<SeasonService>();
		Scene<StoreService>();
		Scene<PromoService>();
		Scene<HudManager>();
		Scene<LocalNotificationService>();
		return Scene<GoalService>();
	}

	static EconomyEquation Equation(string source)
	{
		return Asset<EconomyEquation>().Set("_equation", SoltaVex.Frameworks.Rawhide.RawhideEquation.Create(source));
	}

	// A goal asset that asks for a fixed cash amount (no equation set in its data).
	static GoalTargetData Goal()
	{
		return Asset<GoalTargetData>().Set("_cashRequired", 100d).Set("_dynamicCashCollectRequired", null).Set("_rewardAmount", null);
	}

	static AssetReferenceGoalTargetData GoalReference(GoalTargetData goal)
	{
		var reference = new AssetReferenceGoalTargetData();
		reference.Set("_path", goal.name).Set("_cachedAsset", goal);
		return reference;
	}

	#endregion

	/// <summary>
	/// The assets a bundle would hold, by name: what a reference loads again after it was unloaded.
	/// </summary>
	sealed class AssetShelf : IABTestService
	{
		public readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

		public T LoadFromABTest<T>(string assetName) where T : UnityEngine.Object
		{
			UnityEngine.Object asset;
			return assets.TryGetValue(assetName, out asset) ? asset as T : null;
		}

		public System.Collections.IEnumerator LoadFromABTestAsync<T>(string assetName, Action<T> onComplete) where T : UnityEngine.Object
		{
			onComplete(LoadFromABTest<T>(assetName));
			yield break;
		}

		public void ApplyJSONDiff(UnityEngine.Object asset, string assetName)
		{
		}
	}

	/// <summary>
	/// The game's backend on this machine (127.0.0.1): answers each route with the reply a test
	/// gives it, or a bare success.
	/// </summary>
	sealed class LocalBackend : IDisposable
	{
		public readonly Dictionary<string, string> replies = new Dictionary<string, string>();
		readonly System.Net.HttpListener _listener = new System.Net.HttpListener();
		readonly object _previous;

		public LocalBackend()
		{
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string root = "http://127.0.0.1:" + port + "/";
			_listener.Prefixes.Add(root);
			_listener.Start();
			_listener.BeginGetContext(Answer, null);

			var config = Asset<BackendServiceCallConfiguration>();
			object uri = config.Get("_mobileUri");
			uri.Set("_rootUri_PROD", root);
			config.Set("_mobileUri", uri).Set("_getFriendsListRoute", "friends");
			_previous = typeof(BackendServiceCallConfiguration).Get("_main");
			typeof(BackendServiceCallConfiguration).Set("_main", config);
		}

		void Answer(IAsyncResult result)
		{
			System.Net.HttpListenerContext context;
			try { context = _listener.EndGetContext(result); }
			catch (Exception) { return; }
			_listener.BeginGetContext(Answer, null);
			string route = context.Request.Url.AbsolutePath.Trim('/');
			string body;
			lock (replies)
				if (!replies.TryGetValue(route, out body)) body = "{\"success\":1}";
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			typeof(BackendServiceCallConfiguration).Set("_main", _previous);
			_listener.Close();
		}
	}

	/// <summary>
	/// The backend stand-in on this machine, with what the operator sets and, when given, the file of the saves it
	/// holds; the game's backend settings name its routes as the host registers them.
	/// </summary>
	sealed class StandInBackend : IDisposable
	{
		static readonly (string field, BackendServer.Route kind)[] Routes =
		{
			("_loadUserDataRoute", BackendServer.Route.LoadUser), ("_saveUserDataRoute", BackendServer.Route.SaveUser),
			("_getEventDataRoute", BackendServer.Route.EventData), ("_getEventTeaserRoute", BackendServer.Route.EventTeaser),
			("_getNews", BackendServer.Route.News), ("_getUsername", BackendServer.Route.Username),
			("_getNonFriendsLeaderboardRoute", BackendServer.Route.Leaderboard), ("_getEndOfEventLeaderboardRoute", BackendServer.Route.EventResults),
			("_getGameServiceDetails", BackendServer.Route.GameService), ("_addGameServicesID", BackendServer.Route.LinkGameService)
		};
		readonly BackendServer _server;
		readonly object _previous;

		public StandInBackend(string operatorJson, string saveFile = null)
		{
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string operatorFile = Path.Combine(Application.persistentDataPath, "Operator.json");
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(operatorFile, operatorJson);
			_server = new BackendServer(port, saveFile, operatorFile);
			var config = Asset<BackendServiceCallConfiguration>();
			object uri = config.Get("_mobileUri");
			uri.Set("_rootUri_PROD", _server.rootUri);
			config.Set("_mobileUri", uri);
			foreach (var (field, kind) in Routes)
			{
				config.Set(field, field.TrimStart('_'));
				_server.AddRoute(field.TrimStart('_'), kind);
			}
			_server.Start();
			_previous = typeof(BackendServiceCallConfiguration).Get("_main");
			typeof(BackendServiceCallConfiguration).Set("_main", config);
		}

		public void Dispose()
		{
			typeof(BackendServiceCallConfiguration).Set("_main", _previous);
			_server.Dispose();
		}
	}

	// Ticks the engine until the condition holds or the real time runs out (replies over HTTP take real time).
	static bool RunFor(TimeSpan limit, Func<bool> condition)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed > limit) return false;
			PlayerLoop.Tick();
			// a frame's time, so the game's request timeouts count real time, as on a device
			System.Threading.Thread.Sleep((int)(PlayerLoop.frameTime * 1000));
		}
		return true;
	}

	static T[] FindObjects<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}
}
