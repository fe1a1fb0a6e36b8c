using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

namespace SoltaVex.GenericStore
{
	/// <summary>
	/// The player's save: one root GSObject holding one object per Category ("user", "progress",
	/// "event"), loaded from and saved to every store service added to it (the backend and the
	/// device). Objects tell it through SetDirty that the save has changed.
	/// </summary>
	public class GenericStore
	{
		public enum UserBanInfo
		{
			UnBanned,
			Banned
		}

		private const string UID_KEY = "GenericStore.uid";
		private const string GAME_SERVICES_ID_KEY = "GenericStore.gameServicesID";
		private const string LOAD_USING_GAME_SERVICE_ID_KEY = "GenericStore.loadDataUsingGameServiceID";

		private static GenericStore _instance;

		private readonly List<IStoreService> _storeServices = new List<IStoreService>();
		private GSObject _data;
		private bool _isDirty;
		private bool _isInitialized;
		private string _uid;
		private string _gameServicesID;
		private bool _loadDataUsingGameServiceID;

		/// <summary>
		/// Raised once every service of a save has answered, with the last error met (null when all
		/// succeeded) and the services the save went to.
		/// </summary>
		public event Action<GSError, StoreServiceType> onSaveCompleted;

		public static GenericStore instance
		{
			get
			{
				if (_instance == null)
					_instance = new GenericStore();
				return _instance;
			}
		}

		#region Identity

		public string uid
		{
			get { return _uid; }
			set
			{
				_uid = value;
				PlayerPrefs.SetString(UID_KEY, value ?? string.Empty);
				PlayerPrefs.Save();
			}
		}

		public string previousUID { get; set; }

		public string sessionKey { get; set; }

		public string gameServicesID
		{
			get { return _gameServicesID; }
			set
			{
				_gameServicesID = value;
				PlayerPrefs.SetString(GAME_SERVICES_ID_KEY, value ?? string.Empty);
				PlayerPrefs.Save();
			}
		}

		public bool loadDataUsingGameServiceID
		{
			get { return _loadDataUsingGameServiceID; }
			set
			{
				_loadDataUsingGameServiceID = value;
				PlayerPrefs.SetInt(LOAD_USING_GAME_SERVICE_ID_KEY, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}

		public UserBanInfo userbanned { get; set; }

		public bool blockRemoteDataSave { get; set; }

		#endregion

		#region Data

		public GSObject data
		{
			get { return _data; }
		}

		public bool isDirty
		{
			get { return _isDirty; }
		}

		/// <summary>
		/// The time of the last save on this device, in Unix seconds, or empty when there is none.
		/// The backend compares it with its own copy to pick the newer save.
		/// </summary>
		public string localDataLastSavedTime
		{
			get
			{
				DateTime lastModified = LastModifiedTime(Category.User);
				if (lastModified == DateTime.MinValue)
					return string.Empty;
				return ((long)(lastModified - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// The season of the permanent progress held on this device (set by the local load).
		/// </summary>
		public int currentSeasonLocalData { get; private set; }

		#endregion

		public void AddStoreService(IStoreService storeService)
		{
			if (storeService != null && !_storeServices.Contains(storeService))
				_storeServices.Add(storeService);
		}

		/// <summary>
		/// Reads the identifiers kept on the device and starts with an empty save.
		/// </summary>
		public void Initialize()
		{
			_uid = PlayerPrefs.GetString(UID_KEY, string.Empty);
			_gameServicesID = PlayerPrefs.GetString(GAME_SERVICES_ID_KEY, string.Empty);
			_loadDataUsingGameServiceID = PlayerPrefs.GetInt(LOAD_USING_GAME_SERVICE_ID_KEY, 0) == 1;
			if (_data == null)
				_data = new GSObject();
			_isInitialized = true;
		}

		/// <summary>
		/// Forgets the services and the loaded save; used when the game restarts from the
		/// "Loading" scene, which adds its services again.
		/// </summary>
		public void Reset()
		{
			_storeServices.Clear();
			_data = null;
			_isDirty = false;
			_isInitialized = false;
			sessionKey = string.Empty;
			blockRemoteDataSave = false;
		}

		public void SetDirty(GSObject gsObject)
		{
			_isDirty = true;
		}

		/// <summary>
		/// An object for the JSONParser to fill from a save: it starts empty, without the values its
		/// constructor may have stored (the parser's values would not replace those of another type).
		/// </summary>
		public object InstantiateType(Type type)
		{
			object instance = Activator.CreateInstance(type, true);
			GSObject gsObject = instance as GSObject;
			if (gsObject != null)
				gsObject.data.Clear();
			return instance;
		}

		#region Get / Set

		/// <summary>
		/// The root object stored under key; when there is none, the factory makes one and it is
		/// stored.
		/// </summary>
		public T Get<T>(Func<T> defaultValueConstructor, string key)
		{
			if (_data == null)
				_data = new GSObject();
			object value;
			if (_data.data.TryGetValue(key, out value) && value is T)
				return (T)value;

			T created = defaultValueConstructor != null ? defaultValueConstructor() : default(T);
			Set(key, created);
			return created;
		}

		public void Set<T>(string key, T value)
		{
			if (_data == null)
				_data = new GSObject();
			_data.data[key] = value;
			_isDirty = true;
		}

		#endregion

		#region Categories

		public static string GetRootNodeNameByCategory(Category category)
		{
			switch (category)
			{
				case Category.User:
					return "user";
				case Category.PermanentProgression:
					return "progress";
				case Category.EventProgression:
					return "event";
			}
			return null;
		}

		/// <summary>
		/// When the category was last saved on this device (UTC), or DateTime.MinValue.
		/// </summary>
		public DateTime LastModifiedTime(Category category)
		{
			DateTime latest = DateTime.MinValue;
			foreach (LocalStoreService localStore in _storeServices.OfType<LocalStoreService>())
			{
				DateTime modified = localStore.LastModifiedTime(category);
				if (modified > latest)
					latest = modified;
			}
			return latest;
		}

		public void ClearLocalStoreFiles()
		{
			foreach (LocalStoreService localStore in _storeServices.OfType<LocalStoreService>())
				localStore.ClearFiles();
		}

		/// <summary>
		/// A short label for a save time, e.g. "Today, 14:05" or "3 Mar 2024, 09:12".
		/// </summary>
		public static string GetLastSaveLabel(DateTime dateTime)
		{
			if (dateTime == DateTime.MinValue)
				return "-";
			DateTime today = DateTime.Now.Date;
			string time = dateTime.ToString("HH:mm", CultureInfo.InvariantCulture);
			if (dateTime.Date == today)
				return "Today, " + time;
			if (dateTime.Date == today.AddDays(-1))
				return "Yesterday, " + time;
			return dateTime.ToString("d MMM yyyy", CultureInfo.InvariantCulture) + ", " + time;
		}

		#endregion

		#region Load

		private class LoadResult
		{
			public IStoreService service;
			public GSSelectionType selection;
			public LoadMethod method;
			public GSObject data;
			public GSError error;
		}

		private IEnumerable<IStoreService> GetServices(StoreServiceType serviceType)
		{
			return _storeServices.Where(service =>
				serviceType == StoreServiceType.Both
				|| (serviceType == StoreServiceType.Remote && service.isRemote)
				|| (serviceType == StoreServiceType.Local && !service.isRemote));
		}

		/// <summary>
		/// Loads from the device first (so the backend can be told how old the device's save is),
		/// then from the remote services, and keeps per category the copy the backend selects.
		/// onComplete always runs once, with data set unless every service failed.
		/// </summary>
		public void LoadAsync(Action<LoadMethod, GSError> onComplete, StoreServiceType serviceType = StoreServiceType.Both)
		{
			if (!_isInitialized)
				Initialize();

			List<IStoreService> services = GetServices(serviceType).OrderBy(service => service.isRemote ? 1 : 0).ToList();
			List<LoadResult> results = new List<LoadResult>();
			LoadNext(services, 0, results, onComplete);
		}

		private void LoadNext(List<IStoreService> services, int index, List<LoadResult> results, Action<LoadMethod, GSError> onComplete)
		{
			if (index >= services.Count)
			{
				FinishLoad(results, onComplete);
				return;
			}

			IStoreService service = services[index];
			bool called = false;
			try
			{
				service.Load((selection, method, loaded, error) =>
				{
					if (called)
						return;
					called = true;
					results.Add(new LoadResult() { service = service, selection = selection, method = method, data = loaded, error = error });
					if (!service.isRemote && loaded != null)
						currentSeasonLocalData = ReadSeason(loaded);
					LoadNext(services, index + 1, results, onComplete);
				});
			}
			catch (Exception e)
			{
				if (called)
					throw;
				called = true;
				results.Add(new LoadResult() { service = service, selection = GSSelectionType.UNKNOWN, method = service.isRemote ? LoadMethod.GAME_SERVICE : LoadMethod.DEVICE, error = new GSError(GSErrorType.LoadFailed, e.ToString()) });
				LoadNext(services, index + 1, results, onComplete);
			}
		}

		private static int ReadSeason(GSObject root)
		{
			object progress;
			if (root.data.TryGetValue(GetRootNodeNameByCategory(Category.PermanentProgression), out progress) && progress is UserProgressData)
				return (progress as UserProgressData).seasonIndex;
			return 0;
		}

		private static bool HasAnyCategory(GSObject root)
		{
			if (root == null)
				return false;
			foreach (Category category in Enum.GetValues(typeof(Category)))
			{
				if (root.data.ContainsKey(GetRootNodeNameByCategory(category)))
					return true;
			}
			return false;
		}

		private void FinishLoad(List<LoadResult> results, Action<LoadMethod, GSError> onComplete)
		{
			LoadResult local = results.FirstOrDefault(result => !result.service.isRemote && result.data != null);
			LoadResult remote = results.FirstOrDefault(result => result.service.isRemote && result.data != null);

			// A ban stops the load whatever the device holds.
			GSError banError = results.Select(result => result.error).FirstOrDefault(error => error != null && error.type == GSErrorType.UserBanned);
			if (banError != null)
			{
				userbanned = UserBanInfo.Banned;
				_data = null;
				if (onComplete != null)
					onComplete(LoadMethod.GAME_SERVICE, banError);
				return;
			}

			// The backend names the copy to keep; without a decision the copy that holds data wins,
			// the device's first.
			GSSelectionType selection = remote != null ? remote.selection : GSSelectionType.UNKNOWN;
			LoadResult preferred;
			LoadResult other;
			if (remote != null && HasAnyCategory(remote.data) && (selection == GSSelectionType.REMOTE || local == null || !HasAnyCategory(local.data)))
			{
				preferred = remote;
				other = local;
			}
			else
			{
				preferred = local ?? remote;
				other = preferred == local ? remote : local;
			}

			GSError reportedError = results.Select(result => result.error).LastOrDefault(error => error != null);

			if (preferred == null)
			{
				_data = null;
				if (onComplete != null)
					onComplete(LoadMethod.DEVICE, reportedError ?? new GSError(GSErrorType.LoadFailed, "No store service returned data."));
				return;
			}

			GSObject merged = new GSObject();
			foreach (KeyValuePair<string, object> entry in preferred.data.data)
				merged.data[entry.Key] = entry.Value;
			if (other != null)
			{
				foreach (Category category in Enum.GetValues(typeof(Category)))
				{
					string key = GetRootNodeNameByCategory(category);
					if (!merged.data.ContainsKey(key) && other.data.data.ContainsKey(key))
						merged.data[key] = other.data.data[key];
				}
			}

			_data = merged;
			foreach (GSObject gsObject in _data.GetAllGSObjects().ToList())
				gsObject.AfterLoad();
			_isDirty = false;

			// The load method is the backend's (by device or by game-services id), whichever copy was kept.
			LoadResult remoteResult = results.FirstOrDefault(result => result.service.isRemote);
			if (onComplete != null)
				onComplete(remoteResult != null ? remoteResult.method : preferred.method, reportedError);
		}

		#endregion

		#region Save

		/// <summary>
		/// The save as JSON: { "user": {...}, "progress": {...}, "event": {...} }, each category
		/// serialized on its own by the JSONParser.
		/// </summary>
		public string Serialize()
		{
			Dictionary<string, object> root = new Dictionary<string, object>();
			if (_data == null)
				return JsonMapper.ToJson(root);

			foreach (GSObject gsObject in _data.GetAllGSObjects().ToList())
			{
				if (gsObject != _data)
					gsObject.BeforeSave();
			}

			foreach (Category category in Enum.GetValues(typeof(Category)))
			{
				string key = GetRootNodeNameByCategory(category);
				object value;
				if (_data.data.TryGetValue(key, out value) && value is GSObject)
					root[key] = new JSONParser().RootSerialize(value as GSObject);
			}
			return JsonMapper.ToJson(root);
		}

		/// <summary>
		/// Writes the save to the chosen services. A remote service receives the whole save once;
		/// a device service is handed each category. onComplete runs once every service answered,
		/// with the last error met (null when all succeeded).
		/// </summary>
		public void SaveAsync(Action<GSError> onComplete = null, StoreServiceType serviceType = StoreServiceType.Both)
		{
			if (BaseGameController.instance != null && BaseGameController.instance.settings != null && BaseGameController.instance.settings.blockSaving)
			{
				if (onComplete != null)
					onComplete(new GSError(GSErrorType.SaveFailed, "Saving is blocked."));
				return;
			}

			if (_data == null)
			{
				if (onComplete != null)
					onComplete(new GSError(GSErrorType.SaveFailed, "Nothing has been loaded to save."));
				return;
			}

			string json;
			try
			{
				json = Serialize();
			}
			catch (Exception e)
			{
				Debug.LogError("GenericStore.SaveAsync: could not serialize the save:\n" + e);
				if (onComplete != null)
					onComplete(new GSError(GSErrorType.SaveFailed, e.Message));
				return;
			}

			_isDirty = false;

			List<KeyValuePair<IStoreService, Category>> saves = new List<KeyValuePair<IStoreService, Category>>();
			foreach (IStoreService service in GetServices(serviceType))
			{
				if (service.isRemote)
				{
					if (!blockRemoteDataSave)
						saves.Add(new KeyValuePair<IStoreService, Category>(service, Category.User));
				}
				else
				{
					foreach (Category category in Enum.GetValues(typeof(Category)))
						saves.Add(new KeyValuePair<IStoreService, Category>(service, category));
				}
			}

			if (saves.Count == 0)
			{
				if (onComplete != null)
					onComplete(null);
				if (onSaveCompleted != null)
					onSaveCompleted(null, serviceType);
				return;
			}

			int remaining = saves.Count;
			GSError lastError = null;
			foreach (KeyValuePair<IStoreService, Category> save in saves)
			{
				bool answered = false;
				Action<GSError> onSaved = error =>
				{
					if (answered)
						return;
					answered = true;
					if (error != null)
					{
						lastError = error;
						_isDirty = true;
					}
					remaining--;
					if (remaining == 0)
					{
						if (onComplete != null)
							onComplete(lastError);
						if (onSaveCompleted != null)
							onSaveCompleted(lastError, serviceType);
					}
				};

				try
				{
					save.Key.Save(save.Value, json, onSaved);
				}
				catch (Exception e)
				{
					onSaved(new GSError(GSErrorType.SaveFailed, e.Message));
				}
			}
		}

		#endregion
	}
}
