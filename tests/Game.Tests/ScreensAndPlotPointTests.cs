using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ScreensAndPlotPointTests : IDisposable
{
	readonly UserData _previousUser = UserData.current;
	readonly BaseGameController _previousController;
	readonly AudioConfigurationData _previousAudio;
	LocalizationLibrary _previousLibrary;
	object _previousLocalization;
	bool _libraryReplaced;
	readonly List<GameObject> _roots = new List<GameObject>();
	readonly List<string> _dialogNames = new List<string>();
	readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

	public ScreensAndPlotPointTests()
	{
		new UserData().contentMode = UserData.Content.Permanent;
		_previousAudio = DataManager.instance.audioConfigurationData;
		if (_previousAudio == null)
		{
			DataManager.instance.Set("audioConfigurationData", ScriptableObject.CreateInstance<AudioConfigurationData>());
		}
		// Singletons cached by an earlier test's scene are looked up again in this one.
		typeof(ScreenManager).Set("_instance", null);
		typeof(HudManager).Set("_instance", null);
		typeof(SequenceService).Set("_instance", null);
		typeof(GoalService).Set("_instance", null);
		typeof(SeasonService).Set("_instance", null);
		_previousController = BaseGameController.instance;
	}

	public void Dispose()
	{
		foreach (GameObject root in _roots)
		{
			if (root != null) UnityEngine.Object.DestroyImmediate(root);
		}
		var map = (Dictionary<string, AssetReferencePrefab>)DataManager.instance.Get("_dialogPrefabMap");
		foreach (string name in _dialogNames) map?.Remove(name);
		foreach (var bundle in _bundles)
		{
			((Dictionary<string, AssetBundle>)AssetManager.Instance.Get("_loadedBundles")).Remove(bundle.Key);
			bundle.Value.Unload(true);
			Directory.Delete(Path.Combine(Path.GetTempPath(), bundle.Key), true);
		}
		UserData.current = _previousUser;
		typeof(BaseGameController).Set("_instance", _previousController);
		if (_libraryReplaced)
		{
			LocalizationManager.Instance.SetLibrary(_previousLibrary);
			typeof(LocalizationManager).Set("_instance", _previousLocalization);
		}
		DataManager.instance.Set("audioConfigurationData", _previousAudio);
		foreach (Type type in new[] { typeof(SequenceService), typeof(GoalService), typeof(SeasonService) }) type.Set("_instance", null);
	}

	T Root<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		_roots.Add(go);
		return go.AddComponent<T>();
	}

	// The scene's game controller (it holds the music) and season service, as the loading scene has them.
	void BuildGameController()
	{
		var controllerObject = new GameObject("GameController");
		_roots.Add(controllerObject);
		controllerObject.SetActive(false);
		typeof(BaseGameController).Set("_instance", controllerObject.AddComponent<GameController>());
		Root<SeasonService>("SeasonService");
	}

	// The map scene's host: the screen given by the test, the dialog and effects containers, the HUD.
	ScreenManager BuildScreenManager(BusinessUpgradeScreen businessUpgradeScreen = null)
	{
		ScreenManager screenManager = null;
		PlayerLoop.BuildScene(() =>
		{
			screenManager = Root<ScreenManager>("ScreenManager");
			var dialogs = new GameObject("Dialogs", typeof(RectTransform));
			dialogs.transform.SetParent(screenManager.transform, false);
			var effects = new GameObject("Effects", typeof(RectTransform));
			effects.transform.SetParent(screenManager.transform, false);
			screenManager.Set("_dialogContainer", dialogs.GetComponent<RectTransform>());
			screenManager.Set("_effectsContainer", effects.GetComponent<RectTransform>());
			var hudEffects = new GameObject("HudEffects", typeof(RectTransform));
			hudEffects.transform.SetParent(Root<HudManager>("HudManager").Set("_effectsContainer", hudEffects.GetComponent<RectTransform>()).transform, false);
		});
		// A plain HUD: the cash bar and the buttons; the liquor and coin bars are left out.
		HudManager.instance.Set("_liquorBar", null).Set("_hashCoinBar", null);
		foreach (string field in new[] { "_mapScreen", "_businessUpgradeScreen", "_characterScreen", "_storeScreen", "_swagScreen" })
		{
			screenManager.Set(field, null);
		}
		return screenManager.Set("_businessUpgradeScreen", businessUpgradeScreen);
	}

	// What the asset bundle and the dialog settings give: each dialog prefab by its path, keyed by
	// its file name as DataManager keys the dialog configuration's references.
	void ShipDialogs(params string[] prefabJson)
	{
		var files = new List<string>();
		var references = new List<string>();
		for (int i = 0; i < prefabJson.Length; i += 2)
		{
			files.Add("Dialogs/" + prefabJson[i] + ".prefab");
			files.Add(prefabJson[i + 1]);
			references.Add("{\"_path\":\"Assets/Dialogs/" + prefabJson[i] + ".prefab\"}");
		}
		files.Add("DialogSettings.asset");
		files.Add("{\"$type\":\"DialogConfigurationData\",\"_assetReferenceDialogs\":[" + string.Join(",", references) + "]}");
		AssetBundle shipped = ShipBundle(files.ToArray());

		var map = (Dictionary<string, AssetReferencePrefab>)DataManager.instance.Get("_dialogPrefabMap");
		if (map == null) DataManager.instance.Set("_dialogPrefabMap", map = new Dictionary<string, AssetReferencePrefab>());
		foreach (AssetReferencePrefab reference in shipped.LoadAsset<DialogConfigurationData>("DialogSettings.asset").assetReferenceDialogs)
		{
			string name = Path.GetFileNameWithoutExtension(reference.path);
			map[name] = reference;
			_dialogNames.Add(name);
		}
	}

	// A loaded asset bundle holding the given files (path, JSON).
	AssetBundle ShipBundle(params string[] pathAndJson)
	{
		string folder = Path.Combine(Path.GetTempPath(), "t-ui-bundle-" + Guid.NewGuid().ToString("N"));
		for (int i = 0; i < pathAndJson.Length; i += 2)
		{
			string file = Path.Combine(folder, pathAndJson[i] + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, pathAndJson[i + 1]);
		}
		AssetBundle bundle = AssetBundle.LoadFromFile(folder);
		var bundles = (Dictionary<string, AssetBundle>)AssetManager.Instance.Get("_loadedBundles");
		if (bundles == null) AssetManager.Instance.Set("_loadedBundles", bundles = new Dictionary<string, AssetBundle>());
		bundles[Path.GetFileName(folder)] = _bundles[Path.GetFileName(folder)] = bundle;
		return bundle;
	}

	static string DialogPrefab(string name, string type) =>
		"{\"name\":\"" + name + "\",\"components\":[{\"$type\":\"UnityEngine.RectTransform\"},{\"$type\":\"" + type + "\"}]}";

	[Fact]
	public void ScreensAndPlotPointBottomButtonShowsItsScreenDialogsStackAndBackClosesTheTopOneFirst()
	{
		BuildGameController();
		var screen = Root<BusinessUpgradeScreen>("BusinessUpgradeScreen");
		screen.gameObject.SetActive(false);
		ScreenManager screenManager = BuildScreenManager(screen);
		Root<GoalService>("GoalService");
		var button = Root<Button>("BusinessButton");
		button.gameObject.SetActive(false);
		new GameObject("Scale", typeof(ScaleTransitionUI)).transform.SetParent(button.transform, false);
		ScreenButton screenButton = button.gameObject.AddComponent<ScreenButton>().Set("_screen", ScreenID.BusinessUpgrade);
		HudManager.instance.Set("_businessScreenButton", screenButton).Set("_characterScreenButton", null).Set("_storeScreenButton", null);
		button.gameObject.SetActive(true);
		PlayerLoop.Tick();

		// A tap on the bottom HUD button brings up its screen.
		button.onClick.Invoke();
		Assert.Equal(ScreenID.BusinessUpgrade, screenManager.currentScreenID);
		Assert.True(screen.gameObject.activeSelf);
		Assert.True(screen.canInteract);

		// Two dialogs asked for by name are loaded, shown and tracked; the second is on top.
		ShipDialogs("FirstDialog", DialogPrefab("FirstDialog", "BasicDialog"), "SecondDialog", DialogPrefab("SecondDialog", "BasicDialog"));
		BasicDialog first = null, second = null;
		screenManager.ShowDialogAsync<BasicDialog>("FirstDialog", true, false, dialog => first = dialog);
		Assert.True(PlayerLoop.RunUntil(() => first != null, 10));
		screenManager.ShowDialogAsync<BasicDialog>("SecondDialog", true, false, dialog => second = dialog);
		Assert.True(PlayerLoop.RunUntil(() => second != null, 10));
		Assert.True(first.gameObject.activeInHierarchy && second.gameObject.activeInHierarchy);
		Assert.Same(second, screenManager.GetDialog<BasicDialog>());
		Assert.Same(first, screenManager.GetDialog("FirstDialog"));
		Assert.False(screen.canInteract);

		// A name the configuration does not hold shows nothing and leaves no load pending.
		screenManager.ShowDialogAsync<BasicDialog>("NoSuchDialog");
		Assert.False(screenManager.isLoadingAsyncDialog);
		Assert.Same(second, screenManager.GetDialog<BasicDialog>());

		// Back closes the top dialog alone, then the next one; the screen stays.
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Tick();
		Assert.True(second == null || !second.gameObject.activeInHierarchy);
		Assert.Same(first, screenManager.GetDialog<BasicDialog>());
		Assert.True(first.gameObject.activeInHierarchy);

		PlayerLoop.Tick();
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Tick();
		Assert.False(screenManager.isDialogOpen);
		Assert.Equal(ScreenID.BusinessUpgrade, screenManager.currentScreenID);
		Assert.True(screen.canInteract);
	}

	// The localization library of the strings a plot point's data names.
	void ShipStrings(params string[] guidAndText)
	{
		_previousLocalization = typeof(LocalizationManager).Get("_instance");
		if (_previousLocalization == null) LocalizationManager.Init(ScriptableObject.CreateInstance<LocalizationMetaData>());
		_previousLibrary = LocalizationManager.Instance.currentLibrary;
		_libraryReplaced = true;
		var library = ScriptableObject.CreateInstance<LocalizationLibrary>();
		var lookUp = (LocalizationLibrary.LocalizationLookup)library.Get("_lookUp");
		for (int i = 0; i < guidAndText.Length; i += 2) lookUp[guidAndText[i]] = guidAndText[i + 1];
		LocalizationManager.Instance.SetLibrary(library);
	}

	static LocalizableString Text(string guid) => new LocalizableString().Set("_guid", guid);

	static PlotPointSequenceData.DialogScreen Screen(string speakerGuid, string textGuid, params PlotPointAction[] actions)
	{
		var screen = new PlotPointSequenceData.DialogScreen();
		screen.Set("_actions", new List<PlotPointAction>(actions));
		if (speakerGuid != null) screen.Set("_speakerName", Text(speakerGuid));
		screen.Set("_text", textGuid != null ? Text(textGuid) : new LocalizableString());
		return screen;
	}

	static PlotPointSequenceData PlotPoint(params PlotPointSequenceData.DialogScreen[] screens)
	{
		var data = ScriptableObject.CreateInstance<PlotPointSequenceData>();
		data.name = "TestPlotPoint";
		data.Set("_dialogScreens", new List<PlotPointSequenceData.DialogScreen>(screens));
		return data;
	}

	static T Action<T>(params object[] fieldsAndValues) where T : PlotPointAction
	{
		var action = ScriptableObject.CreateInstance<T>();
		for (int i = 0; i < fieldsAndValues.Length; i += 2) action.Set((string)fieldsAndValues[i], fieldsAndValues[i + 1]);
		return action;
	}

	// The plot point's text panel while it waits for a tap (null while none is shown).
	static Button TextPanel()
	{
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
		{
			if (button.name == "TextPanel") return button;
		}
		return null;
	}

	static Transform Shown(string name)
	{
		foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (transform.name == name) return transform;
		}
		return null;
	}

	static string ShownText(Button panel) => panel.transform.Find("Text").GetComponent<TextMeshProUGUI>().text;

	[Fact]
	public void ScreensAndPlotPointSequenceQueuedAtStartRunsItsScreensToTheEndOnTaps()
	{
		BuildGameController();
		BuildScreenManager();
		Root<SequenceService>("SequenceService");
		ShipStrings("speaker", "Cory", "line1", "Welcome to the park!", "line2", "Build your first business.");
		var template = new GameObject("IntroTemplate");
		template.SetActive(false);
		_roots.Add(template);
		new GameObject("Slot").transform.SetParent(template.transform, false);
		PlotPointSequenceData data = PlotPoint(
			Screen("speaker", "line1", Action<SetTemplate>("_template", template)),
			Screen(null, null, Action<WaitForDuration>("_duration", 0.5f)),
			Screen("speaker", "line2"));
		PlayerLoop.Tick();

		bool completed = false;
		SequenceService.instance.QueueSequence(onSequenceEnd => PlotPointDialog.ShowPlotPointSequence(data, null, () =>
		{
			completed = true;
			onSequenceEnd();
		}));

		// The first screen sets its template and waits on its text.
		Assert.True(PlayerLoop.RunUntil(() => TextPanel() != null, 10));
		Assert.Equal(1, PlotPointDialog.activePlotPointCount);
		Assert.True(SequenceService.instance.isSequenceActive);
		Assert.Equal("Welcome to the park!", ShownText(TextPanel()));
		Assert.NotNull(Shown("IntroTemplate(Clone)"));
		PlayerLoop.Run(5);
		Assert.False(completed);

		// A tap moves on: the screen without text waits its duration, then the last text shows.
		TextPanel().onClick.Invoke();
		PlayerLoop.Run(3);
		Assert.Null(TextPanel());
		Assert.True(PlayerLoop.RunUntil(() => TextPanel() != null, 30));
		Assert.Equal("Build your first business.", ShownText(TextPanel()));

		TextPanel().onClick.Invoke();
		Assert.True(PlayerLoop.RunUntil(() => completed, 10));
		Assert.Equal(0, PlotPointDialog.activePlotPointCount);
		Assert.False(SequenceService.instance.isSequenceActive);
		PlayerLoop.Tick();
		Assert.Null(Shown("IntroTemplate(Clone)"));
	}

	[Fact]
	public void ScreensAndPlotPointHudCashBarShowsCashLessTheLootStillInFlight()
	{
		BuildScreenManager();
		HudManager hud = HudManager.instance.Set("_businessScreenButton", null).Set("_characterScreenButton", null).Set("_storeScreenButton", null).Set("_videoAdsButton", null);
		Root<LootHudManager>("LootHudManager");
		// The loot settings as Resources holds them: cash loot, no art.
		LootConfigurationSettings previousLoot = DataManager.instance.lootConfigurationData;
		var cashLoot = ScriptableObject.CreateInstance<CurrencyLootType>().Set("_currency", UserData.Currency.Cash);
		DataManager.instance.Set("lootConfigurationData", ScriptableObject.CreateInstance<LootConfigurationSettings>().Set("_cashType", cashLoot).Set("_lootItemPrefab", null));
		double ownedCash = UserData.current.permanentUserDataProgress.cash;
		UserData.current.permanentUserDataProgress.cash = 5000;
		hud.Initialize();
		PlayerLoop.Tick();
		var amount = (TextMeshProUGUI)hud.cashBar.Get("_amountText");
		Assert.Equal("5000", amount.text);

		// Collected cash is owned at once (as MapPanelItem collects it) but reaches the bar only
		// when its loot lands there.
		UserData.current.permanentUserDataProgress.cash = 6200;
		int group = UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -1200);
		bool landed = false;
		LootExplosion.Explode(LootType.cash, 1200d, new LootExplosion.SpawnParameters(Vector3.zero, "Products"), new LootExplosion.MentorParameters(false), new LootExplosion.OffsetParameters(true, group), null, null, () =>
		{
			UserData.current.ClearCurrencyOffset(group);
			landed = true;
		});
		PlayerLoop.Tick();
		Assert.Equal("5000", amount.text);

		Assert.True(PlayerLoop.RunUntil(() => landed, 60));
		PlayerLoop.Tick();
		Assert.Equal("6200", amount.text);
		UserData.current.permanentUserDataProgress.cash = ownedCash;
		DataManager.instance.Set("lootConfigurationData", previousLoot);
	}

	[Fact]
	public void ScreensAndPlotPointSequencesRunOneAtATimeInQueueOrder()
	{
		SequenceService service = Root<SequenceService>("SequenceService");
		var log = new List<string>();
		Action endFirst = null, endSecond = null;

		service.QueueSequence(end => { log.Add("first"); endFirst = end; });
		service.QueueSequence(end => { log.Add("second"); endSecond = end; });
		service.QueueSequence(end => { log.Add("third"); end(); });
		service.QueueSequence(end => { log.Add("fourth"); });
		PlayerLoop.Run(2);
		Assert.Equal(new[] { "first" }, log);

		// Ending the first starts the second; the first's end action called again ends nothing.
		endFirst();
		Assert.Equal(new[] { "first", "second" }, log);
		endFirst();
		PlayerLoop.Run(2);
		Assert.Equal(new[] { "first", "second" }, log);

		// While a screen holds the sequence back, the next step waits; a step that ends inside its
		// own start lets the following one start at once.
		service.delaySequence = true;
		endSecond();
		PlayerLoop.Run(2);
		Assert.Equal(new[] { "first", "second" }, log);
		service.delaySequence = false;
		Assert.Equal(new[] { "first", "second", "third", "fourth" }, log);
		Assert.True(service.isSequenceActive);
	}

	[Fact]
	public void ScreensAndPlotPointBackIsHeldDuringPlotPointsAndOffTheMapReturnsToIt()
	{
		BuildGameController();
		var screen = Root<BusinessUpgradeScreen>("BusinessUpgradeScreen");
		screen.gameObject.SetActive(false);
		ScreenManager screenManager = BuildScreenManager(screen);
		HudManager.instance.Set("_businessScreenButton", null).Set("_characterScreenButton", null).Set("_storeScreenButton", null);
		ShipDialogs("HeldDialog", DialogPrefab("HeldDialog", "BasicDialog"));
		ShipStrings("line", "Tap to go on.");
		screenManager.ShowScreen(ScreenID.BusinessUpgrade);
		BasicDialog dialog = null;
		screenManager.ShowDialogAsync<BasicDialog>("HeldDialog", true, false, d => dialog = d);
		Assert.True(PlayerLoop.RunUntil(() => dialog != null, 10));

		// While a plot point plays, back neither closes the dialog nor changes the screen; with
		// allowBackButton it stands for a tap on the plot point's text.
		bool completed = false;
		PlotPointDialog.ShowPlotPointSequence(PlotPoint(Screen(null, "line")), null, () => completed = true, false, true);
		Assert.True(PlayerLoop.RunUntil(() => TextPanel() != null, 10));
		Input.PressKey(KeyCode.Escape);
		Assert.True(PlayerLoop.RunUntil(() => completed, 5));
		Assert.Same(dialog, screenManager.GetDialog<BasicDialog>());
		Assert.Equal(ScreenID.BusinessUpgrade, screenManager.currentScreenID);

		// Once it is over, back closes the dialog, and the next back leaves the screen for the map.
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Tick();
		Assert.False(screenManager.isDialogOpen);
		Assert.Equal(ScreenID.BusinessUpgrade, screenManager.currentScreenID);
		Input.PressKey(KeyCode.Escape);
		PlayerLoop.Tick();
		Assert.Equal(ScreenID.Map, screenManager.currentScreenID);
		Assert.False(screen.gameObject.activeSelf);
	}

	[Fact]
	public void ScreensAndPlotPointOverlayStepWaitsForTheCashBarTapAndABrokenStepDoesNotStallIt()
	{
		BuildScreenManager();
		HudManager hud = HudManager.instance.Set("_businessScreenButton", null).Set("_characterScreenButton", null).Set("_storeScreenButton", null);
		hud.cashBar.gameObject.SetActive(true);
		ShipStrings("line", "That is your cash.");
		bool completed = false;

		// The liquor bar step breaks (this HUD has none); the cash bar step waits for its tap.
		PlotPointDialog.ShowOverlaySequence(PlotPoint(
			Screen(null, null, Action<HighlightCurrencyBar>("_currencyBar", CurrencyBars.LiquorBar)),
			Screen(null, "line", Action<HighlightCurrencyBar>("_currencyBar", CurrencyBars.CashBar))), null, () => completed = true, true);
		PlayerLoop.Run(5);
		Assert.Equal(1, PlotPointDialog.activePlotPointCount);
		Assert.Null(TextPanel());
		Assert.True(hud.cashBar.InteractionOverrideExists());

		hud.cashBar.TriggerInteractionOverride();
		Assert.True(PlayerLoop.RunUntil(() => TextPanel() != null, 5));
		Assert.False(hud.cashBar.InteractionOverrideExists());
		TextPanel().onClick.Invoke();
		Assert.True(PlayerLoop.RunUntil(() => completed, 5));
		Assert.Equal(0, PlotPointDialog.activePlotPointCount);
	}

	[Fact]
	public void ScreensAndPlotPointSceneStepsPutTheCharacterInItsSlotAndPanToTheShot()
	{
		BuildScreenManager();
		ShipBundle("Puppets/CoryPuppet.prefab", "{\"name\":\"CoryPuppet\",\"components\":[]}");
		ShipStrings("line", "Over here!");
		var template = new GameObject("StageTemplate");
		template.SetActive(false);
		_roots.Add(template);
		new GameObject("LeftSlot").transform.SetParent(template.transform, false);
		var shot = new GameObject("RightShot");
		shot.transform.SetParent(template.transform, false);
		shot.transform.localPosition = new Vector3(300, 40, 0);

		var setUpSlot = Action<SetUpSlot>("_slotName", "LeftSlot", "_characterName", "Cory", "_flip", true);
		((AssetReferencePrefab)setUpSlot.Get("_costumeAssetReference")).Set("_path", "Assets/Puppets/CoryPuppet.prefab");
		var pan = Action<TransitionShot>("_shot", "RightShot", "_transition", ShotTransition.Pan, "_transitionTime", 0.3f);
		bool completed = false;
		PlotPointDialog.ShowPlotPointSequence(PlotPoint(
			Screen(null, null, Action<SetTemplate>("_template", template), setUpSlot),
			Screen(null, "line", pan)), null, () => completed = true);

		// Mid-pan the template is on its way; once the text shows, the shot is at the stage's centre.
		PlayerLoop.Run(3);
		Transform shown = Shown("RightShot");
		Transform stage = Shown("PlotPoint TestPlotPoint");
		Assert.NotEqual(stage.position.x, shown.position.x, 0);
		Assert.True(PlayerLoop.RunUntil(() => TextPanel() != null, 20));
		Assert.Equal(stage.position, shown.position);
		Transform puppet = Shown("LeftSlot").GetChild(0);
		Assert.Equal("CoryPuppet(Clone)", puppet.name);
		Assert.Equal(-1f, puppet.localScale.x);

		TextPanel().onClick.Invoke();
		Assert.True(PlayerLoop.RunUntil(() => completed, 5));
	}

	// A dialog prefab as the game ships it in its prefabs bundle.
	static string ShippedDialog(string name)
	{
		for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string file = Path.Combine(dir.FullName, "src/StreamingAssets/AssetBundles/Android/Local/prefabs/Dialogs", name + ".prefab.json");
			if (File.Exists(file)) return File.ReadAllText(file);
		}
		throw new FileNotFoundException(name);
	}

	[Fact]
	public void ScreensAndPlotPointShippedFirstStartDialogsTakeTheirTapsThroughTheirPrefabs()
	{
		BuildGameController();
		ScreenManager screenManager = BuildScreenManager();
		ShipDialogs("TOSDialog", ShippedDialog("TOSDialog"), "NewBusinessDialog", ShippedDialog("NewBusinessDialog"));
		ShipStrings("shop", "Corner Shop");
		CoreConfigurationData core = DataManager.instance.coreConfigurationData;
		DataManager.instance.Set("coreConfigurationData", ScriptableObject.CreateInstance<CoreConfigurationData>().Set("_tosVersion", 3));
		try
		{
			// The terms: a tap on Accept records the version viewed and accepts.
			TOSDialog tos = null;
			bool accepted = false;
			screenManager.ShowDialogAsync<TOSDialog>("TOSDialog", true, false, dialog => (tos = dialog).onAccept += () => accepted = true);
			Assert.True(PlayerLoop.RunUntil(() => tos != null, 10));
			tos.transform.Find("AcceptButton").GetComponent<Button>().onClick.Invoke();
			Assert.True(accepted);
			Assert.False(UserData.current.ShouldViewTos(3));

			// The new business: its continue button shows once the show animation has played, and its tap closes it.
			NewBusinessDialog shown = null;
			bool continued = false, closed = false;
			screenManager.ShowDialogAsync<NewBusinessDialog>("NewBusinessDialog", true, false, dialog =>
			{
				(shown = dialog).Setup(new Business(ScriptableObject.CreateInstance<BusinessData>().Set("_displayName", Text("shop"))), () => continued = true);
				dialog.onClosed += _ => closed = true;
			});
			Assert.True(PlayerLoop.RunUntil(() => shown != null, 10));
			GameObject continueButton = shown.transform.Find("ContinueButton").gameObject;
			Assert.False(continueButton.activeSelf);
			Assert.True(PlayerLoop.RunUntil(() => continueButton.activeSelf, 100));
			continueButton.GetComponent<Button>().onClick.Invoke();
			Assert.True(continued && closed);
		}
		finally
		{
			DataManager.instance.Set("coreConfigurationData", core);
		}
	}

	// The game as a player runs it: the host started on a fresh data folder, the player's commands typed in; all it
	// printed, from the start to the quit.
	static string PlayHost(params string[] commands)
	{
		string data = Path.Combine(Path.GetTempPath(), "t-host-" + Guid.NewGuid().ToString("N"));
		try
		{
			return PlayHostOn(data, commands);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}

	// The same on the given data folder: a first start when it is new, a later start when it holds the saves.
	internal static string PlayHostOn(string data, params string[] commands)
	{
		string root = AppDomain.CurrentDomain.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "src", "Resources"))) root = Path.GetDirectoryName(root);
		var start = new System.Diagnostics.ProcessStartInfo("mono", "host/bin/Debug/net48/Host.exe --data " + data)
		{
			WorkingDirectory = root, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
		};
		using (var host = System.Diagnostics.Process.Start(start))
		{
			host.StandardInput.WriteLine(string.Join("\n", commands) + "\nquit");
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			int started = output.IndexOf("host: the game has started", StringComparison.Ordinal);
			Assert.True(started >= 0, output);
			return output;
		}
	}

	// The costume tutorial that the start after the first plays, to its end: its text, the characters' button, Julian's card, his
	// suit's card, its last text, then back to the map.
	internal static readonly string[] CostumeTutorial = { "tap TextPanel", "tap CharacterScreenButton", "wait 1",
		"tap Canvas/ScreenManager/CharacterScreen/Scroller/Content/CharacterList/CharacterCard(Clone) #1", "wait 1", "tap CostumeCard_PagedElement1",
		"tap TextPanel", "tap UpgradeCharacterCardDialog/CloseButton", "tap CloseButton", "wait 1" };

	// While the season's tutorial waits on the Corner Shop's first collect, the shop's automation is not offered (an
	// automated shop never shows its collect, so the tutorial would wait for good); after the collect it is. A player who
	// quits before the collect replays the tutorial at the next start, with the shop built before it: no automation either.
	[Fact]
	public void ScreensAndPlotPointShopsAutomationWaitsForTheTutorialsCollect()
	{
		string data = Path.Combine(Path.GetTempPath(), "t-trap-" + Guid.NewGuid().ToString("N"));
		string[] intro = { "tap NextButton", "wait 1.5", "tap NextButton", "wait 2", "tap AcceptButton", "wait 1.5", "tap GoButton",
			"wait 1", "tap TextPanel", "tap TextPanel", "wait 1", "tap TextPanel", "wait 1" };
		try
		{
			string first = PlayHostOn(data, intro.Concat(new[] {
				"tap Canvas/ScreenManager/MapScreen/MapScroller/MapContainer/BusinessList/MapPanelItemRight(Clone)/BuyButton #2", "wait 1.5",
				"tap ContinueButton", "wait 2", "screen" }).ToArray());
			string[] screens = PlayHostOn(data, intro.Concat(new[] { "screen", "tap CollectButton", "wait 2", "screen" }).ToArray())
				.Split(new[] { "> screen" }, StringSplitOptions.None);
			Assert.Contains("tap CollectButton", first);
			Assert.DoesNotContain("AutoCollectBuyButton", first);
			Assert.Contains("tap CollectButton", screens[1]);
			Assert.DoesNotContain("AutoCollectBuyButton", screens[1]);
			Assert.Contains("tap AutoCollectBuyButton", screens[2]);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}

	// A start and a quit print no exception and no error: the map's screens wait hidden until the services are up,
	// so its event button finds the event service; at the quit the services gone are not looked up again.
	[Fact]
	public void ScreensAndPlotPointStartAndQuitPrintNoError()
	{
		string played = PlayHost();
		Assert.DoesNotContain("Exception", played);
		Assert.DoesNotContain("Error", played);
	}

	// Out of hash coins, the free coins lead to the offer wall: it opens, the player closes it, the thanks follow.
	[Fact]
	public void ScreensAndPlotPointOfferWallOpensAndClosesIntoItsThanks()
	{
		string played = PlayHost("tap StoreScreenButton", "tap Canvas/ScreenManager/StoreScreen/Scroller/Content/Trunks/Container/TrunkCard(Clone) #2",
			"wait 1", "tap TrunkConfirmDialog/BuyButton", "wait 1", "tap FreeHashcoinsButton", "wait 1", "tap OfferWallButton", "wait 1", "screen");
		Assert.Contains("[over] OfferwallThanksDialog", played.Substring(played.LastIndexOf("> screen", StringComparison.Ordinal)));
	}

	// The HUD's television plays ads until the bonus reaches its maximum; the last one ends in the success dialog alone.
	[Fact]
	public void ScreensAndPlotPointWatchedAdsEndInTheSuccessDialogAlone()
	{
		string played = PlayHost("tap VideoAdButton", "wait 1", "tap WatchButton", "wait 1", "tap WatchButton", "wait 1",
			"tap WatchButton", "wait 1", "tap WatchButton", "wait 1", "screen");
		string last = played.Substring(played.LastIndexOf("> screen", StringComparison.Ordinal));
		Assert.Contains("[over] VideoAdSuccessDialog", last);
		Assert.DoesNotContain("BasicDialog", last);
	}

	// The map's Facebook button: the prompt, the log-in and its reward, then the friends with the player among them,
	// and their liquor bonus explained.
	[Fact]
	public void ScreensAndPlotPointFacebookConnectLogsInAndShowsTheFriends()
	{
		string played = PlayHost("tap FacebookConnectButton", "wait 1", "tap FacebookPromptDialog/Button", "wait 1", "tap YesButton", "wait 2",
			"screen", "tap LiquorBonusDisplay/InfoButton", "wait 1", "screen");
		Assert.DoesNotContain("Exception", played);
		string[] screens = played.Split(new[] { "> screen" }, StringSplitOptions.None);
		Assert.Contains("[over] FacebookFriendsDialog", screens[1]);
		Assert.Contains("tap UserFooter", screens[1]);
		Assert.Contains("[over] FacebookLiquorBonusDialog", screens[2]);
	}

	// Each screen opens from its bottom-bar button through the map scene's prefabs, lists its items and goes back:
	// the characters' cards and the gallery's slots, the store's trunks, cards and coin packs, the business rows.
	[Fact]
	public void ScreensAndPlotPointEachScreenOpensFromTheBottomBarWithItsListsAndGoesBack()
	{
		string played = PlayHost("tap CharacterScreenButton", "screen", "tap GalleryButton", "screen", "back",
			"tap StoreScreenButton", "screen", "tap CloseButton", "tap BusinessScreenButton", "wait 1", "screen", "tap CloseButton", "screen");
		Assert.DoesNotContain("Exception", played);
		string[] screens = played.Split(new[] { "> screen" }, StringSplitOptions.None);
		Assert.Contains("[screen] CharacterScreen", screens[1]);
		Assert.Contains("CharacterCard(Clone) #1  \"JULIAN\"", screens[1]);
		Assert.Contains("Characters Owned: 3/4", screens[2]);
		Assert.Contains("tap BubblesSlot", screens[2]);
		Assert.Contains("TrunkCard(Clone) #1  \"Bronze Crate\"", screens[3]);
		Assert.Contains("StoreCharacterCard(Clone) #1", screens[3]);
		Assert.Contains("PurchasableHashCoinCard(Clone) #1  \"PILE OF HASH COINS\"", screens[3]);
		Assert.Contains("\"Corner Shop\"", screens[4]);
		Assert.DoesNotContain("[screen] BusinessUpgradeScreen", screens[5]);
		Assert.Contains("[screen] MapScreen", screens[5]);
	}

	// The store lists the season's free timed trunk before its bought trunks; at a first start it is ready, and a tap
	// opens it (the server's clock agrees with the device's) into the crate dialog, whose crowbar opens the crate and
	// whose taps step through its cards. A store card opens the store's card dialog.
	[Fact]
	public void ScreensAndPlotPointStoreFreeTimedTrunkOpensByItsCrowbar()
	{
		string[] screens = PlayHost("tap StoreScreenButton", "screen", "tap TimerTrunkCard(Clone)", "wait 1", "tap Crowbar", "wait 1", "screen",
			"tap TapArea", "tap TapArea", "wait 1", "screen", "tap Canvas/ScreenManager/StoreScreen/Scroller/Content/Cards/Container/StoreCharacterCard(Clone) #1",
			"wait 1", "screen").Split(new[] { "> screen" }, StringSplitOptions.None);
		Assert.InRange(screens[1].IndexOf("TimerTrunkCard(Clone)  \"Free Crate\"", StringComparison.Ordinal), 0, screens[1].IndexOf("\"Bronze Crate\"", StringComparison.Ordinal));
		Assert.Contains("[over] CrateDialog", screens[2]);
		Assert.Contains("\"CASH\"", screens[2]);
		Assert.Contains("[over] StoreCardDialog", screens[4]);
	}

	// The scene's other buttons run their handlers: five taps on the loading screen show the support dialog, the
	// bottom bar's gallery button opens the gallery, the map's share button opens the share dialog.
	[Fact]
	public void ScreensAndPlotPointLoadingGalleryAndShareButtonsRunTheirHandlers()
	{
		string played = PlayHost("tap ShowIdButton", "tap ShowIdButton", "tap ShowIdButton", "tap ShowIdButton", "screen",
			"tap ShowIdButton", "screen", "tap SwagScreenButton", "tap ShareButton", "wait 1", "screen");
		Assert.DoesNotContain("Exception", played);
		string[] screens = played.Split(new[] { "> screen" }, StringSplitOptions.None);
		Assert.DoesNotContain("[over] BasicDialog", screens[1]);
		Assert.Contains("[over] BasicDialog", screens[2]);
		Assert.Contains("[screen] SwagScreen", screens[3]);
		Assert.Contains("[over] ShareDialog", screens[3]);
	}

	// The HUD's television offers a video; once it is watched, the television shows the bonus's time left.
	[Fact]
	public void ScreensAndPlotPointTheHudTelevisionShowsAVideoAndTheBonusItGives()
	{
		string played = PlayHost("tap VideoAdButton", "wait 1", "screen", "tap WatchButton", "wait 2", "screen");
		string[] screens = played.Split(new[] { "> screen" }, StringSplitOptions.None);
		Assert.Contains("[over] VideoAdConfirmDialog", screens[1]);
		Assert.Contains("tap VideoAdButton  \"59m5", screens[2]);
	}

	// The shipped dialogs: each button's prefab call names a public method of its target, and the
	// settings dialog's music button turns the music off and on again.
	[Fact]
	public void ScreensAndPlotPointShippedDialogButtonsCallTheirHandlers()
	{
		string prefabs = Path.Combine(Path.GetDirectoryName(SourceFile()), "../../src/StreamingAssets/AssetBundles/Android/Local/prefabs");
		AssetBundle bundle = AssetBundle.LoadFromFile(prefabs);
		try
		{
			string[] dialogs = Directory.GetFiles(Path.Combine(prefabs, "Dialogs"), "*.prefab.json").Select(f => Path.GetFileName(f).Replace(".prefab.json", ""))
				.Where(n => n[0] >= 'M' && n[0] <= 'Z' || n == "CrateContentsDialog").ToArray();
			Assert.Contains("SettingsDialog", dialogs);
			int calls = 0;
			foreach (string name in dialogs)
			{
				var prefab = bundle.LoadAsset<GameObject>(name + ".prefab");
				Assert.NotNull(prefab);
				foreach (Button button in prefab.GetComponentsInChildren<Button>(true))
				{
					var group = (UnityEngine.Events.PersistentCallGroup)button.onClick.Get("m_PersistentCalls");
					foreach (UnityEngine.Events.PersistentCall call in group.m_Calls)
					{
						var target = call.m_Target as GameObject;
						Assert.True(target != null && target.GetComponents<Component>().Any(c => c.GetType().GetMethod(call.m_MethodName) != null), name + "/" + button.name + " -> " + call.m_MethodName);
						calls++;
					}
				}
			}
			Assert.True(calls > 50);

			GameObject settings = UnityEngine.Object.Instantiate(bundle.LoadAsset<GameObject>("SettingsDialog.prefab"));
			_roots.Add(settings);
			UserData.current.musicOn = true;
			settings.transform.Find("MusicButton").GetComponent<Button>().onClick.Invoke();
			Assert.False(UserData.current.musicOn);
			Assert.True(settings.transform.Find("MusicButton/MusicOFF").gameObject.activeSelf);
			settings.transform.Find("MusicButton").GetComponent<Button>().onClick.Invoke();
			Assert.True(UserData.current.musicOn);
			Assert.False(settings.transform.Find("MusicButton/MusicOFF").gameObject.activeSelf);
		}
		finally
		{
			bundle.Unload(true);
		}
	}

	static string SourceFile([CallerFilePath] string path = "") => path;
}
