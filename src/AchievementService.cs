/*
 * Keeps a singleton that tracks which platform achievements are unlocked and reports new unlocks
 * one at a time. Once the user is signed in and the data and game controllers are initialized, it
 * loads the existing achievements. It then re-awards season-complete achievements for every season
 * up to the current one, and retries every ten seconds while not ready or after a load error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class AchievementService : ServiceBase, IResettable
{
    private const float LOAD_RETRY_INTERVAL = 10.0f;

    private static AchievementService _instance;
    public static AchievementService instance { get { return _instance; } }

    #region IResettable
    /// <summary>
    /// Clears the static reference so a new instance can take over after a reset.
    /// </summary>
    void IResettable.Reset() { _instance = null; }
    #endregion IResettable

    private HashSet<string> _unlockedAchievements;
    /// <summary>
    /// Ids waiting to be reported; the head of the queue is the one whose report is in flight.
    /// </summary>
    private Queue<string> _pendingUnlocks;

    void Awake()
    {
        _unlockedAchievements = new HashSet<string>();
        _pendingUnlocks = new Queue<string>();

        _instance = this;

        _instance.RegisterForReset();
    }

    public override void Initialize()
    {
        base.Initialize();

        AwardPreviousAchievements();
    }

    /// <summary>
    /// Loads only when all three conditions hold; otherwise it schedules another attempt after
    /// LOAD_RETRY_INTERVAL seconds.
    /// </summary>
    public void AwardPreviousAchievements()
    {
        if(NPBinding.GameServices.LocalUser.IsAuthenticated == true
        && DataManager.instance.isInitialized == true
        && BaseGameController.instance.isInitialized == true)
        {
            // Load current achievement progress
            LoadAchievements();
        }
        else
        {
            // Not ready yet, try again later
            StartCoroutine(AwardPreviousAchievementsAfterDelay(LOAD_RETRY_INTERVAL));
        }
    }

    /// <summary>
    /// Reports progress only when the queue was empty before this id, so one report runs at a time
    /// and later ids are sent from OnAchievementProgressReported.
    /// </summary>
    public void UnlockAchievement(string id)
    {
        if(NPBinding.GameServices.LocalUser.IsAuthenticated == false) return;

        if(IsAchievementUnlocked(id) == true) return;

        _pendingUnlocks.Enqueue(id);

        if(_pendingUnlocks.Count == 1)
            NPBinding.GameServices.ReportProgressWithGlobalID(id, 100, this.OnAchievementProgressReported);
    }

    public bool IsAchievementUnlocked(string id)
    {
        return _unlockedAchievements.Contains(id);
    }

    private void LoadAchievements()
    {
        NPBinding.GameServices.LoadAchievements(this.OnAchievementsLoaded);
    }

    /// <summary>
    /// Walks the seasons in order up to and including the user's season index; for example, index 2
    /// covers the first three seasons.
    /// </summary>
    private void TryAwardPreviouslyCompletedAchievements()
    {
        if(UserData.current == null || DataManager.instance == null) return;

        int seasonIndex = 0;
        int maxSeasonIndex = UserData.current.seasonIndex;

        foreach(SeasonData seasonData in DataManager.instance.allSeasonDatas)
        {
            if(seasonIndex <= maxSeasonIndex)
            {
                TryAwardSeasonCompleteAchievement(seasonData);
            }
            else
            {
                break;
            }

            ++seasonIndex;
        }
    }

    private void TryAwardSeasonCompleteAchievement(SeasonData seasonData)
    {
        string id = seasonData.achievementReferenceName;

        if(!string.IsNullOrEmpty(id)) UnlockAchievement(id);
    }

    // Callbacks
    private void OnAchievementsLoaded(Achievement[] achievements, string error)
    {
        // Achievements at 100 percent or more count as unlocked, so the unlocks that follow skip
        // them.
        if(string.IsNullOrEmpty(error))
        {
            foreach(Achievement achievement in achievements)
            {
                if(achievement.PercentageCompleted >= 100)
                    _unlockedAchievements.Add(achievement.GlobalIdentifier);
            }

            TryAwardPreviouslyCompletedAchievements();
        }
        else
        {
            Debug.LogWarningFormat("Received error loading achievements: {0}", error);

            // Try again later
            StartCoroutine(AwardPreviousAchievementsAfterDelay(LOAD_RETRY_INTERVAL));
        }
    }

    private void OnAchievementProgressReported(bool success, string error)
    {
        if(success)
        {
            // Dequeues the reported id, marks it unlocked, and sends the next queued id if there
            // is one.
            string id = _pendingUnlocks.Dequeue();

            if(!_unlockedAchievements.Contains(id))
                _unlockedAchievements.Add(id);

            if(_pendingUnlocks.Count > 0)
            {
                id = _pendingUnlocks.Peek();

                NPBinding.GameServices.ReportProgressWithGlobalID(id, 100, this.OnAchievementProgressReported);
            }
        }
        else
        {
            // The id is removed without being marked unlocked, so it can be queued again later; the
            // next queued id, if any, is reported.
            Debug.LogWarningFormat("Received error trying to report achievement progress: {0}", error);

            _pendingUnlocks.Dequeue();

            if(_pendingUnlocks.Count > 0)
                NPBinding.GameServices.ReportProgressWithGlobalID(_pendingUnlocks.Peek(), 100, this.OnAchievementProgressReported);
        }
    }

    private IEnumerator AwardPreviousAchievementsAfterDelay(float delay)
    {
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        AwardPreviousAchievements();
    }
}
