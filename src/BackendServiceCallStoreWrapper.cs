/*
 * Adapts BackendServiceCallManager to the IStoreService interface so GenericStore can load and
 * save player data on the backend. Load sends authentication data plus the local save time and
 * season. It then splits the JSON reply into one GSObject per Category, keyed by that category's
 * root node name, and reports which data source and load method the backend chose. Save parses the
 * serialized store data, rewraps each category's subtree under its root name and sends them all in
 * one SaveUserData request. Backend errors become GSError values, and an INVALID_USER save error
 * also opens a restart prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.GenericStore;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Core;
using SoltaVex.Services.PlayerID;
using System.Collections;

public class BackendServiceCallStoreWrapper : IStoreService
{
    /// <summary>
    /// Field of the load reply that names the data source; it is parsed into GSSelectionType.
    /// </summary>
    private const string DATA_SELECTION_TYPE_KEY = "dataSource";

    /// <summary>
    /// A missing key and a name that Enum.Parse cannot match both give UNDECIDED rather than an
    /// error.
    /// </summary>
    private GSSelectionType GetDataSelection(JsonData jsonData)
    {
        GSSelectionType dataSelection;

        try
        {
            if(jsonData.Keys.Contains(DATA_SELECTION_TYPE_KEY))
            {
                string sDataSelectionRaw = (string)jsonData[DATA_SELECTION_TYPE_KEY];
                dataSelection = (GSSelectionType)Enum.Parse(typeof(GSSelectionType), (string)jsonData[DATA_SELECTION_TYPE_KEY]);
            }
            else
            {
                dataSelection = GSSelectionType.UNDECIDED;
            }
        }
        catch (ArgumentException)
        {
            dataSelection = GSSelectionType.UNDECIDED;
        }

        return dataSelection;
    }

    public void Load(Action<GSSelectionType, LoadMethod, GSObject, GSError> onComplete)
    {
        UserAuthenticationData userAuthenticationData = BackendServiceCallManager.instance.GenerateDefaultUserAuthenticationData();
        // Both platform and platformId are required. If either is missing, onComplete gets
        // LoadFailed at once and no request is made.
        if (string.IsNullOrEmpty(userAuthenticationData.platformId) || string.IsNullOrEmpty(userAuthenticationData.platform))
        {
            Debug.LogError("Load: Unable to get platform or platformID to request data from the backend.");
            if (onComplete != null)
            {
                onComplete(GSSelectionType.UNKNOWN, LoadMethod.GAME_SERVICE, null, new GSError(GSErrorType.LoadFailed, "Failed to get platform or platformID to request player's remote data."));
            }
            return;
        }

        string lastSavedTime = GenericStore.instance.localDataLastSavedTime;
        int seasonV2 = GenericStore.instance.currentSeasonLocalData;
        BackendServiceCallManager.instance.LoadUserData(userAuthenticationData, lastSavedTime, seasonV2, (jsonData) =>
        {
            JSONParser s_JSONParser = new JSONParser();

            GSObject gsObject = new GSObject();
            GSSelectionType dataSelection = GSSelectionType.UNKNOWN;

            // Fallback values: if parsing stops part way, the callback still reports GAME_SERVICE,
            // UNKNOWN and whatever categories were already added.
            LoadMethod loadMethod = LoadMethod.GAME_SERVICE;
            // The empty catch below swallows any parsing exception, and onComplete is then called
            // with a null error. A reply missing "loadedFrom" therefore arrives as a success with
            // an empty GSObject.
            try
            {
                loadMethod = (LoadMethod)Enum.Parse(typeof(LoadMethod), (string)jsonData["loadedFrom"]);

                string sServerOverrideKey = "backendDataOverride";
                // When the backend sends backendDataOverride, the manager is told to send an
                // override on the next save. The value is also copied onto the top-level object
                // here and onto each category object below.
                if(jsonData.Keys.Contains(sServerOverrideKey))
                {
                    BackendServiceCallManager.instance.SendServerOverrideOnNextSave();
                    gsObject.data[sServerOverrideKey] = jsonData[sServerOverrideKey];
                }

                dataSelection = GetDataSelection(jsonData);

                // Every Category value is tried. One with an empty root node name, or one absent
                // from the reply, is simply left out of gsObject.
                foreach (Category cat in Enum.GetValues(typeof(Category)))
                {
                    GSObject loadedData = null;
                
                    string sReponseEntryKey = GenericStore.GetRootNodeNameByCategory(cat);
                    if(!string.IsNullOrEmpty(sReponseEntryKey))
                    {
                        IDictionary iJsonData = jsonData as IDictionary;
                        if ((iJsonData != null) && iJsonData.Contains(sReponseEntryKey) && jsonData[sReponseEntryKey] != null)
                        {
                            // Each category's payload sits nested twice under its own name: for
                            // root name X, the data read is reply[X][X].
                            JsonData jsonDataSubset = jsonData[sReponseEntryKey][sReponseEntryKey];
                            if (jsonDataSubset != null)
                            {
                                loadedData = s_JSONParser.RootDeserialize<JsonData>(jsonDataSubset);
                                // A null result from the parser is replaced with an empty GSObject
                                // so the category still appears in the result.
                                if(loadedData == null)
                                {
                                    loadedData = new GSObject();
                                }

                                if(jsonData.Keys.Contains(sServerOverrideKey))
                                {
                                    loadedData.data[sServerOverrideKey] = jsonData[sServerOverrideKey];
                                }

                                loadedData.Clean();
                                gsObject.data[sReponseEntryKey] = loadedData;
                            }
                        }
                    }
                }
            }
            catch { }

            if (onComplete != null)
            {
                onComplete(dataSelection, loadMethod, gsObject, null);
            }
        },
        (error) =>
        {
            if (onComplete != null)
            {
                // Only USER_BANNED and MAINTENANCE_MODE get their own GSError types. Every other
                // backend error becomes LoadFailed, with the backend description passed through.
                if (error.type == BackendError.BackendErrorTypeKey.USER_BANNED)
                {
                    onComplete(GSSelectionType.UNKNOWN, LoadMethod.GAME_SERVICE, null, new GSError(GSErrorType.UserBanned, error.errorDescription));
                }
				else if (error.type == BackendError.BackendErrorTypeKey.MAINTENANCE_MODE)
				{
					onComplete(GSSelectionType.UNKNOWN, LoadMethod.GAME_SERVICE, null, new GSError(GSErrorType.MaintenanceMode, error.errorDescription));
				}
				else
                {
                    onComplete(GSSelectionType.UNKNOWN, LoadMethod.GAME_SERVICE, null, new GSError(GSErrorType.LoadFailed, error.errorDescription));
                }
            }
        });
    }
    /// <summary>
    /// The category argument is ignored: each call sends every category found in data.
    /// </summary>
    public void Save(Category ignoredCategory, string data, Action<GSError> onComplete)
    {
        string connectorID = BackendServiceCallManager.instance.GetConnectorID();
        string advertID = PlayerID.GetAdvertisingID();
        string platform = BackendServiceCallManager.instance.GetPlatform();

        // Connector ID and platform are required, but an empty advertising ID still lets the save
        // go ahead.
        if (string.IsNullOrEmpty(connectorID) || string.IsNullOrEmpty(platform))
        {
            Debug.LogError("Save: Unable to get platform or platformID to send data to the backend.");
            if (onComplete != null)
            {
                onComplete(new GSError(GSErrorType.SaveFailed, "Failed to get platform or platformID to identify the player."));
            }
            return;
        }

        GSError directWebRequestError = null;

        Dictionary<string, string> dataSubset = new Dictionary<string, string>();
        // A failing category records its error and the loop continues, so each problem is logged
        // but only the last one reaches onComplete.
        foreach (Category cat in Enum.GetValues(typeof(Category)))
        {
            string sEntryName = GenericStore.GetRootNodeNameByCategory(cat);
            if(!string.IsNullOrEmpty(sEntryName))
            {
                // The full data string is parsed again for each category. JsonMapper throws on
                // malformed input, and that exception is not caught in this method.
                JsonData jsonData = JsonMapper.ToObject(data);

                IDictionary iJsonData = jsonData as IDictionary;
                if ((iJsonData != null) && iJsonData.Contains(sEntryName))
                {
                    JsonData jsonDataSubset = jsonData[sEntryName];
                    if (jsonDataSubset != null)
                    {
                        try
                        {
                            // Re wrap the sub data with the original JsonData entry name
                            // This is to maintain the original pattern for the given category
                            JsonData wrappedData = new JsonData();
                            // Example: data {"A":{"x":1},"B":{...}} gives dataSubset["A"] =
                            // {"A":{"x":1}}, so each entry keeps the same outer shape the whole
                            // document had for that category.
                            wrappedData[sEntryName] = jsonDataSubset;
                            dataSubset.Add(sEntryName, wrappedData.ToJson());
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("BackendServiceCallManagement.Save: unexpected exception occured:\n" + e);
                            directWebRequestError = new GSError(GSErrorType.SaveFailed, e.Message);
                        }
                    }
                    else
                    {
                        Debug.LogError("BackendServiceCallManagement.Save: can not extract data subset using key[" + sEntryName + "]. Abort.");
                        directWebRequestError = new GSError(GSErrorType.SaveFailed, "Failed to extract data subset using key [" + sEntryName + "].");
                    }
                }
                else
                {
                    Debug.LogError("BackendServiceCallManagement.Save: can not find data for category[" + cat.ToString() + "]. Abort.");
                    directWebRequestError = new GSError(GSErrorType.SaveFailed, "Failed to get data for [" + cat.ToString() + "].");
                } 
            }
            else
            {
                Debug.LogError("BackendServiceCallManagement.Save: can not find entry name for category[" + cat.ToString() + "]. Abort.");
                directWebRequestError = new GSError(GSErrorType.SaveFailed, "Failed to get root entry name for [" + cat.ToString() + "].");
            }
        }

        // Any recorded error stops the save before a request is sent, so no partial data goes to
        // the backend.
        if (directWebRequestError != null)
        {
            if(onComplete != null)
            {
                onComplete(directWebRequestError);
            }
        }
        else
        {
            BackendServiceCallManager.instance.SaveUserData(connectorID, advertID, platform, dataSubset, (jsonData) => 
            {
                if(onComplete != null)
                {
                    onComplete(null);
                }
            },
            (backendError) => 
            {
                // An INVALID_USER reply also opens a yes/no restart prompt. onComplete below runs
                // right away with SaveFailed and does not wait for the player's choice.
                if(backendError.type == BackendError.BackendErrorTypeKey.INVALID_USER)
                {
                    ScreenManager.instance.ShowDialogAsync<YesNoDialog>("YesNoDialog", true, false, (dialog) =>
                    {
                        string title = UILocalizationSettings.main.restartPromptTitle.GetLocalized();
                        string description = UILocalizationSettings.main.restartPromptDescription.GetLocalized();
                        string yesLabel = UILocalizationSettings.main.restartPromptYesLabel.GetLocalized();
                        string noLabel = UILocalizationSettings.main.restartPromptNoLabel.GetLocalized();
                        dialog.Initialize(title, description, yesLabel, noLabel, yesCallback: () =>
                        {
                            BaseGameController.instance.ResetGame();
                            return;
                        }, noCallback: () =>
                        {
                            GenericStore.instance.blockRemoteDataSave = true;
                            return;
                        });
                    });
                }

                if (onComplete != null)
                {
                    onComplete(new GSError(GSErrorType.SaveFailed, backendError.errorDescription));
                }
            });
        }
    }
    /// <summary>
    /// Always true, because this store keeps its data on the backend.
    /// </summary>
    public bool isRemote {get{return true;}}
}
