/*
 * Loads the game's configuration and content assets into a lazily created singleton, then starts
 * the services that depend on them. LoadDataAndServicesAsync runs LoadDataAsync, which waits for
 * asset bundles and loads in stages: localization, event badges, economy and event root, permanent
 * configuration and content, then event content. After that, LoadServicesAsync waits for user
 * data, syncs event progress and initializes the service layer. Within a stage the loaders start
 * together and increment a shared counter that, with the stage label, reports progress. Most
 * getters pick the permanent or event copy of a dataset from UserData.current.contentMode, and the
 * lookups search the active set before the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

public class DataManager : IResettable
{
		/// <summary>
		/// Backing field for the lazily created singleton. IResettable.Reset clears it, so the next
		/// access to instance builds a fresh manager with nothing loaded.
		/// </summary>
		private static DataManager _instance = null;
		/// <summary>
		/// Set only at the very end of LoadDataAsync, even if some assets failed to load.
		/// LoadServicesAsync waits on it.
		/// </summary>
		private bool _allDataLoaded = false;
		/// <summary>
		/// Set by InitializeCoroutine just before onInitialized is raised.
		/// </summary>
		private bool _isInitialized = false;
		/// <summary>
		/// Set right after LocalizationManager receives the metadata and library, well before the
		/// rest of the data is loaded.
		/// </summary>
		private bool _isLocalizationInitialized = false;

		/// <summary>
		/// Dialog prefab references keyed by asset file name without extension. The map is created
		/// in LoadCoreConfigurationDataAsync and is null until then.
		/// </summary>
		private Dictionary<string, AssetReferencePrefab> _dialogPrefabMap;

		public NotificationConfigurationData notificationConfigurationData;

		public CoreConfigurationData coreConfigurationData { get; private set; }
		public LootConfigurationSettings lootConfigurationData { get; private set; }
		public StoreConfigurationData storeConfigurationData { get; private set; }
		public PurchaseConfigurationData purchaseConfigurationData { get; private set; }
		public BossConfigurationData bossConfigurationData { get; private set; }
		public AudioConfigurationData audioConfigurationData { get; private set; }
		public AdMediationConfigurationData adMediationConfigurationData { get; private set; }
		public OfferwallConfigurationData offerwallConfigurationData { get; private set; }
		public ShareConfigurationData shareConfigurationData { get; private set; }
		public FacebookFriendsConfigurationData facebookFriendsConfigurationData { get; private set; }
		public LeaderboardConfigurationData leaderboardConfigurationData { get; private set; }
		public UILocalizationSettings uiLocalizationSettings { get; private set; }

		public LocalizationMetaData localizationMetaData { get; private set; }
		public LocalizationLibrary localizationLibrary { get; private set; }

		public IEnumerable<BusinessData> allPermanentBusinessesData { get; private set; }
		public IEnumerable<BusinessData> defaultPermanentBusinessesData { get; private set; }
		public IEnumerable<CharacterData> allPermanentCharactersData { get; private set; }
		public IEnumerable<CharacterData> defaultPermanentCharactersData { get; private set; }
		public IEnumerable<CostumeData> allPermanentCostumesData { get; private set; }
		public IEnumerable<CostumeData> defaultPermanentCostumesData { get; private set; }
		public IEnumerable<ShardData> allShardDatas { get; private set; }
		public IEnumerable<SeasonData> allPermanentSeasonsData { get; private set; }

		/// <summary>
		/// Permanent-content datasets. The mode-switching getters below return these while the
		/// user's content mode is Permanent.
		/// </summary>
		public Economy permanentEconomy { get; private set; }
		public MapConfigurationData permanentMapConfigurationData { get; set; }
		public AdBonusData permanentAdBonusData { get; private set; }
		private PromoConfigurationData permanentPromoConfigurationData { get; set; }
		private GlobalPromoConfigurationData permanentGlobalPromoConfigurationData { get; set; }

		public IEnumerable<BusinessData> allEventBusinessesData { get; private set; }
		public IEnumerable<BusinessData> defaultEventBusinessesData { get; private set; }
		public IEnumerable<CharacterData> allEventCharactersData { get; private set; }
		public IEnumerable<CharacterData> defaultEventCharactersData { get; private set; }
		public IEnumerable<CostumeData> allEventCostumesData { get; private set; }
		public IEnumerable<CostumeData> defaultEventCostumesData { get; private set; }
		public IEnumerable<SeasonData> allEventSeasonsData { get; private set; }

		/// <summary>
		/// Root asset of the event bundle. When it fails to load, the event stage of LoadDataAsync
		/// is skipped and the event datasets remain unassigned.
		/// </summary>
		public EventData eventData { get; private set; }
		public Economy eventEconomy { get; private set; }
		private MapConfigurationData eventMapConfigurationData { get; set; }
		public AdBonusData eventAdBonusData { get; private set; }
		private PromoConfigurationData eventPromoConfigurationData { get; set; }
		private GlobalPromoConfigurationData eventGlobalPromoConfigurationData { get; set; }
		/// <summary>
		/// Lookups keyed by GetLegacyCardType(), used by GetDataFromCardType. The preload
		/// coroutines build them only after every item has reported its preload as done.
		/// </summary>
		private Dictionary<string, BusinessData> _permanentBusinessLookups;
		private Dictionary<string, CharacterData> _permanentCharacterLookups;
		private Dictionary<string, CostumeData> _permanentCostumeLookups;

		private Dictionary<string, BusinessData> _eventBusinessLookups;
		private Dictionary<string, CharacterData> _eventCharacterLookups;
		private Dictionary<string, CostumeData> _eventCostumeLookups;

		/// <summary>
		/// Progress of the current loading stage: its label, how many loaders it has, and how many
		/// have finished. The loaders increment the counter themselves when they complete.
		/// </summary>
		private string _loadStage = string.Empty;
		private int _totalFilesLoading = 0;
		private int _currentFilesLoaded = 0;

		/// <summary>
		/// Pending sets for per-item preloading. An item is added before its Preload starts and
		/// removed by the done callback, and the owning coroutine waits until its list is empty.
		/// </summary>
		private List<BusinessData> _preloadPermanentBusinessDataList = new List<BusinessData>();
		private List<BusinessData> _preloadEventBusinessDataList = new List<BusinessData>();
		private List<CharacterData> _preloadPermanentCharacterDataList = new List<CharacterData>();
		private List<CharacterData> _preloadEventCharacterDataList = new List<CharacterData>();
		private List<ShardData> _preloadShardDataList = new List<ShardData>();

		/// <summary>
		/// Creates the manager on first access and registers it for reset, so after a reset a new
		/// instance replaces the old one on the next read.
		/// </summary>
		public static DataManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DataManager();
					_instance.RegisterForReset();
				}

				return _instance;
			}
		}

		public bool allDataLoaded
		{
			get
			{
				return _allDataLoaded;
			}
		}

		public bool isInitialized
		{
			get
			{
				return _isInitialized;
			}
		}

		public bool isLocalizationInitialized
		{
			get
			{
				return _isLocalizationInitialized;
			}
		}

		/// <summary>
		/// Any content mode other than Permanent selects the event copy. The getters below follow
		/// the same rule and read UserData.current at call time, so their result follows mode
		/// changes.
		/// </summary>
		public AdBonusData adBonusData
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return permanentAdBonusData;
				else
					return eventAdBonusData;
			}
		}

		/// <summary>
		/// Unlike the other mode-based getters, this one returns null when there is no current user
		/// data, and LoadCurrentSeasonData checks for that.
		/// </summary>
		public IEnumerable<SeasonData> allSeasonDatas
		{
			get
			{
				if (UserData.current == null) return null;

				if (UserData.current.contentMode == UserData.Content.Permanent)
					return allPermanentSeasonsData;
				else
					return allEventSeasonsData;
			}
		}

		public Economy economy
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return permanentEconomy;
				else
					return eventEconomy;
			}
		}

		/// <summary>
		/// Null in Permanent mode. In any other mode it is read through eventData.
		/// </summary>
		public EventMilestoneSettings eventMilestoneSettings
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return null;
				else
					return eventData.milestoneSettings;
			}
		}

		public MapConfigurationData mapConfigurationData
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return permanentMapConfigurationData;
				else
					return eventMapConfigurationData;
			}
		}

		public PromoConfigurationData promoConfigurationData
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return permanentPromoConfigurationData;
				else
					return eventPromoConfigurationData;
			}
		}

		public GlobalPromoConfigurationData globalPromoConfigurationData
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return permanentGlobalPromoConfigurationData;
				else
					return eventGlobalPromoConfigurationData;
			}
		}

		public IEnumerable<BusinessData> allBusinessDatas
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return allPermanentBusinessesData;
				else
					return allEventBusinessesData;
			}
		}

		public IEnumerable<BusinessData> defaultBusinessDatas
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return defaultPermanentBusinessesData;
				else
					return defaultEventBusinessesData;
			}
		}

		public IEnumerable<CharacterData> allCharacterDatas
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return allPermanentCharactersData;
				else
					return allEventCharactersData;
			}
		}

		public IEnumerable<CharacterData> defaultCharacterDatas
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return defaultPermanentCharactersData;
				else
					return defaultEventCharactersData;
			}
		}

		public IEnumerable<CostumeData> allCostumeDatas
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return allPermanentCostumesData;
				else
					return allEventCostumesData;
			}
		}

		public IEnumerable<CostumeData> defaultCostumeDatas
		{
			get
			{
				if (UserData.current.contentMode == UserData.Content.Permanent)
					return defaultPermanentCostumesData;
				else
					return defaultEventCostumesData;
			}
		}

		public string loadStage { get { return _loadStage; } }
		public int totalFilesLoading { get { return _totalFilesLoading; } }
		public int currentFilesLoaded { get { return _currentFilesLoaded; } }

		public event Action onInitialized;


		/// <summary>
		/// Only drops the static reference. Loaded assets and event subscriptions held by the old
		/// instance are not touched here.
		/// </summary>
		void IResettable.Reset()
		{
			_instance = null;
		}

		/// <summary>
		/// Runs the two phases in sequence, so services start only after the data phase has ended.
		/// </summary>
		public IEnumerator LoadDataAndServicesAsync()
		{
			yield return LoadDataAsync();
			yield return LoadServicesAsync();
		}

		/// <summary>
		/// The stage order matters. The stage label for the main stage comes from localization
		/// settings loaded first, and the event stage depends on eventData fetched in between. Each
		/// wait polls once per frame.
		/// </summary>
		public IEnumerator LoadDataAsync()
		{
			while (!Preloader.instance.abTestsInitialized)
				yield return null;

			while (!AssetManager.Instance.IsBundleLoaded("data"))
			{
				yield return null;
			}

			// Enabled once the data bundle is available and before any data asset is requested.
			ServiceManager.instance.GetComponent<EconomyService>().enabled = true;

			List<Coroutine> coroutines = new List<Coroutine>();
			// The three localization loaders start together and are then awaited in turn, so the
			// loop ends when the slowest one finishes.
			coroutines.Add(TaskManager.CreateTask(LoadLocalizationMetaDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadLocalizationLibraryDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadLocalizationSettingsDataAsync()).Start());

			_loadStage = "Knock Knock...";
			_totalFilesLoading = coroutines.Count;
			foreach (Coroutine coroutine in coroutines)
			{
				yield return coroutine;
			}

			// These calls must follow the localization stage, because the metadata and library
			// they use are assigned by its loaders.
			LocalizationManager.Init(localizationMetaData);
			LocalizationManager.Instance.SetLibrary(localizationLibrary);
			_isLocalizationInitialized = true;

			while (!AssetManager.Instance.IsBundleLoaded("eventbadge"))
			{
				yield return null;
			}

			// Waited for in full before the event bundle is checked. Badges are not counted in the
			// progress figures.
			yield return TaskManager.CreateTask(LoadAndInitializeEventBadges()).Start();

			while (!AssetManager.Instance.IsBundleLoaded("event"))
			{
				yield return null;
			}

			// Failures are only reported through the error callbacks. The event block below copes
			// with a null eventData by skipping all of its assignments.
			permanentEconomy = AssetManager.Instance.GetAsset<Economy>("Main.asset", e =>
			{
				Debug.LogError($"{nameof(DataManager)}.{nameof(LoadDataAndServicesAsync)}: Failed to load permanent economy. Exception={e}");
			});

			eventData = AssetManager.Instance.GetAssetFromBundle<EventData>("event", "EventRoot.asset", e =>
			{
				Debug.LogError($"{nameof(DataManager)}.{nameof(LoadDataAndServicesAsync)}: Failed to load event data. Exception={e}");
			});

			// Copies sub-assets out of the event root and logs each one that is missing. Milestone
			// Setup runs only when the event economy is present as well.
			if (eventData != null)
			{
				if (eventData.economy != null)
				{
					eventEconomy = eventData.economy;

					if (eventData.milestoneSettings != null)
					{
						eventData.milestoneSettings.Setup();
					}
				}
				else
				{
					Debug.LogError($"{nameof(DataManager)}.{nameof(LoadDataAndServicesAsync)}: Failed to load event economy.");
				}

				if (eventData.seasons != null)
				{
					allEventSeasonsData = eventData.seasons.SeasonData.AsEnumerable();
				}
				else
				{
					Debug.LogError($"{nameof(DataManager)}.{nameof(LoadDataAndServicesAsync)}: Failed to load event seasons list.");
				}

				if (eventData.promoConfiguration != null)
				{
					eventPromoConfigurationData = eventData.promoConfiguration;
				}
				else
				{
					Debug.LogError($"{nameof(DataManager)}.{nameof(LoadDataAndServicesAsync)}: Failed to load event promo configuration.");
				}

				if (eventData.globalPromoConfiguration != null)
				{
					eventGlobalPromoConfigurationData = eventData.globalPromoConfiguration;
				}
			}

			// The main stage starts only after the costumes and prefabs bundles are loaded too.
			while (!AssetManager.Instance.IsBundleLoaded("costumes"))
			{
				yield return null;
			}

			while (!AssetManager.Instance.IsBundleLoaded("prefabs"))
			{
				yield return null;
			}

			// Main stage: the list is reused. The counters are reset below, once every loader has
			// been started.
			coroutines.Clear();

			coroutines.Add(TaskManager.CreateTask(LoadCoreConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPermanentMapConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPermanentCharacterDataListAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPermanentBusinessDataListAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPermanentSeasonDataListAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPermanentAdBonusDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPermanentPromoConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPermanentGlobalPromoConfigurationDataAsync()).Start());

			coroutines.Add(TaskManager.CreateTask(LoadLootConfigurationDataAsync()).Start());

			coroutines.Add(TaskManager.CreateTask(LoadStoreConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadPurchaseConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadNotificationConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadBossConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadAudioConfigurationDataAsync()).Start());

			coroutines.Add(TaskManager.CreateTask(LoadAdMediationConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadOfferwallConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadShareConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadFacebookFriendsConfigurationDataAsync()).Start());
			coroutines.Add(TaskManager.CreateTask(LoadLeaderboardConfigurationDataAsync()).Start());

			coroutines.Add(TaskManager.CreateTask(LoadShardDataListAsync()).Start());

			_totalFilesLoading = coroutines.Count;
			_currentFilesLoaded = 0;
			// Uses the localized label from the UI settings loaded in the first stage.
			_loadStage = uiLocalizationSettings.loadingDatas;
			foreach (Coroutine coroutine in coroutines)
			{
				yield return coroutine;
			}

			// The event stage runs only when the event root loaded. Each of its loaders also
			// checks its own sub-asset and still increments the counter when that sub-asset is
			// missing.
			if (eventData != null)
			{
				coroutines.Clear();

				coroutines.Add(TaskManager.CreateTask(LoadEventCharacterDataListAsync()).Start());
				coroutines.Add(TaskManager.CreateTask(LoadEventBusinessDataListAsync()).Start());
				coroutines.Add(TaskManager.CreateTask(LoadEventMapConfigurationDataAsync()).Start());
				coroutines.Add(TaskManager.CreateTask(LoadEventMilestoneSettingsAsync()).Start());
				coroutines.Add(TaskManager.CreateTask(LoadEventAdBonusDataAsync()).Start());

				_totalFilesLoading = coroutines.Count - 1;
				_currentFilesLoaded = 0;
				_loadStage = uiLocalizationSettings.loadingEvents;
				foreach (Coroutine coroutine in coroutines)
				{
					yield return coroutine;
				}
			}

			_allDataLoaded = true;
		}

		/// <summary>
		/// Assigns the metadata from the success callback. The counter is incremented whether or
		/// not the load succeeded, because failures only go to Debug.LogError. The next two loaders
		/// work the same way.
		/// </summary>
		private IEnumerator LoadLocalizationMetaDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("LocalizationMetaData.asset", (LocalizationMetaData data) =>
			{
				localizationMetaData = data;
			}, Debug.LogError);

			_currentFilesLoaded++;
		}

		private IEnumerator LoadLocalizationLibraryDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("english.asset", (LocalizationLibrary data) =>
			{
				localizationLibrary = data;
			}, Debug.LogError);

			_currentFilesLoaded++;
		}

		private IEnumerator LoadLocalizationSettingsDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("UILocalizationSettings.asset", (UILocalizationSettings data) =>
			{
				uiLocalizationSettings = data;
			}, Debug.LogError);

			_currentFilesLoaded++;
		}

		/// <summary>
		/// Applies the badges to the preloader only when the asset was found.
		/// </summary>
		private IEnumerator LoadAndInitializeEventBadges()
		{
			EventBadgeData badgeData = null;

			yield return AssetManager.Instance.GetAssetAsync("EventBadgeData.asset", (EventBadgeData data) =>
			{
				badgeData = data;
			}, Debug.LogError);

			if (badgeData != null)
			{
				Preloader.instance.ApplyEventBadges(badgeData);
			}
		}

		/// <summary>
		/// Loads the sorted character list, then waits for the preload that fills the permanent
		/// character and costume datasets and lookups. The counter moves only after both have
		/// finished.
		/// </summary>
		private IEnumerator LoadPermanentCharacterDataListAsync()
		{
			CharacterDataSortedList characterDataSortedList = null;
			yield return AssetManager.Instance.GetAssetAsync("CharacterDataList", (CharacterDataSortedList list) =>
			{
				characterDataSortedList = list;
			}, Debug.LogError);

			yield return TaskManager.CreateTask(PreloadPermanentCharactersData(characterDataSortedList)).Start();
			_currentFilesLoaded++;
		}

		/// <summary>
		/// Same shape as the character loader, but for businesses. No error callback is passed
		/// here.
		/// </summary>
		private IEnumerator LoadPermanentBusinessDataListAsync()
		{
			BusinessDataSortedList businessDataSortedList = null;
			yield return AssetManager.Instance.GetAssetAsync("BusinessDataList", (BusinessDataSortedList list) =>
			{
				businessDataSortedList = list;
			});

			yield return TaskManager.CreateTask(PreloadPermanentBusinessesData(businessDataSortedList)).Start();
			_currentFilesLoaded++;
		}

		/// <summary>
		/// Exposes the list's SeasonData as the permanent seasons, with no per-item preloading.
		/// </summary>
		private IEnumerator LoadPermanentSeasonDataListAsync()
		{
			SeasonDataSortedList seasonDataSortedList = null;
			yield return AssetManager.Instance.GetAssetAsync("SeasonDataList", (SeasonDataSortedList list) =>
			{
				seasonDataSortedList = list;
			});

			allPermanentSeasonsData = seasonDataSortedList.SeasonData.AsEnumerable();

			_currentFilesLoaded++;
		}

		/// <summary>
		/// The event map is preloaded before it is published, so mapConfigurationData in event mode
		/// only ever returns a preloaded map.
		/// </summary>
		private IEnumerator LoadEventMapConfigurationDataAsync()
		{
			if (eventData != null && eventData.mapConfiguration != null)
			{
				yield return eventData.mapConfiguration.Preload();

				eventMapConfigurationData = eventData.mapConfiguration;
			}

			_currentFilesLoaded++;
		}

		/// <summary>
		/// Preloads the milestone settings, whose Setup already ran in LoadDataAsync. Nothing new
		/// is stored here.
		/// </summary>
		private IEnumerator LoadEventMilestoneSettingsAsync()
		{
			if (eventData != null && eventData.milestoneSettings != null)
			{
				yield return eventData.milestoneSettings.Preload();
			}

			_currentFilesLoaded++;
		}

		/// <summary>
		/// Reuses the per-item preload path of the permanent list, but writes the event fields and
		/// lookups instead.
		/// </summary>
		private IEnumerator LoadEventCharacterDataListAsync()
		{
			if (eventData != null && eventData.characters != null)
			{
				yield return TaskManager.CreateTask(PreloadEventCharactersData(eventData.characters)).Start();
			}

			_currentFilesLoaded++;
		}

		private IEnumerator LoadEventBusinessDataListAsync()
		{
			if (eventData != null && eventData.businesses != null)
			{
				yield return TaskManager.CreateTask(PreloadEventBusinessesData(eventData.businesses)).Start();
			}

			_currentFilesLoaded++;
		}

		/// <summary>
		/// After the core settings preload their assets, builds the dialog map. For example, a
		/// reference with path "Dialogs/ShopDialog.prefab" is stored under "ShopDialog". References
		/// with empty paths are skipped, and two paths with the same file name make Dictionary.Add
		/// throw.
		/// </summary>
		private IEnumerator LoadCoreConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("CoreSettings.asset", (CoreConfigurationData data) =>
			{
				coreConfigurationData = data;
			});

			yield return coreConfigurationData.PreloadAssets();

			_dialogPrefabMap = new Dictionary<string, AssetReferencePrefab>();
			var dialogConfigurationData = coreConfigurationData.dialogConfigurationData;

			var dialogPrefabReferences = dialogConfigurationData.assetReferenceDialogs;
			for (int i = 0; i < dialogPrefabReferences.Length; ++i)
			{
				if (!string.IsNullOrEmpty(dialogPrefabReferences[i].path))
				{
					var assetName = Path.GetFileNameWithoutExtension(dialogPrefabReferences[i].path);
					_dialogPrefabMap.Add(assetName, dialogPrefabReferences[i]);
				}
			}

			_currentFilesLoaded++;
		}

		/// <summary>
		/// Loaded through Resources rather than from an asset bundle. The request is polled each
		/// frame, and the as cast leaves the property null if nothing of that type exists at the
		/// path.
		/// </summary>
		private IEnumerator LoadLootConfigurationDataAsync()
		{
			var request = Resources.LoadAsync<LootConfigurationSettings>("Data/Settings/LootSettings");

			while (!request.isDone)
			{
				yield return null;
			}

			lootConfigurationData = request.asset as LootConfigurationSettings;
			_currentFilesLoaded++;
		}

		/// <summary>
		/// The simple loaders from here on share one shape: request the asset, assign it from the
		/// success callback, then count the file. The property is assigned only if that callback
		/// runs.
		/// </summary>
		private IEnumerator LoadStoreConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("StoreSettings.asset", (StoreConfigurationData data) =>
			{
				storeConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadPurchaseConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("PurchaseSettings.asset", (PurchaseConfigurationData data) =>
			{
				purchaseConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadNotificationConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("NotificationSettings.asset", (NotificationConfigurationData data) =>
			{
				notificationConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadBossConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("BossSettings.asset", (BossConfigurationData data) =>
			{
				bossConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadAudioConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("AudioSettings.asset", (AudioConfigurationData data) =>
			{
				audioConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		/// <summary>
		/// The map is assigned before its Preload finishes, unlike the event map, but the loader
		/// counts itself only after the preload.
		/// </summary>
		private IEnumerator LoadPermanentMapConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("MapSettings.asset", (MapConfigurationData data) =>
			{
				permanentMapConfigurationData = data;
			});

			yield return permanentMapConfigurationData.Preload();

			_currentFilesLoaded++;
		}

		/// <summary>
		/// The promo and global promo loaders both wait for PreloadAssets before counting
		/// themselves.
		/// </summary>
		private IEnumerator LoadPermanentPromoConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("PromoSettings.asset", (PromoConfigurationData data) =>
			{
				permanentPromoConfigurationData = data;
			});

			yield return permanentPromoConfigurationData.PreloadAssets();

			_currentFilesLoaded++;
		}

		private IEnumerator LoadPermanentGlobalPromoConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("GlobalPromoConfigurationData.asset", (GlobalPromoConfigurationData data) =>
			{
				permanentGlobalPromoConfigurationData = data;
			});

			yield return permanentGlobalPromoConfigurationData.PreloadAssets();
			_currentFilesLoaded++;
		}

		private IEnumerator LoadAdMediationConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("AdMediationSettings.asset", (AdMediationConfigurationData data) =>
			{
				adMediationConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadOfferwallConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("OfferwallSettings.asset", (OfferwallConfigurationData data) =>
			{
				offerwallConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadShareConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("ShareSettings.asset", (ShareConfigurationData data) =>
			{
				shareConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadFacebookFriendsConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("FacebookFriendsSettings.asset", (FacebookFriendsConfigurationData data) =>
			{
				facebookFriendsConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		private IEnumerator LoadLeaderboardConfigurationDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("LeaderboardConfigurationData.asset", (LeaderboardConfigurationData data) =>
			{
				leaderboardConfigurationData = data;
			});

			_currentFilesLoaded++;
		}

		/// <summary>
		/// Tags the asset as permanent content. The event counterpart is tagged TimeLimitedEvent,
		/// so each copy carries the mode it belongs to.
		/// </summary>
		private IEnumerator LoadPermanentAdBonusDataAsync()
		{
			yield return AssetManager.Instance.GetAssetAsync("DefaultAdBonus.asset", (AdBonusData data) =>
			{
				permanentAdBonusData = data;
				permanentAdBonusData.contentMode = UserData.Content.Permanent;
			});

			_currentFilesLoaded++;
		}

		/// <summary>
		/// Loads the shard list and waits for its preload, which publishes allShardDatas.
		/// </summary>
		private IEnumerator LoadShardDataListAsync()
		{
			ShardDataList shardDataList = null;
			yield return AssetManager.Instance.GetAssetAsync("ShardDataList", (ShardDataList list) =>
			{
				shardDataList = list;
			}, Debug.LogError);

			yield return TaskManager.CreateTask(PreloadShardData(shardDataList)).Start();
			_currentFilesLoaded++;
		}

		/// <summary>
		/// Takes the ad bonus from the event root instead of loading a file. The yield break keeps
		/// this method an iterator, so it can run as a task like the others.
		/// </summary>
		private IEnumerator LoadEventAdBonusDataAsync()
		{
			if (eventData != null && eventData.adBonusData != null)
			{
				eventAdBonusData = eventData.adBonusData;
				eventAdBonusData.contentMode = UserData.Content.TimeLimitedEvent;
			}

			_currentFilesLoaded++;
			yield break;
		}

		/// <summary>
		/// Waits until both user data exists and all data has loaded, because the event sync and
		/// initialization below read both.
		/// </summary>
		public IEnumerator LoadServicesAsync()
		{
			yield return new WaitWhile(() => UserData.current == null || !_allDataLoaded);

			UpdateEventProgressFromData();

			// Subscribed before initialization starts, so content changes raised from here on
			// preload the current season's data.
			UserData.current.onContentChanged += LoadCurrentSeasonData;

			yield return TaskManager.CreateTask(InitializeCoroutine()).Start();
		}

		/// <summary>
		/// Brings the saved event progress in line with the loaded event. With no event, or an
		/// event without an id, progress is reset and both next-event times are set to
		/// DateTime.MinValue.
		/// </summary>
		public void UpdateEventProgressFromData()
		{
			if (eventData == null)
			{
				if (UserData.current.eventUserDataProgress != null)
					UserData.current.eventUserDataProgress.ResetToDefaultValues();
				UserData.current.nextEventStartTime = DateTime.MinValue;
				UserData.current.nextEventEndTime = DateTime.MinValue;
			}
			else
			{
				// For example, if the stored contentName is "A" and the loaded eventID is "B",
				// progress is reset, contentName becomes "B", and the times are cleared unless
				// forceDebugEventTimes is set. A matching id keeps progress as it is.
				if (!string.IsNullOrEmpty(eventData.eventID))
				{
					var progress = eventData.eventID;
					if (progress != UserData.current.eventUserDataProgress.contentName)
					{
						UserData.current.eventUserDataProgress.ResetToDefaultValues();
						UserData.current.eventUserDataProgress.contentName = progress;

						if (!UserData.current.forceDebugEventTimes)
						{
							UserData.current.nextEventStartTime = DateTime.MinValue;
							UserData.current.nextEventEndTime = DateTime.MinValue;
						}
					}
				}
				else
				{
					Debug.LogError("Loaded event data has no event id!");

					if (UserData.current.eventUserDataProgress != null)
						UserData.current.eventUserDataProgress.ResetToDefaultValues();
					UserData.current.nextEventStartTime = DateTime.MinValue;
					UserData.current.nextEventEndTime = DateTime.MinValue;
				}
			}
		}

		/// <summary>
		/// Order: initialize services, finish user data setup, set the default content mode, then
		/// activate the user and start saving. Only after that are the flag set and listeners
		/// notified.
		/// </summary>
		private IEnumerator InitializeCoroutine()
		{
			yield return ServiceManager.instance.Initialize();

			UserData.current.PostServicesInitialization();

			User user = BaseGameController.instance.user;

			UserData.current.contentMode = UserData.DEFAULT_CONTENT;

			user.Activate();
			user.BeginSaveLoop();

			_isInitialized = true;

			if (onInitialized != null)
				onInitialized();
		}

		//call when content changes
		private void LoadCurrentSeasonData(UserData.Content newContent, UserData.Content oldContent)
		{
			// Ignores both content arguments and reads the season list for the mode now active.
			// For example, with three seasons and seasonIndex 5, ElementAtOrDefault yields null
			// and nothing is preloaded.
			if (instance != null)
			{
				if (instance.allSeasonDatas != null)
				{
					if (UserData.current != null)
					{
						int index = UserData.current.seasonIndex;
						SeasonData data = instance.allSeasonDatas.ElementAtOrDefault(index);
						if (data != null)
						{
							data.PreloadGoalTargetData();
							data.PreloadActiveBusinessData();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null for unknown names. This requires the core configuration loader to have run,
		/// because the map is created there.
		/// </summary>
		public AssetReferencePrefab GetDialogAssetReference(string dialogPrefabName)
		{
			AssetReferencePrefab result;

			if (_dialogPrefabMap.TryGetValue(dialogPrefabName, out result))
				return result;

			return null;
		}

		/// <summary>
		/// Does nothing for names that are not in the map.
		/// </summary>
		public void UnloadDialogAssetReference(string dialogPrefabName)
		{
			AssetReferencePrefab result;

			if (_dialogPrefabMap.TryGetValue(dialogPrefabName, out result))
				result.Unload();
		}

		/// <summary>
		/// Preloads the list, then every character. Costume and lookup data are built only after
		/// every done callback has fired.
		/// </summary>
		private IEnumerator PreloadPermanentCharactersData(CharacterDataSortedList characterDataList)
		{
			yield return characterDataList.Preload();

			allPermanentCharactersData = characterDataList.characterData.AsEnumerable();
			// A deferred LINQ query: the default set is the characters whose specialCharacter is
			// not None, evaluated again each time it is enumerated.
			defaultPermanentCharactersData = allPermanentCharactersData.Where(characterData => characterData.specialCharacter != SpecialCharacter.None);

			foreach (CharacterData characterData in allPermanentCharactersData)
			{
				// The item is added before Preload starts, so a done callback raised immediately
				// can still find and remove it.
				_preloadPermanentCharacterDataList.Add(characterData);
				characterData.Preload(PreloadPermanentCharacterDataDone);
			}

			// An empty list passes at once. Otherwise the loop waits frame by frame until the last
			// callback arrives.
			while (_preloadPermanentCharacterDataList.Count > 0)
			{
				yield return null;
			}

			// Costumes are flattened from each character's allCostumeData. Duplicate legacy card
			// types make ToDictionary throw, which ends this coroutine without building the
			// lookups.
			allPermanentCostumesData = allPermanentCharactersData.SelectMany(x => x.allCostumeData);
			defaultPermanentCostumesData = allPermanentCharactersData.Select(x => x.defaultCostume);
			_permanentCharacterLookups = allPermanentCharactersData.ToDictionary(x => x.GetLegacyCardType(), x => x);
			_permanentCostumeLookups = allPermanentCostumesData.ToDictionary(x => x.GetLegacyCardType(), x => x);
		}

		/// <summary>
		/// Removes the finished item from the pending set. When the set is empty, the waiting
		/// coroutine continues.
		/// </summary>
		private void PreloadPermanentCharacterDataDone(CharacterData characterData)
		{
			_preloadPermanentCharacterDataList.Remove(characterData);
		}

		private IEnumerator PreloadEventCharactersData(CharacterDataSortedList characterDataList)
		{
			yield return characterDataList.Preload();

			allEventCharactersData = characterDataList.characterData.AsEnumerable();
			defaultEventCharactersData = allEventCharactersData.Where(characterData => characterData.specialCharacter != SpecialCharacter.None);

			foreach (CharacterData characterData in allEventCharactersData)
			{
				_preloadEventCharacterDataList.Add(characterData);
				characterData.Preload(PreloadEventCharacterDataDone);
			}

			while (_preloadEventCharacterDataList.Count > 0)
			{
				yield return null;
			}

			allEventCostumesData = allEventCharactersData.SelectMany(x => x.allCostumeData);
			defaultEventCostumesData = allEventCharactersData.Select(x => x.defaultCostume);
			_eventCharacterLookups = allEventCharactersData.ToDictionary(x => x.GetLegacyCardType(), x => x);
			_eventCostumeLookups = allEventCostumesData.ToDictionary(x => x.GetLegacyCardType(), x => x);
		}

		private void PreloadEventCharacterDataDone(CharacterData characterData)
		{
			_preloadEventCharacterDataList.Remove(characterData);
		}

		private IEnumerator PreloadPermanentBusinessesData(BusinessDataSortedList businessDataList)
		{
			yield return businessDataList.Preload();

			allPermanentBusinessesData = businessDataList.businessData.AsEnumerable();
			// An identity projection, so the default businesses are the same items as all
			// businesses.
			defaultPermanentBusinessesData = allPermanentBusinessesData.Select(businessData => businessData);

			foreach (BusinessData businessData in allPermanentBusinessesData)
			{
				_preloadPermanentBusinessDataList.Add(businessData);
				businessData.Preload(PreloadPermanentBusinessDataDone);
			}

			while (_preloadPermanentBusinessDataList.Count > 0)
			{
				yield return null;
			}
			_permanentBusinessLookups = allPermanentBusinessesData.ToDictionary(x => x.GetLegacyCardType(), x => x);
		}

		private void PreloadPermanentBusinessDataDone(BusinessData businessData)
		{
			_preloadPermanentBusinessDataList.Remove(businessData);
		}

		private IEnumerator PreloadEventBusinessesData(BusinessDataSortedList businessDataList)
		{
			yield return businessDataList.Preload();

			allEventBusinessesData = businessDataList.businessData.AsEnumerable();
			defaultEventBusinessesData = allEventBusinessesData.Select(businessData => businessData);

			foreach (BusinessData businessData in allEventBusinessesData)
			{
				_preloadEventBusinessDataList.Add(businessData);
				businessData.Preload(PreloadEventBusinessDataDone);
			}

			while (_preloadEventBusinessDataList.Count > 0)
			{
				yield return null;
			}
			_eventBusinessLookups = allEventBusinessesData.ToDictionary(x => x.GetLegacyCardType(), x => x);
		}

		private void PreloadEventBusinessDataDone(BusinessData businessData)
		{
			_preloadEventBusinessDataList.Remove(businessData);
		}

		/// <summary>
		/// Unlike characters and businesses, shards are not preloaded item by item here.
		/// </summary>
		private IEnumerator PreloadShardData(ShardDataList shardDataList)
		{
			yield return shardDataList.Preload();

			allShardDatas = shardDataList.shardData.AsEnumerable();
		}

		/// <summary>
		/// Returns null when the found item is not a T.
		/// </summary>
		public T GetDataFromAssetName<T>(UpgradeableType type,string name) where T : ScriptableObject, IProgressData
		{
			return GetDataFromAssetName(type,name) as T;
		}

		/// <summary>
		/// Matches by ScriptableObject name, searching the active mode's set first and the other
		/// mode's set second.
		/// </summary>
		public IProgressData GetDataFromAssetName(UpgradeableType type,string name)
		{
			IEnumerable<ScriptableObject> permanentData = null;
			IEnumerable<ScriptableObject> eventData = null;

			switch (type)
			{
				case UpgradeableType.Business:
					permanentData = allPermanentBusinessesData.OfType<ScriptableObject>();
					eventData = allEventBusinessesData.OfType<ScriptableObject>();
					break;
				case UpgradeableType.Character:
					permanentData = allPermanentCharactersData.OfType<ScriptableObject>();
					eventData = allEventCharactersData.OfType<ScriptableObject>();
					break;
				case UpgradeableType.Costume:
					permanentData = allPermanentCostumesData.OfType<ScriptableObject>();
					eventData = allEventCostumesData.OfType<ScriptableObject>();
					break;
			}

			IProgressData data = null;
			switch (UserData.current.contentMode)
			{
				case UserData.Content.TimeLimitedEvent:
					// For example, in event mode a name found only in the permanent businesses
					// still resolves, and the result is null only if neither set has it or the
					// match is not an IProgressData.
					data = (eventData.FirstOrDefault(x => x.name == name) ?? permanentData.FirstOrDefault(x => x.name == name)) as IProgressData;
					return data;
				case UserData.Content.Permanent:
				default:
					data = (permanentData.FirstOrDefault(x => x.name == name) ?? eventData.FirstOrDefault(x => x.name == name)) as IProgressData;
					return data;
			}
		}

		/// <summary>
		/// Dictionary lookup by legacy card type, active mode first with a fallback to the other
		/// mode. A mismatch between type and T yields null through the as cast.
		/// </summary>
		public T GetDataFromCardType<T>(UpgradeableType type, string cardType) where T : ScriptableObject, IProgressData
		{
			if (type == UpgradeableType.Business)
			{
				BusinessData resultBusiness = null;

				switch (UserData.current.contentMode)
				{
					case UserData.Content.TimeLimitedEvent:
						// A failed TryGetValue sets the out value to null, so a miss in both
						// dictionaries leaves the result null.
						if (!_eventBusinessLookups.TryGetValue(cardType, out resultBusiness))
						{
							if (_permanentBusinessLookups.TryGetValue(cardType, out resultBusiness))
							{
							}
						}
						break;
					case UserData.Content.Permanent:
					default:
						if (!_permanentBusinessLookups.TryGetValue(cardType, out resultBusiness))
						{
							if (_eventBusinessLookups.TryGetValue(cardType, out resultBusiness))
							{
							}
						}
						break;
				}
				return resultBusiness as T;
			}
			else if (type == UpgradeableType.Character)
			{
				CharacterData resultCharacter = null;

				switch (UserData.current.contentMode)
				{
					case UserData.Content.TimeLimitedEvent:
						if (!_eventCharacterLookups.TryGetValue(cardType, out resultCharacter))
						{
							if (_permanentCharacterLookups.TryGetValue(cardType, out resultCharacter))
							{
							}
						}
						break;
					case UserData.Content.Permanent:
					default:
						if (!_permanentCharacterLookups.TryGetValue(cardType, out resultCharacter))
						{
							if (_eventCharacterLookups.TryGetValue(cardType, out resultCharacter))
							{
							}
						}
						break;
				}
				return resultCharacter as T;
			}
			else if (type == UpgradeableType.Costume)
			{
				CostumeData resultCostume = null;

				switch (UserData.current.contentMode)
				{
					case UserData.Content.TimeLimitedEvent:
						if (!_eventCostumeLookups.TryGetValue(cardType, out resultCostume))
						{
							if (_permanentCostumeLookups.TryGetValue(cardType, out resultCostume))
							{
							}
						}
						break;
					case UserData.Content.Permanent:
					default:
						if (!_permanentCostumeLookups.TryGetValue(cardType, out resultCostume))
						{
							if (_eventCostumeLookups.TryGetValue(cardType, out resultCostume))
							{
							}
						}
						break;
				}
				return resultCostume as T;
			}

			Debug.LogError("Unhandled UpgradeableType: " + type);
			return null;
		}

		/// <summary>
		/// Searches businesses, then characters, then costumes, and returns the first hit. Each
		/// search uses the current mode's fallback order, and the method throws when none of them
		/// matches.
		/// </summary>
		public IProgressData GetDataFromCardType(string cardType)
		{
			var data = GetDataFromCardType<BusinessData>(UpgradeableType.Business, cardType);

			if (data != null)
				return data;

			var character = GetDataFromCardType<CharacterData>(UpgradeableType.Character, cardType);

			if (character != null)
				return character;

			var costume = GetDataFromCardType<CostumeData>(UpgradeableType.Costume, cardType);

			if (costume != null)
				return costume;

			throw new Exception($"Could not find Upgradeable for cardType: {cardType}");
		}

		/// <summary>
		/// Uses the same search order as GetDataFromCardType but reports which kind matched, and
		/// throws when none does.
		/// </summary>
		public UpgradeableType GetUpgradeableTypeFromCardType(string cardType)
		{
			var data = GetDataFromCardType<BusinessData>(UpgradeableType.Business, cardType);

			if (data != null)
				return UpgradeableType.Business;

			var character = GetDataFromCardType<CharacterData>(UpgradeableType.Character, cardType);

			if (character != null)
				return UpgradeableType.Character;

			var costume = GetDataFromCardType<CostumeData>(UpgradeableType.Costume, cardType);

			if (costume != null)
				return UpgradeableType.Costume;

			throw new Exception($"Could not find Upgradeable for cardType: {cardType}");
		}
}
