using System;
using System.Collections.Generic;
using System.IO;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

namespace SoltaVex.GenericStore
{
	/// <summary>
	/// Keeps the activated categories of the save on the device, one JSON file per category in the
	/// persistent data folder. Categories that were not activated are neither read nor written.
	/// </summary>
	public class LocalStoreService : IStoreService
	{
		private readonly string _basePath;
		private readonly HashSet<Category> _activeCategories = new HashSet<Category>();

		public LocalStoreService(string dataPath = null)
		{
			_basePath = string.IsNullOrEmpty(dataPath) ? Application.persistentDataPath : dataPath;
		}

		public bool isRemote { get { return false; } }

		public void ActivateCategory(Category category)
		{
			_activeCategories.Add(category);
		}

		public string GetFilePath(Category category)
		{
			return Path.Combine(_basePath, "localStore_" + GenericStore.GetRootNodeNameByCategory(category) + ".json");
		}

		/// <summary>
		/// Reports every activated category found on the device under its root name. Missing files
		/// are no error: a new player simply has nothing stored.
		/// </summary>
		public void Load(Action<GSSelectionType, LoadMethod, GSObject, GSError> onComplete)
		{
			GSObject root = new GSObject();
			GSError error = null;
			foreach (Category category in _activeCategories)
			{
				string path = GetFilePath(category);
				try
				{
					if (!File.Exists(path))
						continue;
					JsonData json = JsonMapper.ToObject(File.ReadAllText(path));
					GSObject loaded = new JSONParser().RootDeserialize<JsonData>(json);
					if (loaded != null)
					{
						loaded.Clean();
						root.data[GenericStore.GetRootNodeNameByCategory(category)] = loaded;
					}
				}
				catch (Exception e)
				{
					error = new GSError(GSErrorType.LoadFailed, "Could not load " + category + " from local storage:\n" + e);
				}
			}

			if (onComplete != null)
				onComplete(GSSelectionType.LOCAL, LoadMethod.DEVICE, root, error);
		}

		/// <summary>
		/// data is the whole save (one entry per root name); the entry of the given category is
		/// written to its file when the category is activated.
		/// </summary>
		public void Save(Category category, string data, Action<GSError> onComplete)
		{
			GSError error = null;
			if (_activeCategories.Contains(category))
			{
				string rootName = GenericStore.GetRootNodeNameByCategory(category);
				try
				{
					JsonData json = JsonMapper.ToObject(data);
					if (json.Keys.Contains(rootName) && json[rootName] != null)
					{
						string path = GetFilePath(category);
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						string temporaryPath = path + ".tmp";
						File.WriteAllText(temporaryPath, json[rootName].ToJson());
						if (File.Exists(path))
							File.Delete(path);
						File.Move(temporaryPath, path);
					}
				}
				catch (Exception e)
				{
					error = new GSError(GSErrorType.SaveFailed, "Could not save " + category + " to local storage:\n" + e);
				}
			}

			if (onComplete != null)
				onComplete(error);
		}

		public DateTime LastModifiedTime(Category category)
		{
			string path = GetFilePath(category);
			return _activeCategories.Contains(category) && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
		}

		public void ClearFiles()
		{
			foreach (Category category in Enum.GetValues(typeof(Category)))
			{
				string path = GetFilePath(category);
				if (File.Exists(path))
					File.Delete(path);
			}
		}
	}
}
