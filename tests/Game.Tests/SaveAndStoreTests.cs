/*
 * Runs the game's own save, currency and store classes in the test process and checks what they
 * keep, grant and refuse. The helpers share global state. FreshDataFolder points
 * Application.persistentDataPath at a new temporary folder. StartAndLoad and FreshPlayer reset the
 * GenericStore singleton and rebuild its "user" root, so each call replaces UserData.current, and
 * EnsureStoreData fills the DataManager entries the store dialogs read. LocalBackend is an HTTP
 * listener on a free loopback port that swaps in a backend configuration pointed at itself and
 * restores the old one on Dispose. Tests that replace DataManager entries or static fields keep
 * the old values and put them back at the end or in finally blocks, and
 * PlayerLoop.DestroySceneObjects removes what they created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using SoltaVex.GenericStore;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SaveAndStoreTests
{
	static string FreshDataFolder()
	{
		// The Guid in "N" form (hex digits, no dashes) gives every call its own folder, so a save
		// written in one test is never read by another; the caller deletes the folder at its end.
		string folder = Path.Combine(Path.GetTempPath(), "t-store-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Application.persistentDataPath = folder;
		return folder;
	}

	// What the "Loading" scene does at each start: GameController.Awake → SetupGenericStore, then
	// LoadGame → GenericStore.Initialize + LoadAsync(OnGenericStoreLoaded), whose success path takes the
	// "user", "progress" and "event" roots.
	static User StartAndLoad(out GSError loadError)
	{
		// Reset first, so a second call in the same test acts as a new launch instead of reusing
		// the data already loaded.
		GenericStore.instance.Reset();
		var holder = new GameObject("GameController");
		// An inactive GameObject does not run Awake on components added to it, so only the store
		// setup invoked below runs, not the controller's other start-up work; SetupGenericStore is
		// non-public, hence the reflection.
		holder.SetActive(false);
		GameController controller = holder.AddComponent<GameController>();
		typeof(GameController).GetMethod("SetupGenericStore", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, null);
		UnityEngine.Object.DestroyImmediate(holder);

		bool loaded = false;
		GSError error = null;
		GenericStore.instance.Initialize();
		// The callback only records that the load ended and its error; RunUntilAnswered keeps the
		// game loop ticking until that happens or its limit is reached.
		GenericStore.instance.LoadAsync((method, e) => { loaded = true; error = e; });
		Assert.True(RunUntilAnswered(() => loaded));
		// The error is handed back rather than asserted: against a backend that fails every route
		// the load still yields data, and only callers that expect a clean answer check it for
		// null.
		loadError = error;
		Assert.NotNull(GenericStore.instance.data);
		// Get with a factory returns the root saved under that key or builds a new one; all three
		// roots are fetched, and the user's content mode is set to Permanent so calls without a
		// content argument use the permanent wallets.
		User user = GenericStore.instance.Get(() => new User(), "user");
		GenericStore.instance.Get(() => new UserProgressData(), "progress");
		GenericStore.instance.Get(() => new UserProgressData(), "event");
		user.userData.contentMode = UserData.Content.Permanent;
		return user;
	}

	static void SaveAndWait()
	{
		bool saved = false;
		// The save's error is ignored; the helper only waits until the callback has run.
		GenericStore.instance.SaveAsync(e => saved = true);
		Assert.True(RunUntilAnswered(() => saved));
	}

	[Fact]
	public void SaveAndStore_CurrenciesAndGoalProgressSurviveASaveAndALoad()
	{
		string folder = FreshDataFolder();
		DataManager dataManager = DataManager.instance;
		// DataManager is shared by every test, so the character lists replaced below are kept here
		// and put back after the using block.
		object oldCharacters = dataManager.Get("allPermanentCharactersData"), oldEventCharacters = dataManager.Get("allEventCharactersData");
		// The backend is down (it answers every call with an error): the device's copy is the save.
		using (new LocalBackend())
		{
			GSError error;
			User user = StartAndLoad(out error);
			UserData data = user.userData;
			// A new folder holds no save, so cash starts at zero.
			Assert.Equal(0d, data.GetCurrencyQuantity(UserData.Currency.Cash));

			data.AddCurrency(UserData.Currency.Cash, 1234.5, false);
			data.AddCurrency(UserData.Currency.Liquor, 42, false);
			data.AddCurrency(UserData.Currency.HashCoins, 17, false);
			// Liquor ends at 42 - 2 = 40, and the removal is what counts as liquor spent (2) in
			// the easy goal state checked after the reload.
			data.RemoveCurrency(UserData.Currency.Liquor, 2, false);
			DateTime lastActive = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
			data.permanentUserDataProgress.lastActiveTime = lastActive;
			data.permanentUserDataProgress.seasonIndex = 2;
			// Cash for the time-limited event goes to a separate wallet: the reload shows 7 there
			// and still 1234.5 in the permanent one.
			data.AddCurrency(UserData.Currency.Cash, 7, false, contentMode: UserData.Content.TimeLimitedEvent);
			var character = ScriptableObject.CreateInstance<CharacterData>();
			character.name = "Bruno";
			// The only permanent character and no event characters are listed, which is what
			// Assert.Single below relies on after the reload.
			dataManager.Set("allPermanentCharactersData", new[] { character }).Set("allEventCharactersData", new CharacterData[0]);
			data.AddUpgradeable(new Character(character), false);
			SaveAndWait();

			// A new start of the game on the same device.
			UserData.current = null;
			// UserData.current was cleared first, so the reload has to build a new UserData, as
			// Assert.NotSame checks.
			User reloaded = StartAndLoad(out error);
			UserData again = reloaded.userData;
			Assert.NotSame(data, again);
			Assert.Equal(1234.5, again.GetCurrencyQuantity(UserData.Currency.Cash));
			Assert.Equal(40d, again.GetCurrencyQuantity(UserData.Currency.Liquor));
			Assert.Equal(17d, again.GetCurrencyQuantity(UserData.Currency.HashCoins));
			Assert.Equal(7d, again.GetCurrencyQuantity(UserData.Currency.Cash, UserData.Content.TimeLimitedEvent));
			Assert.Equal(1234.5, again.permanentUserDataProgress.easyGoalState.cashCollected);
			Assert.Equal(2d, again.permanentUserDataProgress.easyGoalState.liquorSpent);
			Assert.Equal(lastActive, again.permanentUserDataProgress.lastActiveTime);
			Assert.Equal(2, again.permanentUserDataProgress.seasonIndex);
			// The saved season index also shows as the store's current season after the load.
			Assert.Equal(2, GenericStore.instance.currentSeasonLocalData);
			Character held = again.GetUpgradeableFromData(character) as Character;
			Assert.NotNull(held);
			// A character added once is held at level 1.
			Assert.Equal(1, held.level);
			Assert.Single(again.permanentUserDataProgress.characters);
			// Only GSObjects are made from a save's type names.
			Assert.Throws<FormatException>(() => new JSONParser().RootDeserialize(SoltaVex.ThirdParty.LitJson.JsonMapper.ToObject("{\"~type\":\"System.Text.StringBuilder\",\"~guid\":\"g\"}")));
		}
		// The previous character lists go back before the store and the folder are dropped.
		dataManager.Set("allPermanentCharactersData", oldCharacters).Set("allEventCharactersData", oldEventCharacters);
		GenericStore.instance.Reset();
		Directory.Delete(folder, true);
	}

	// A player of a fresh game: an empty save in memory, as OnGenericStoreLoaded makes it for a new device.
	static UserData FreshPlayer()
	{
		// Initialize without LoadAsync reads neither disk nor network, so the "user" root is built
		// new and empty.
		GenericStore.instance.Reset();
		GenericStore.instance.Initialize();
		User user = GenericStore.instance.Get(() => new User(), "user");
		UserData data = user.userData;
		// Building the user makes its data UserData.current, the player whose wallets the store
		// dialogs below change.
		Assert.Same(data, UserData.current);
		data.contentMode = UserData.Content.Permanent;
		return data;
	}

	/// <summary>
	/// Each entry is filled only when missing, so repeated calls across tests keep whatever an
	/// earlier call or test set.
	/// </summary>
	static void EnsureStoreData()
	{
		DataManager data = DataManager.instance;
		if (data.audioConfigurationData == null)
			data.Set("audioConfigurationData", ScriptableObject.CreateInstance<AudioConfigurationData>());
		if (data.uiLocalizationSettings == null)
			data.Set("uiLocalizationSettings", ScriptableObject.CreateInstance<UILocalizationSettings>());
		if (data.lootConfigurationData == null)
		{
			var liquorLoot = ScriptableObject.CreateInstance<CurrencyLootType>().Set("_currency", UserData.Currency.Liquor);
			// The loot item is a template: inactive so its components do not run, and kept across
			// scene loads like a loaded asset.
			var lootItem = new GameObject("LootItem", typeof(RectTransform), typeof(LootItemDisplay));
			lootItem.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(lootItem);
			data.Set("lootConfigurationData", ScriptableObject.CreateInstance<LootConfigurationSettings>().Set("_liquorType", liquorLoot).Set("_lootItemPrefab", lootItem));
		}
		// The private static field is read directly, so the check does not go through the Instance
		// property.
		if (typeof(LocalizationManager).Get("_instance") == null || LocalizationManager.Instance.currentLibrary == null)
		{
			LocalizationManager.Init(ScriptableObject.CreateInstance<LocalizationMetaData>());
			LocalizationManager.Instance.SetLibrary(ScriptableObject.CreateInstance<LocalizationLibrary>());
		}
	}

	[Fact]
	public void SaveAndStore_BuyingLiquorWithHashCoinsTakesTheCoinsAndGrantsTheLiquor()
	{
		EnsureStoreData();
		UserData player = FreshPlayer();
		player.AddCurrency(UserData.Currency.HashCoins, 50, false);
		var card = ScriptableObject.CreateInstance<StoreLiquorCardData>()
			.Set("_purchaseCurrency", UserData.Currency.HashCoins).Set("_purchasePrice", 30d).Set("_liquorRewardQuantity", 100);
		card.name = "LiquorPack";

		// A loot HUD is in the scene for the bought liquor's fly-to animation, whose end the
		// offset check below waits for.
		new GameObject("LootHud", typeof(RectTransform), typeof(LootHudManager));
		var dialogObject = new GameObject("SmallCardDialog", typeof(RectTransform), typeof(SmallCardDialog));
		SmallCardDialog dialog = dialogObject.GetComponent<SmallCardDialog>();
		dialog.Setup(card);
		dialog.OnBuyButtonPressed();

		Assert.Equal(20d, player.GetCurrencyQuantity(UserData.Currency.HashCoins));
		Assert.Equal(100d, player.GetCurrencyQuantity(UserData.Currency.Liquor));
		Assert.Equal(30d, player.permanentUserDataProgress.easyGoalState.hashCoinsSpent);
		// The bar shows the liquor once the loot has flown to it.
		Assert.Equal(0d, player.GetCurrencyQuantityWithOffset(UserData.Currency.Liquor));
		// The liquor is owned at once, but the shown amount starts at 0 and reaches 100 only when
		// the animation is done.
		Assert.True(PlayerLoop.RunUntil(() => player.GetCurrencyQuantityWithOffset(UserData.Currency.Liquor) == 100d, 2000));

		// 20 coins do not buy a 30-coin pack: nothing is taken or given, the coin upsell opens instead.
		new GameObject("ScreenManager", typeof(RectTransform), typeof(ScreenManager));
		// The upsell dialog's prefab must be in DataManager's dialog map for the ScreenManager to
		// open it; it appears on a later tick, hence the wait.
		AddDialogPrefab<HashcoinUpsellDialog>("HashcoinUpsellDialog");
		dialogObject = new GameObject("SmallCardDialog", typeof(RectTransform), typeof(SmallCardDialog));
		dialogObject.GetComponent<SmallCardDialog>().Setup(card);
		dialogObject.GetComponent<SmallCardDialog>().OnBuyButtonPressed();
		Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<HashcoinUpsellDialog>() != null, 50));
		Assert.Equal(20d, player.GetCurrencyQuantity(UserData.Currency.HashCoins));
		Assert.Equal(100d, player.GetCurrencyQuantity(UserData.Currency.Liquor));
		PlayerLoop.DestroySceneObjects();
	}

	[Fact]
	public void SaveAndStore_BuyingAStoreCardTakesItsPriceWhichRisesWithEachPurchaseAndGrantsTheCard()
	{
		EnsureStoreData();
		UserData player = FreshPlayer();
		player.AddCurrency(UserData.Currency.HashCoins, 30, false);
		DataManager data = DataManager.instance;
		// These globals are replaced below and restored in finally.
		object oldStore = data.Get("storeConfigurationData"), oldCore = data.Get("coreConfigurationData");
		object oldEconomyService = typeof(EconomyService).Get("_main");
		try
		{
			// Worked prices: with 0 bought the first card costs 10 (30 → 20 coins), with 1 bought
			// the second costs 15 (20 → 5), and with 2 bought the third costs 20, more than the 5
			// left.
			data.Set("storeConfigurationData", ScriptableObject.CreateInstance<StoreConfigurationData>()
				.Set("_commonCardCost", EconomyEquation.Create("commonCardCost", "10 + 5 * numberPurchased"))
				.Set("_commonCardCurrency", UserData.Currency.HashCoins));
			// The art settings: a backing for common character cards.
			var art = ScriptableObject.CreateInstance<ArtConfigurationData>();
			var backing = new AssetReferenceSprite();
			backing.Set("_cachedAsset", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
			// The card dialog's art for common characters; one 4×4 sprite serves as every backing.
			art.characterRaritySettings.Add(new RaritySettings().Set("_rarity", ItemRarity.Common).Set("_panelBackingSprite", backing).Set("_cardBackingSprite", backing).Set("_cardBackingSpriteMini", backing));
			var core = ScriptableObject.CreateInstance<CoreConfigurationData>();
			// The core settings' art reference is given an already cached asset, so no asset
			// loading is needed.
			core.Get("_artConfigurationData").Set("_cachedAsset", art);
			data.Set("coreConfigurationData", core);
			// An EconomyService with an empty Economy is set up before any price equation is
			// evaluated; the old static instance is restored in finally.
			new GameObject("EconomyService").AddComponent<EconomyService>().SetEconomy(ScriptableObject.CreateInstance<Economy>());
			var bruno = ScriptableObject.CreateInstance<CharacterData>();
			bruno.name = "Bruno";

			var dialog = new GameObject("StoreCardDialog", typeof(RectTransform), typeof(StoreCardDialog)).GetComponent<StoreCardDialog>();
			dialog.Setup(new Character(bruno));
			dialog.HandleBuyButtonPressed();
			Assert.Equal(20d, player.hashCoins);
			// The granted card is counted under the character data's name.
			Assert.Equal(1, player.cards.GetCardAmount("Bruno"));

			dialog.HandleBuyButtonPressed();
			Assert.Equal(5d, player.hashCoins);
			Assert.Equal(2, player.cards.GetCardAmount("Bruno"));

			// The third costs 20: nothing is taken or given, the player is told instead.
			new GameObject("ScreenManager", typeof(RectTransform), typeof(ScreenManager));
			// The plain dialog's prefab, which the failed third purchase opens to tell the player.
			AddDialogPrefab<BasicDialog>("BasicDialog");
			dialog.HandleBuyButtonPressed();
			Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<BasicDialog>() != null, 50));
			Assert.Equal(5d, player.hashCoins);
			Assert.Equal(2, player.cards.GetCardAmount("Bruno"));
		}
		finally
		{
			data.Set("storeConfigurationData", oldStore).Set("coreConfigurationData", oldCore);
			PlayerLoop.DestroySceneObjects();
			typeof(EconomyService).Set("_main", oldEconomyService);
		}
	}

	// The shipped prices: each store card by its own equation of the cards bought (an unset one took whichever equation
	// happened to be loaded), the missing cards of an upgrade by the variables the code passes.
	[Fact]
	public void SaveAndStore_ShippedCardPricesFollowTheirEquations()
	{
		UserData player = FreshPlayer();
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "src", "StreamingAssets"))) dir = Path.GetDirectoryName(dir);
		AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(dir, "src/StreamingAssets/AssetBundles/Android/Local/data"));
		object oldEconomyService = typeof(EconomyService).Get("_main");
		try
		{
			new GameObject("EconomyService").AddComponent<EconomyService>().SetEconomy(ScriptableObject.CreateInstance<Economy>());
			var store = bundle.LoadAsset<StoreConfigurationData>("StoreSettings.asset");
			// The expected figures are what the shipped equations give for these inputs; each card
			// kind evaluates its own equation.
			Assert.Equal(200d, store.commonCardCost.Evaluate(new Dictionary<string, double> { { "numberPurchased", 1 } }));
			Assert.Equal(20d, store.epicCardCost.Evaluate(new Dictionary<string, double> { { "numberPurchased", 2 } }));
			Assert.Equal(3d, bundle.LoadAsset<CoreConfigurationData>("CoreSettings.asset").GetMissingBusinessCardHashcoinCost(2));
		}
		finally
		{
			// Unload(true) also unloads the assets taken from the bundle.
			bundle.Unload(true);
			PlayerLoop.DestroySceneObjects();
			typeof(EconomyService).Set("_main", oldEconomyService);
		}
	}

	[Fact]
	public void SaveAndStore_AffordingOffsetsAndWalletsFollowTheContentBeingPlayed()
	{
		UserData player = FreshPlayer();
		player.AddCurrency(UserData.Currency.Cash, 100, false);
		player.AddCurrency(UserData.Currency.HashCoins, 10, false);
		// Starting wallets: 100 permanent cash, 10 coins, and 5 cash for the event.
		player.AddCurrency(UserData.Currency.Cash, 5, false, contentMode: UserData.Content.TimeLimitedEvent);

		// Affording: exactly enough is enough; real money is never checked against a wallet.
		Assert.True(player.CanAfford(UserData.Currency.Cash, 100));
		Assert.False(player.CanAfford(UserData.Currency.Cash, 100.5));
		// USD is real money and is affordable even at 1e9, so its price is never checked against a
		// wallet.
		Assert.True(player.CanAfford(UserData.Currency.USD, 1e9));

		// Cash and liquor belong to the content being played, coins to the player.
		int cashEvents = 0;
		player.onCashChanged += (d, amount) => cashEvents++;
		// While the event is played, cash reads the event's 5 and coins the same 10, so 6 cash is
		// out of reach.
		player.contentMode = UserData.Content.TimeLimitedEvent;
		Assert.Equal(5d, player.GetCurrencyQuantity(UserData.Currency.Cash));
		Assert.Equal(10d, player.GetCurrencyQuantity(UserData.Currency.HashCoins));
		Assert.False(player.CanAfford(UserData.Currency.Cash, 6));
		player.AddCurrency(UserData.Currency.Cash, 1, false, contentMode: UserData.Content.Permanent);
		// Cash added to the permanent wallet while the event is played raises no cash-changed
		// event.
		Assert.Equal(0, cashEvents);
		player.contentMode = UserData.Content.Permanent;
		Assert.Equal(101d, player.GetCurrencyQuantity(UserData.Currency.Cash));

		// Offsets change what is shown, per group and per content, never what is owned.
		int offsetEvents = 0;
		player.onCurrencyOffsetChanged += (currency, content) => offsetEvents++;
		// AddCurrencyOffset returns a group id, and passing that id adds to the same group: -40
		// and -10 share one group, -1 is another, so 101 - 51 = 50 is shown.
		int group = player.AddCurrencyOffset(UserData.Currency.Cash, -40);
		player.AddCurrencyOffset(UserData.Currency.Cash, -10, group);
		int other = player.AddCurrencyOffset(UserData.Currency.Cash, -1);
		Assert.NotEqual(group, other);
		Assert.Equal(50d, player.GetCurrencyQuantityWithOffset(UserData.Currency.Cash));
		// Offsets are kept per content, so the event's 5 is unchanged.
		Assert.Equal(5d, player.GetCurrencyQuantityWithOffset(UserData.Currency.Cash, UserData.Content.TimeLimitedEvent));
		Assert.Equal(101d, player.GetCurrencyQuantity(UserData.Currency.Cash));
		player.ClearCurrencyOffset(group);
		// Clearing the group drops its -50, leaving 101 - 1 = 100; clearing the currency with
		// Content.None then removes the last offset.
		Assert.Equal(100d, player.GetCurrencyQuantityWithOffset(UserData.Currency.Cash));
		player.ClearCurrencyOffset(UserData.Currency.Cash, UserData.Content.None);
		Assert.Equal(101d, player.GetCurrencyQuantityWithOffset(UserData.Currency.Cash));
		// Five offset events: three additions and two clears.
		Assert.Equal(5, offsetEvents);
	}

	[Fact]
	public void SaveAndStore_MultiBuyButtonStepsBetweenOneAndMax()
	{
		EnsureStoreData();
		var service = new GameObject("MultiBuyService").AddComponent<MultiBuyService>();
		// The service is initialized before the button exists.
		service.Initialize();
		var buttonObject = new GameObject("MultiBuyButton", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(MultiBuyButton));
		MultiBuyButton button = buttonObject.GetComponent<MultiBuyButton>();
		// The two sprites are read from the button's private fields and must differ for the image
		// checks to tell the states apart.
		Sprite one = button.Get("_x1Sprite") as Sprite, max = button.Get("_maxSprite") as Sprite;
		Assert.NotSame(one, max);
		// One tick runs before the first checks, after which the image shows the x1 sprite.
		PlayerLoop.Tick();
		var image = buttonObject.GetComponent<UnityEngine.UI.Image>();
		Assert.Equal(MultiBuyState.x1, service.multiBuyState);
		Assert.Equal("x1", service.MultiBuyText);
		Assert.Same(one, image.sprite);

		// Each press toggles between x1 and Max, with the text and the sprite following the state.
		button.OnButtonPressed();
		Assert.Equal(MultiBuyState.Max, service.multiBuyState);
		Assert.Equal("MAX", service.MultiBuyText);
		Assert.Same(max, image.sprite);

		button.OnButtonPressed();
		Assert.Equal(MultiBuyState.x1, service.multiBuyState);
		Assert.Same(one, image.sprite);
		UnityEngine.Object.DestroyImmediate(buttonObject);
		UnityEngine.Object.DestroyImmediate(service.gameObject);
	}

	// The game's backend on this machine, as far as these tests need it: it answers the routes a test
	// gives it and fails every other one (HTTP 503), so it can never verify a receipt.
	sealed class LocalBackend : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly Thread _thread;
		/// <summary>
		/// Both collections are shared with the listener thread and are only touched under the lock
		/// on routes.
		/// </summary>
		public readonly Dictionary<string, string> answers = new Dictionary<string, string>();
		public readonly List<string> routes = new List<string>();
		public readonly string rootUri;
		readonly object _oldConfig;

		public LocalBackend()
		{
			// Binding to port 0 lets the system choose a free port; the probe is stopped so the
			// HTTP listener can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			rootUri = "http://127.0.0.1:" + port + "/";
			_listener.Prefixes.Add(rootUri);
			_listener.Start();
			// A background thread does not keep the test process alive.
			_thread = new Thread(Serve) { IsBackground = true };
			_thread.Start();

			// The shipped backend settings, pointed at this machine.
			_oldConfig = typeof(BackendServiceCallConfiguration).Get("_main");
			var config = ScriptableObject.CreateInstance<BackendServiceCallConfiguration>();
			object uri = config.Get("_mobileUri");
			uri.Set("_rootUri_PROD", rootUri);
			// Verify and load use the manager's route constants, so Asked can be checked with the
			// same names.
			config.Set("_mobileUri", uri).Set("_getServerTimeRoute", "getServerTime").Set("_verifyReceiptRoute", BackendServiceCallManager.VERIFY_RECEIPT)
				.Set("_loadUserDataRoute", BackendServiceCallManager.LOAD_USER).Set("_saveUserDataRoute", "saveUser");
			typeof(BackendServiceCallConfiguration).Set("_main", config);
		}

		void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				// GetContext blocks until a request comes; it throws once Dispose stops the
				// listener, which ends this thread.
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				// The route is the URL path without its slashes: "/getServerTime" becomes
				// "getServerTime".
				string route = context.Request.Url.AbsolutePath.Trim('/');
				string answer;
				lock (routes)
				{
					routes.Add(route);
					answers.TryGetValue(route, out answer);
				}
				// A route with a set answer gets status 200 and that body; every other route gets
				// 503.
				if (answer != null)
				{
					byte[] body = System.Text.Encoding.UTF8.GetBytes(answer);
					context.Response.StatusCode = 200;
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				else
					context.Response.StatusCode = 503;
				// Closing the response is what sends it to the game.
				context.Response.Close();
			}
		}

		public void Answer(string route, string json) { lock (routes) answers[route] = json; }

		public bool Asked(string route) { lock (routes) return routes.Contains(route); }

		public void Dispose()
		{
			// The old configuration goes back first; stopping the listener then ends Serve.
			typeof(BackendServiceCallConfiguration).Set("_main", _oldConfig);
			_listener.Stop();
			_listener.Close();
		}
	}

	// Ticks at about the pace of real time, so that network answers arrive before game-time timeouts.
	static bool RunUntilAnswered(Func<bool> condition)
	{
		// Sleeping 16 ms on each tick lets the listener thread answer before game-time timeouts
		// run out.
		return PlayerLoop.RunUntil(() => { Thread.Sleep(16); return condition(); }, 2000);
	}

	static void AddDialogPrefab<T>(string name) where T : DialogBase
	{
		DataManager data = DataManager.instance;
		// The dialog map is read by reflection and created when DataManager has none yet.
		var map = data.Get("_dialogPrefabMap") as Dictionary<string, AssetReferencePrefab>;
		if (map == null)
			data.Set("_dialogPrefabMap", map = new Dictionary<string, AssetReferencePrefab>());
		// A closed dialog may unload its prefab; here the "bundle" hands it out again.
		AssetReferencePrefab reference;
		if (!map.TryGetValue(name, out reference))
			map[name] = reference = new AssetReferencePrefab();
		// A prefab still loaded is left as it is; otherwise a new one is made for the same
		// reference.
		if (reference.IsAssetLoaded)
			return;
		// The prefab is inactive so it acts only as a template, and kept across scene loads.
		var prefab = new GameObject(name, typeof(RectTransform), typeof(T));
		prefab.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(prefab);
		reference.Set("_cachedAsset", prefab);
	}

	[Fact]
	public void SaveAndStore_InAppPurchaseIsUnpaidByDefaultAndAPaidOneStillNeedsTheBackendsReceiptCheck()
	{
		EnsureStoreData();
		UserData player = FreshPlayer();
		DataManager data = DataManager.instance;
		object oldPurchases = data.Get("purchaseConfigurationData");
		bool oldDataReady = (bool)data.Get("_isInitialized");
		object oldConnected = typeof(ConnectionTester).Get("_isConnected");
		// Mentor is cleaned up in finally only when this test is the one that set it up.
		bool mentorWasSetUp = SoltaVex.Services.Mentor.Mentor.Instance.config != null;
		using (var backend = new LocalBackend())
		{
			try
			{
				// Only server time is answered, so receipt verification gets a 503.
				backend.Answer("getServerTime", "{\"success\":1}");

				var coins = ScriptableObject.CreateInstance<StoreHashCoinsCardData>().Set("_hashCoinsRewardQuantityA", 100).Set("_storeProductName", "coins_small");
				var product = ScriptableObject.CreateInstance<StorePurchaseData>();
				product._productType = ProductType.Consumable;
				product._referenceName = new ImmutableString("coins_small");
				product._androidProductId = "com.game.coins_small";
				product.Set("_fallbackPurchasableObject", new Purchasable(coins));
				// The one product, a consumable named "coins_small", falls back to the 100-coin
				// card when it is bought.
				data.Set("purchaseConfigurationData", ScriptableObject.CreateInstance<PurchaseConfigurationData>().Set("_products", new[] { product }));
				data.Set("_isInitialized", true);
				AddDialogPrefab<ActivityIndicatorDialog>("ActivityIndicatorDialog");
				AddDialogPrefab<BasicDialog>("BasicDialog");
				var screens = new GameObject("ScreenManager", typeof(RectTransform), typeof(ScreenManager)).GetComponent<ScreenManager>();
				screens.Set("_isInitialized", true);
				typeof(ConnectionTester).Set("_isConnected", true);
				// The analytics as the loaded game sets them up (GameController.SetupMentor).
				SoltaVex.Services.Mentor.Mentor.Instance.Setup(new BaseGameController.BuildSettings().GetMentorConfig(), (User)GenericStore.instance.data.data["user"]);
				var store = new GameObject("StoreService").AddComponent<StoreService>();
				store.Initialize();
				Assert.True(store.initialized);

				// Unpaid (the billing stand-in's default): the failure path runs and nothing is granted.
				StandardPurchasingModule.testPurchasesPay = false;
				PurchaseError failure = null;
				bool completed = false;
				// The same arguments serve both purchases; completed stays false throughout, and
				// failure is reset before the second.
				var args = new PurchaseArgs(100, "1", p => completed = true, (p, e) => failure = e);
				store.PurchaseProductByName("coins_small", args);
				Assert.True(RunUntilAnswered(() => failure != null || completed));
				Assert.False(completed);
				// An unpaid purchase fails as PaymentDeclined before any receipt is sent: no
				// coins, and the verify route is never asked.
				Assert.Equal(PurchaseError.Type.PaymentDeclined, failure.type);
				Assert.Equal(0d, player.hashCoins);
				// The activity spinner goes away, so the player can go on.
				Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<ActivityIndicatorDialog>() == null, 200));
				Assert.False(backend.Asked(BackendServiceCallManager.VERIFY_RECEIPT));

				// Paid: the receipt goes to the backend, which can not verify it, so nothing is granted
				// and the purchase is left unconfirmed with the store.
				StandardPurchasingModule.testPurchasesPay = true;
				// The dialog prefabs are added again before the second purchase opens them.
				AddDialogPrefab<ActivityIndicatorDialog>("ActivityIndicatorDialog");
				AddDialogPrefab<BasicDialog>("BasicDialog");
				failure = null;
				store.PurchaseProductByName("coins_small", args);
				Assert.True(RunUntilAnswered(() => failure != null || completed));
				Assert.False(completed);
				Assert.True(backend.Asked(BackendServiceCallManager.VERIFY_RECEIPT));
				// The verify call's 503 is reported as a connection error, and the coins are not
				// granted.
				Assert.Equal(PurchaseError.Type.ConnectionError, failure.type);
				Assert.Equal(0d, player.hashCoins);
				Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<ActivityIndicatorDialog>() == null, 200));
			}
			finally
			{
				// Payment is switched back off and every global set above is restored, whatever
				// the outcome.
				StandardPurchasingModule.testPurchasesPay = false;
				data.Set("purchaseConfigurationData", oldPurchases);
				data.Set("_isInitialized", oldDataReady);
				typeof(ConnectionTester).Set("_isConnected", oldConnected);
				if (!mentorWasSetUp)
					SoltaVex.Services.Mentor.Mentor.Instance.Cleanup();
				PlayerLoop.DestroySceneObjects();
			}
		}
	}

	[Fact]
	public void SaveAndStore_TheBackendsChoiceOfSaveIsKeptAndTheDeviceFillsTheGaps()
	{
		string folder = FreshDataFolder();
		using (var backend = new LocalBackend())
		{
			GSError error;
			UserData onDevice = StartAndLoad(out error).userData;
			// The load asks the backend even though it has no answer for that route, and goes on
			// with the device's data.
			Assert.True(backend.Asked(BackendServiceCallManager.LOAD_USER));
			onDevice.AddCurrency(UserData.Currency.Cash, 10, false);
			onDevice.AddCurrency(UserData.Currency.HashCoins, 3, false);
			SaveAndWait();

			// The server holds a newer season progress (and no profile) and says to keep its copy.
			var serverProgress = new UserProgressData();
			serverProgress.cash = 99;
			// The server's progress is serialized with the game's own parser, so the load can read
			// it back.
			string progress = SoltaVex.ThirdParty.LitJson.JsonMapper.ToJson(new JSONParser().RootSerialize(serverProgress));
			// One answer template; SOURCE becomes REMOTE or LOCAL below.
			string answer = "{\"success\":1,\"loadedFrom\":\"GAME_SERVICE\",\"dataSource\":\"SOURCE\",\"progress\":{\"progress\":" + progress + "}}";
			backend.Answer(BackendServiceCallManager.LOAD_USER, answer.Replace("SOURCE", "REMOTE"));
			UserData.current = null;
			UserData kept = StartAndLoad(out error).userData;
			Assert.Null(error);
			// With REMOTE the server's progress wins (cash 99), while the coins, part of the
			// profile the answer lacks, stay at the device's 3.
			Assert.Equal(99d, kept.GetCurrencyQuantity(UserData.Currency.Cash));
			Assert.Equal(3d, kept.GetCurrencyQuantity(UserData.Currency.HashCoins));

			// When it names the device's copy, the device's progress stays.
			backend.Answer(BackendServiceCallManager.LOAD_USER, answer.Replace("SOURCE", "LOCAL"));
			UserData.current = null;
			kept = StartAndLoad(out error).userData;
			Assert.Null(error);
			// With LOCAL the device's progress stays: cash 10, coins 3.
			Assert.Equal(10d, kept.GetCurrencyQuantity(UserData.Currency.Cash));
			Assert.Equal(3d, kept.GetCurrencyQuantity(UserData.Currency.HashCoins));

			// A ban stops the load, whatever the device holds.
			backend.Answer(BackendServiceCallManager.LOAD_USER, "{\"success\":0,\"error\":\"USER_BANNED\"}");
			bool loaded = false;
			GSError banned = null;
			GenericStore.instance.LoadAsync((method, e) => { loaded = true; banned = e; });
			Assert.True(RunUntilAnswered(() => loaded));
			Assert.Equal(GSErrorType.UserBanned, banned.type);
			Assert.Equal(GenericStore.UserBanInfo.Banned, GenericStore.instance.userbanned);
			// A banned load leaves the store with no data and the ban flag set.
			Assert.Null(GenericStore.instance.data);
			// The ban flag is cleared by hand before the store is reset below.
			GenericStore.instance.userbanned = GenericStore.UserBanInfo.UnBanned;
		}
		GenericStore.instance.Reset();
		Directory.Delete(folder, true);
	}
}
