using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;
using UnityEngine;

/// <summary>
/// The player's profile root in the save ("user"): identity, purchase flag and the UserData. It
/// runs the save loop that writes the GenericStore whenever something in it changed.
/// </summary>
public class User : GSObject, IMentorUserData
{
    /// <summary>
    /// Seconds between two checks of the save loop.
    /// </summary>
    public const float SAVE_INTERVAL_SECONDS = 10f;

    public static event Action<GSError, StoreServiceType> OnSaveDataComplete;

    private TaskManager.TaskState _saveLoop;
    private bool _isActive;
    private readonly HashSet<string> _reportedErrors = new HashSet<string>();

    /// <summary>
    /// Every save of the GenericStore, whoever asked for it, is reported through OnSaveDataComplete.
    /// </summary>
    static User()
    {
        GenericStore.instance.onSaveCompleted += (error, serviceType) =>
        {
            if (OnSaveDataComplete != null)
                OnSaveDataComplete(error, serviceType);
        };
    }

    /// <summary>
    /// A user always has its UserData, which becomes the current one (the data services wait for
    /// UserData.current).
    /// </summary>
    public User()
    {
        UserData.current = userData;
    }

    public bool isNew
    {
        get { return GetProperty(true, "isNew"); }
        set { SetProperty(value, "isNew"); }
    }

    /// <summary>
    /// The device's player id, kept with the user once known.
    /// </summary>
    public string playerId
    {
        get
        {
            string id = GetProperty(string.Empty, "playerId");
            if (string.IsNullOrEmpty(id))
            {
                id = SoltaVex.Services.PlayerID.PlayerID.GetPlayerID();
                if (!string.IsNullOrEmpty(id))
                    SetProperty(id, "playerId");
            }
            return id;
        }
    }

    public bool purchased
    {
        get { return GetProperty(false, "purchased"); }
    }

    /// <summary>
    /// Reading it makes the UserData the current one (UserData.current).
    /// </summary>
    public UserData userData
    {
        get
        {
            UserData data = GetProperty<UserData>(() => new UserData(), "userData");
            UserData.current = data;
            return data;
        }
    }

    public override void AfterLoad()
    {
        base.AfterLoad();
        UserData.current = userData;
    }

    public void SetPurchased(bool value)
    {
        SetProperty(value, "purchased");
    }

    /// <summary>
    /// The user becomes the one being played: its data is current and a new session starts.
    /// </summary>
    public void Activate()
    {
        UserData data = userData;
        data.lastStartTime = data.startTime;
        data.startTime = DateTime.UtcNow;
        isNew = false;
        _isActive = true;

        if (BaseGameController.instance != null)
        {
            BaseGameController.instance.onApplicationPause -= HandleApplicationPause;
            BaseGameController.instance.onApplicationPause += HandleApplicationPause;
        }
    }

    /// <summary>
    /// The session ends (application quit): the time is recorded and the save written.
    /// </summary>
    public void Deactivate()
    {
        if (BaseGameController.instance != null)
            BaseGameController.instance.onApplicationPause -= HandleApplicationPause;

        if (_saveLoop != null)
        {
            _saveLoop.Stop();
            _saveLoop = null;
        }

        if (_isActive)
        {
            userData.permanentUserDataProgress.lastActiveTime = DateTime.UtcNow;
            userData.eventUserDataProgress.lastActiveTime = DateTime.UtcNow;
            _isActive = false;
        }
        Save(StoreServiceType.Both);
    }

    /// <summary>
    /// Starts saving the GenericStore every SAVE_INTERVAL_SECONDS while it holds changes.
    /// </summary>
    public void BeginSaveLoop()
    {
        if (_saveLoop != null)
            return;
        _saveLoop = TaskManager.CreateTask(SaveLoop());
        _saveLoop.Start();
    }

    private IEnumerator SaveLoop()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(SAVE_INTERVAL_SECONDS);
            if (GenericStore.instance.isDirty)
                Save(StoreServiceType.Both);
        }
    }

    private void HandleApplicationPause(bool paused)
    {
        if (paused)
            Save(StoreServiceType.Both);
    }

    public void Save(StoreServiceType serviceType)
    {
        GenericStore.instance.SaveAsync(null, serviceType);
    }

    /// <summary>
    /// Reports an error to the analytics the first time it is seen in this session.
    /// </summary>
    public void ReportErrorOnce(string source, string description)
    {
        if (!_reportedErrors.Add(source + "|" + description))
            return;
        SoltaVex.Core.Debug.LogError(source + ": " + description);
        if (Mentor.Instance != null)
            Mentor.Instance.SendEvent(new ErrorEvent(description, "User", description, null, source, null));
    }

    #region IMentorUserData

    /// <summary>
    /// The player as the analytics see it: id (the backend uid, else the device id), level (the
    /// permanent season number) and the currencies held.
    /// </summary>
    public Hashtable GetUserStats()
    {
        UserData data = userData;
        string id = string.IsNullOrEmpty(GenericStore.instance.uid) ? playerId : GenericStore.instance.uid;
        Hashtable stats = new Hashtable();
        stats["id"] = id ?? string.Empty;
        stats["level"] = data.permanentSeasonNumber;
        stats["cash"] = data.permanentUserDataProgress.cash;
        stats["liquor"] = data.permanentUserDataProgress.liquors;
        stats["hashCoins"] = data.hashCoins;
        stats["purchased"] = purchased;
        return stats;
    }

    #endregion
}
