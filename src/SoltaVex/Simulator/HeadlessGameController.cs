/*
 * Boots and runs the game for the simulator without a game scene. Awake fixes the random seed,
 * registers the backend and local store services, and starts waiting for DataManager. Start loads
 * the generic store, whose callback creates the user and starts Mentor and the data and service
 * load. Once DataManager reports initialized, localization is set up, and OnGameBootstrap,
 * attached to onInitialized, primes seasons, goals, trading, the simulator and the report header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.Localization;
using SoltaVex.GenericStore;
using SoltaVex.Simulator;
using SoltaVex.Services.Mentor;

namespace SoltaVex.Simulator
{
    /// <summary>
    /// Used to execute the game without a GameScene being loaded.
    /// </summary>
    public class HeadlessGameController : BaseGameController
    {
        /// <summary>
        /// A negative seed is replaced in Awake by one taken from the clock, and any non-negative
        /// value is used as is.
        /// </summary>
        [SerializeField] private int _randomSeed;


        #region Core Gameplay Functions

        /// <summary>
        /// Unlike OnGameBootstrap, ResetGame reinitializes the timer service and clears progress on
        /// all three goal tiers before refreshing the goals. It does not advance MultiBuyService or
        /// write the report header.
        /// </summary>
        public override void ResetGame()
        {
            TimerService.instance.Initialize();

            SeasonService.instance.UpdateSeason();
            UserData.current.UpdateStartingCashOnSeasonChanged();

            UserData.current.easyGoalState.ResetGoalProgress();
            UserData.current.mediumGoalState.ResetGoalProgress();
            UserData.current.hardGoalState.ResetGoalProgress();
            GoalService.instance.UpdateGoals();

            TradeService.instance.QueueForTrade(false);

            Simulator.instance.Initialize();

            UserData.current.isFirstStart = false;
        }

        protected override void Awake()
        {
            if (_randomSeed < 0)
            {
                // Ticks modulo int.MaxValue stays inside the int range before the cast, so the
                // derived seed is never negative.
                _randomSeed = (int)(System.DateTime.Now.Ticks % int.MaxValue);
            }
            Debug.Log("Simulation has random seed " + _randomSeed);
            // The seed is logged before this check, so the value in use shows in the log even when
            // it is left unchanged.
            if (UnityEngine.Random.seed != _randomSeed)
            {
                UnityEngine.Random.seed = _randomSeed;
            }

            base.Awake();

            GenericStore.GenericStore.instance.AddStoreService(new BackendServiceCallStoreWrapper());
            GenericStore.GenericStore.instance.AddStoreService(new LocalStoreService());

            StartCoroutine(WaitForData());
            // isInitialized stays false until WaitForData sees DataManager initialized, and the
            // quit handler checks it before touching the user.
            isInitialized = false;
        }

        private void Start()
        {
            GenericStore.GenericStore.instance.Initialize();
            GenericStore.GenericStore.instance.LoadAsync(OnGenericStoreLoaded, StoreServiceType.Both);
        }

        void OnGenericStoreLoaded(LoadMethod loadMethod, GSError error)
        {
            // If the store has no data, no user is created and the load chain stops here.
            if (GenericStore.GenericStore.instance.data != null)
            {
                user = GenericStore.GenericStore.instance.Get<User>(() => { return new User(); }, "user");
                user.BeginSaveLoop();
                OnUserLoaded();
            }
        }

        private void OnUserLoaded()
        {
            Mentor.Instance.Setup(buildSettings.GetSimulatorConfig(), new MinimalMentorUser());
            Mentor.Instance.AddLogger<SimulatorMentorLogger>();

            StartCoroutine(DataManager.instance.LoadDataAndServicesAsync());
        }

        private IEnumerator WaitForData()
        {
            while (!DataManager.instance.isInitialized)
            {
                yield return null;
            }

            LocalizationManager.Init(DataManager.instance.localizationMetaData);
            LocalizationManager.Instance.SetLibrary(DataManager.instance.localizationLibrary);

            isInitialized = true;
            onInitialized += OnGameBootstrap;
            InvokeOnInitialized();

            Debug.Log("START GAME " + Time.realtimeSinceStartup);
        }

        private void OnGameBootstrap()
        {
            MultiBuyService.instance.Next();

            SeasonService.instance.UpdateSeason();
            UserData.current.UpdateStartingCashOnSeasonChanged();

            GoalService.instance.UpdateGoals();

            TradeService.instance.QueueForTrade(false);

            Simulator.instance.Initialize();

            UserData.current.isFirstStart = false;
            // Create initial Report
            ReportBuilder.instance.InitializeDataHeader();
        }

        private void OnApplicationPause(bool paused)
        {
            InvokeOnApplicationPause(paused);

            if (!isInitialized)
            {
                return;
            }
        }

        private void OnApplicationQuit()
        {
            InvokeOnApplicationQuit();

            if (!isInitialized)
            {
                return;
            }

            // The user is deactivated only after initialization, so quitting earlier skips this
            // step.
            user.Deactivate();
        }
        #endregion

        public override string GetZenDeskUrl()
        {
            return base.GetZenDeskUrl();
        }

    }
}
