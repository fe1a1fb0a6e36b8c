using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Simulator
{
    /// <summary>
    /// Plays the game without a player, in simulated time. Each run records its actions through
    /// ReportBuilder. The simulated player acts whenever InputActionsManager reports actions it
    /// can afford, cheapest first, and spends nothing while it is away (idle): after every
    /// activeSeconds of play it is away for idleSeconds. A run ends when the last season is
    /// completed; after the last run the application quits, which writes the summary report.
    /// </summary>
    public class Simulator : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            [Tooltip("Simulated seconds between two checks for affordable cash actions.")]
            public float cashBuyWaitSeconds = 60f;

            [Tooltip("Lowest boss reward bar reached at a season's end (1 is the first bar).")]
            public int minBossReward = 1;

            [Tooltip("Highest boss reward bar reached at a season's end (1 is the first bar).")]
            public int maxBossReward = 1;

            [Tooltip("Simulated seconds the player plays before going away; 0 means never away.")]
            public float activeSeconds;

            [Tooltip("Simulated seconds the player stays away.")]
            public float idleSeconds;

            [Tooltip("How many runs to play before quitting.")]
            public int numberOfRuns = 1;
        }

        private static Simulator _instance;

        [SerializeField]
        private Settings _settings = new Settings();

        private bool _isIdle;
        private DateTime _idleEndTime = DateTime.MinValue;
        private TimerService.TimerEventRequest _idleTrigger;
        private bool _isSubscribed;
        private bool _managerCreated;
        private bool _gameCompleted;
        private int _runsCompleted;

        public static Simulator instance
        {
            get { return _instance; }
        }

        public Settings settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// True while the simulated player is away.
        /// </summary>
        public bool isIdle
        {
            get { return _isIdle; }
        }

        /// <summary>
        /// When the current time away ends, in TimerService time.
        /// </summary>
        public DateTime idleEndTime
        {
            get { return _idleEndTime; }
        }

        public int runsCompleted
        {
            get { return _runsCompleted; }
        }

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Starts a run: a new run report, simulated time running, the player active, and the
        /// action manager watching the game.
        /// </summary>
        public void Initialize()
        {
            _gameCompleted = false;
            ReportBuilder.instance.Initialize();

            TimerService.instance.StartSimulation();

            _isIdle = false;
            _idleEndTime = DateTime.MinValue;
            _idleTrigger = null;
            ScheduleIdle();

            // A manager created here starts itself on its first frame; one kept from an earlier
            // run is started again.
            InputActionsManager manager = InputActionsManager.instance;
            if (_managerCreated && !manager.IsActive())
            {
                manager.Start();
            }
            _managerCreated = true;

            if (!_isSubscribed)
            {
                _isSubscribed = true;
                manager.onCashActionsAvailable += () => PerformAffordable(manager.availableCashActions, a => a.costCash);
                manager.onCardActionsAvailable += () => PerformAffordable(manager.availableCardActions, a => a.costCards);
                manager.onHashcoinActionsAvailable += () => PerformAffordable(manager.availableHashcoinsActions, a => a.costHash);
                manager.onLiquorActionsAvailable += () => PerformAffordable(manager.availableLiquorActions, a => a.costLiquor);
                manager.onCharacterReqActionsAvailable += () => PerformAffordable(manager.availableCharacterReqActions, a => a.costCash);
                manager.onClaimGoalActionAvailable += () => PerformSingle(manager.claimGoalAction);
                manager.onFreeTrunkActionAvailable += () => PerformSingle(manager.freeTrunkAction);
                manager.onVideoAdAvailable += () => PerformSingle(manager.videoAdAction);
            }
        }

        /// <summary>
        /// Called when the last season has been completed. Simulated time and the input manager stop
        /// at once, so no further action runs; the run ends on the next frame.
        /// </summary>
        public void CompletedGame()
        {
            if (_gameCompleted)
            {
                return;
            }
            _gameCompleted = true;
            TimerService.instance.StopSimulation();
            if (_idleTrigger != null)
            {
                TimerService.instance.DeleteEventRequest(_idleTrigger);
                _idleTrigger = null;
            }
            InputActionsManager.instance.Stop();
            StartCoroutine(EndRun());
        }

        private IEnumerator EndRun()
        {
            yield return null;

            _runsCompleted++;

            if (_runsCompleted < _settings.numberOfRuns)
            {
                ReportBuilder.instance.PublishFile();
                BaseGameController.instance.ResetGame();
            }
            else
            {
                // Quitting publishes the last run and writes the summary (ReportBuilder).
                Application.Quit();
            }
        }

        /// <summary>
        /// Performs each action of the list that is still affordable, cheapest first.
        /// </summary>
        private void PerformAffordable(List<BaseInputAction> available, Func<BaseInputAction, double> cost)
        {
            if (_isIdle || _gameCompleted)
            {
                return;
            }
            List<BaseInputAction> actions = new List<BaseInputAction>(available);
            actions.Sort((a, b) => cost(a).CompareTo(cost(b)));
            foreach (BaseInputAction action in actions)
            {
                if (_gameCompleted)
                {
                    return;
                }
                action.Refresh();
                if (action.available)
                {
                    action.Perform();
                }
            }
        }

        private void PerformSingle(BaseInputAction action)
        {
            if (_isIdle || _gameCompleted || action == null)
            {
                return;
            }
            action.Refresh();
            if (action.available)
            {
                action.Perform();
            }
        }

        private void ScheduleIdle()
        {
            if (_settings.activeSeconds <= 0f || _settings.idleSeconds <= 0f)
            {
                return;
            }
            DateTime now = TimerService.instance.now;
            _idleTrigger = TimerService.instance.CreateTrigger(now, now.AddSeconds(_settings.activeSeconds), BeginIdle, false);
        }

        private void BeginIdle()
        {
            DateTime now = TimerService.instance.now;
            _isIdle = true;
            _idleEndTime = now.AddSeconds(_settings.idleSeconds);
            _idleTrigger = TimerService.instance.CreateTrigger(now, _idleEndTime, EndIdle, false);
        }

        /// <summary>
        /// Back from being away, the player first spends on everything still affordable.
        /// </summary>
        private void EndIdle()
        {
            _isIdle = false;
            ScheduleIdle();

            InputActionsManager manager = InputActionsManager.instance;
            PerformAffordable(manager.availableCashActions, a => a.costCash);
            PerformAffordable(manager.availableCardActions, a => a.costCards);
            PerformAffordable(manager.availableHashcoinsActions, a => a.costHash);
            PerformAffordable(manager.availableLiquorActions, a => a.costLiquor);
            PerformAffordable(manager.availableCharacterReqActions, a => a.costCash);
            PerformSingle(manager.claimGoalAction);
            PerformSingle(manager.freeTrunkAction);
            PerformSingle(manager.videoAdAction);
        }
    }
}
