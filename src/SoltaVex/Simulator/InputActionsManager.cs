/*
 * Tracks the input actions a simulated player could take, sorts them into groups by what they cost
 * or require, and raises one event per group when something in it becomes available. Start
 * rebuilds every action for the current season, then subscribes to user-data and goal events. Each
 * change handler refreshes its group, rebuilds the public available list, and schedules a timer
 * trigger at the current time. That trigger fires the group's event only if the list is still
 * non-empty. Cash actions have no change event here, so a repeating timer polls them every
 * cashBuyWaitSeconds.
 */
using System;
using System.Collections.Generic;


namespace SoltaVex.Simulator
{
    /// <summary>
    /// Start must run before any handler, because the handlers use claimGoalAction, videoAdAction
    /// and freeTrunkAction, which are only created during the rebuild that Start performs first.
    /// </summary>
    public class InputActionsManager : Singleton<InputActionsManager>
    {
        /// <summary>
        /// These events are never raised directly from a change handler. They are raised from timer
        /// callbacks, so subscribers run when the timer service reaches the scheduled time.
        /// </summary>
        public event Action onCashActionsAvailable;
        public event Action onCardActionsAvailable;
        public event Action onHashcoinActionsAvailable;
        public event Action onLiquorActionsAvailable;
        public event Action onCharacterReqActionsAvailable;
        public event Action onClaimGoalActionAvailable;
        public event Action onFreeTrunkActionAvailable;
        public event Action onVideoAdAvailable;


        /// <summary>
        /// Set to true only after the initial build and all subscriptions are done, and cleared
        /// before unsubscribing; IsActive reports it.
        /// </summary>
        private bool _isActive = false;
        /// <summary>
        /// Master lists of every tracked action, filled by Track. An action whose type carries
        /// several cost flags appears in several of these lists.
        /// </summary>
        private List<BaseInputAction> _allCashActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allCardActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allHashActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allLiquorActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allCharacterReqActions = new List<BaseInputAction>();
        /// <summary>
        /// Each available list is cleared and refilled by its handler, so it holds only the actions
        /// that reported available on the latest refresh. Subscribers read these lists when the
        /// matching event fires.
        /// </summary>
        public List<BaseInputAction> availableCashActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableCardActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableHashcoinsActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableLiquorActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableCharacterReqActions = new List<BaseInputAction>();
        public List<BaseInputAction> availablePurchaseBusinessActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableBuildBusinessActions = new List<BaseInputAction>();
        /// <summary>
        /// Single actions that are replaced with new instances on every rebuild, so any reference
        /// held from an earlier season points at an old instance.
        /// </summary>
        public BaseInputAction claimGoalAction;
        public BaseInputAction freeTrunkAction;
        public BaseInputAction videoAdAction;

        /// <summary>
        /// Repeating poll trigger for cash actions; it is created in SetupCashBuyTimer and deleted
        /// in Stop.
        /// </summary>
        private TimerService.TimerEventRequest _cashBuyTimer;
        /// <summary>
        /// One pending notify request per group. A null field means none has been created yet. Once
        /// created, the request is kept and amended, so repeated changes reuse it rather than
        /// adding more triggers.
        /// </summary>
        private TimerService.TimerEventRequest _scheduledCashNotifyReq;
        private TimerService.TimerEventRequest _scheduledCardNotifyReq;
        private TimerService.TimerEventRequest _scheduledHashcoinNotifyReq;
        private TimerService.TimerEventRequest _scheduledLiquorNotifyReq;
        private TimerService.TimerEventRequest _scheduledCharacterNotifyReq;
        private TimerService.TimerEventRequest _scheduledCollectionNotifyReq;
        private TimerService.TimerEventRequest _scheduledFreeTrunkNotifyReq;
        private TimerService.TimerEventRequest _scheduledClaimGoalNotifyReq;
        private TimerService.TimerEventRequest _scheduledVideoAdNotifyReq;

        /// <summary>
        /// The build runs before subscribing, so the first change event already finds populated
        /// lists and a scheduled cash poll.
        /// </summary>
        public void Start()
        {
            HandleNewSeasonStarted();
            UserData.current.onAscensionStarted += HandleNewSeasonStarted;
            UserData.current.cards.onCardsChanged += HandleCardsChanged;
            UserData.current.onHashCoinsChanged += HandleHashcoinsChanged;
            UserData.current.onLiquorsChanged += HandleLiquorChanged;
            UserData.current.onCharacterAdded += HandleCharacterChanged;
            UserData.current.onGlobalBonusChanged += HandleGlobalBonusChanged;
            UserData.current.onFreeCrateCollected += HandleFreeCrateCollected;
            GoalService.instance.onGoalReady += HandleGoalReady;

            _isActive = true;
        }
        
        /// <summary>
        /// Clears the flag, then removes the same handlers Start added. It relies on
        /// UserData.current and GoalService.instance still being the objects that were subscribed
        /// to.
        /// </summary>
        public void Stop()
        {
            _isActive = false;
         
            UserData.current.onAscensionStarted -= HandleNewSeasonStarted;
            UserData.current.cards.onCardsChanged -= HandleCardsChanged;
            UserData.current.onHashCoinsChanged -= HandleHashcoinsChanged;
            UserData.current.onLiquorsChanged -= HandleLiquorChanged;
            UserData.current.onCharacterAdded -= HandleCharacterChanged;
            UserData.current.onGlobalBonusChanged -= HandleGlobalBonusChanged;
            UserData.current.onFreeCrateCollected -= HandleFreeCrateCollected;
            GoalService.instance.onGoalReady -= HandleGoalReady;

            if (_cashBuyTimer != null)
            {
                TimerService.instance.DeleteEventRequest(_cashBuyTimer);
                _cashBuyTimer = null;
            }
        }

        public bool IsActive()
        {
            return _isActive;
        }

        /// <summary>
        /// Each flag is tested separately. For example, a type of CashCost|CardCost is added to
        /// both the cash and card lists, and a type with none of these five flags is added to no
        /// list.
        /// </summary>
        private void Track(BaseInputAction action)
        {
            if ((action.type & BaseInputAction.ConditionType.CashCost) != BaseInputAction.ConditionType.None)
            {
                _allCashActions.Add(action);
            }
            if ((action.type & BaseInputAction.ConditionType.CardCost) != BaseInputAction.ConditionType.None)
            {
                _allCardActions.Add(action);
            }
            if ((action.type & BaseInputAction.ConditionType.HashCoinCost) != BaseInputAction.ConditionType.None)
            {
                _allHashActions.Add(action);
            }
            if ((action.type & BaseInputAction.ConditionType.LiquorCost) != BaseInputAction.ConditionType.None)
            {
                _allLiquorActions.Add(action);
            }
            if ((action.type & BaseInputAction.ConditionType.CharacterRequirement) != BaseInputAction.ConditionType.None)
            {
                _allCharacterReqActions.Add(action);
            }
        }

        /// <summary>
        /// The master lists are cleared before repopulating, so actions from the previous season
        /// are dropped. The populate steps must run before SetupCashBuyTimer and
        /// GlobalAvailabilityRefresh, because those steps refresh the newly tracked actions.
        /// </summary>
        private void BuildPlayerActionsFromScratch()
        {
            _allCashActions.Clear();
            _allCardActions.Clear();
            _allHashActions.Clear();
            _allLiquorActions.Clear();
            _allCharacterReqActions.Clear();

            PopulatePlayerActionsForCharacters();
            PopulatePlayerActionsForBusinesses();
            PopulatePlayerActionsForVideoAds();
            PopulatePlayerActionsForStore();
            PopulatePlayerActionsForGoals();
            
            SetupCashBuyTimer();
            GlobalAvailabilityRefresh();
        }

        private void PopulatePlayerActionsForCharacters()
        {
            foreach (CharacterData cd in DataManager.instance.allCharacterDatas)
            {
                // Characters up to one season beyond the current index are kept. For example, with
                // seasonIndex 2, unlockSeason 3 is tracked and unlockSeason 4 is skipped.
                if (cd.unlockSeason > UserData.current.seasonIndex + 1)
                {
                    continue;
                }

                Track(new UpgradeCharacterAction(cd));
            
                // Only characters the user already owns have an object to subscribe to. Their
                // upgrades then refresh the character-requirement group through
                // HandleCharacterChanged.
                Character chararcter = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, cd);
                if (chararcter != null)
                {
                    chararcter.onUpgraded += HandleCharacterChanged;
                }
            }
        }

        private void PopulatePlayerActionsForBusinesses()
        {
            foreach (Business biz in UserData.current.businesses)
            {
                // Businesses that are not among the current season's active businesses get no
                // actions. The match compares businessData values with ==.
                if (null == SeasonService.instance.currentSeasonData.activeBusinesses.Find(x => x.businessData == biz.businessData))
                {
                    continue;
                }

                // Five actions are created per business, and Track places each one by its own type
                // flags.
                Track(new AutomateBusinessAction(biz));
                Track(new AddCustomersBusinessAction(biz));
                Track(new BuildBusinessAction(biz));
                Track(new PurchaseBusinessAction(biz));
                Track(new UpgradeBusinessAction(biz));
            }
        }

        private void PopulatePlayerActionsForGoals()
        {
            claimGoalAction = new ClaimGoalAction();
            Track(claimGoalAction);
        }

        private void PopulatePlayerActionsForStore()
        {
            // We only want to track actions where it's possible to spend HashCoins (for now).
            // "Free" video actions should not be tracked since they can't be spent to.
            foreach (SeasonData.SeasonalStoreCrateData sscd in SeasonService.instance.currentSeasonData.storeTrunkCrates)
            {
                // The break limits tracking to the first StoreGold crate in the season's list,
                // even if several exist.
                if (sscd.crateData.crateType == CrateType.StoreGold)
                {
                    Track(new StorePurchaseTrunkAction(sscd));
                    break;
                }
            }

            freeTrunkAction = new CollectFreeTrunkAction();
            Track(freeTrunkAction);
            // Schedules the first free-trunk notification at now plus timeUntilFreeCrate, using
            // the freeTrunkAction just created.
            HandleFreeCrateCollected();
        }

        private void PopulatePlayerActionsForVideoAds()
        {
            videoAdAction = new VideoAdsAction();
            Track(videoAdAction);
        }

        private void SetupCashBuyTimer()
        {
            // Deleting any earlier poll before creating a new one keeps at most one cash poll
            // running after repeated season rebuilds.
            if (_cashBuyTimer != null)
            {
                TimerService.instance.DeleteEventRequest(_cashBuyTimer);
            }

            // The first poll runs cashBuyWaitSeconds after now. For example, a setting of 30
            // schedules HandleCashActions 30 simulated seconds ahead.
            _cashBuyTimer = TimerService.instance.CreateTrigger( TimerService.instance.now, TimerService.instance.now.AddSeconds(Simulator.instance.settings.cashBuyWaitSeconds), HandleCashActions, false );
            _cashBuyTimer.id = "CASH BUY TIMER";
        }

        private void GlobalAvailabilityRefresh()
        {
            // Passes the current balance to match the handler's signature; the handler ignores
            // both arguments and refreshes every hashcoin action.
            HandleHashcoinsChanged( UserData.current, UserData.current.hashCoins );
            HandleGlobalBonusChanged();
        }

        private void HandleCashActions()
        {
            // While the simulator is idle, the poll is moved to idleEndTime and nothing is
            // refreshed. The return also skips the regular reschedule at the end of this method.
            if (Simulator.instance.isIdle)
            {
                //reschedule 
                if( _cashBuyTimer != null )
                {
                    TimerService.instance.AmendTrigger( _cashBuyTimer, TimerService.instance.now, Simulator.instance.idleEndTime, HandleCashActions, false, true );
                }
                return;
            }

            // Clearing first means an action that was available on the last poll but no longer is
            // drops out of the list.
            availableCashActions.Clear();
            foreach (BaseInputAction action in _allCashActions)
            {
                action.Refresh();
                if (action.available)
                {
                    availableCashActions.Add(action);
                }
            }

            if (availableCashActions.Count > 0)
            {
                // The notify trigger is set for the current time, so the event fires once the
                // timer service processes it. If several polls happen before it fires, the same
                // request is amended rather than duplicated.
                if (_scheduledCashNotifyReq == null)
                {
                    _scheduledCashNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyCashAvailableAction, false);
                    _scheduledCashNotifyReq.id = "CASH";
                }
                else
                {
                    TimerService.instance.AmendTrigger( _scheduledCashNotifyReq,TimerService.instance.now, TimerService.instance.now, NotifyCashAvailableAction );
                }
            }

            // Each completed poll pushes the next one cashBuyWaitSeconds past the current time,
            // which keeps the poll repeating.
            if (_cashBuyTimer != null)
            {
                // Schedule another check in the future.
                TimerService.instance.AmendTrigger( _cashBuyTimer, TimerService.instance.now, TimerService.instance.now.AddSeconds(Simulator.instance.settings.cashBuyWaitSeconds), HandleCashActions, false, true);
            }            
        }

        /// <summary>
        /// Bound to both onCharacterAdded and each owned character's onUpgraded. The upgraded
        /// argument is used only to label the request when it is first created.
        /// </summary>
        private void HandleCharacterChanged(IUpgradeable upgraded)
        {
            availableCharacterReqActions.Clear();
            foreach (BaseInputAction action in _allCharacterReqActions)
            {
                action.Refresh();
                if (action.available)
                {
                    availableCharacterReqActions.Add(action);
                }
            }

            // When nothing is available, no trigger is created or amended, so any pending request
            // keeps its earlier time. The notify method then finds the list empty and does
            // nothing.
            if (availableCharacterReqActions.Count > 0)
            {
                if (_scheduledCharacterNotifyReq == null)
                {
                    _scheduledCharacterNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyCharacterReqAvailableAction, false);
                    _scheduledCharacterNotifyReq.id = "CHARACTER CHANGED: " + upgraded.GetDisplayName();
                }
                else
                {
                    TimerService.instance.AmendTrigger( _scheduledCharacterNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyCharacterReqAvailableAction );
                }
            }
        }

        private void HandleCharacterAdded(Character c)
        {
            HandleCharacterChanged(c);
        }

        /// <summary>
        /// Refreshes every card-cost action on any card change, regardless of which cards changed.
        /// </summary>
        private void HandleCardsChanged()
        {
            availableCardActions.Clear();
            foreach (BaseInputAction action in _allCardActions)
            {
                action.Refresh();
                if (action.available)
                {
                    availableCardActions.Add(action);
                }
            }

            if (availableCardActions.Count > 0)
            {
                if (_scheduledCardNotifyReq == null)
                {
                    _scheduledCardNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyCardAvailableAction, false);
                    _scheduledCardNotifyReq.id = "CARDS";
                }
                else
                {
                    TimerService.instance.AmendTrigger(_scheduledCardNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyCardAvailableAction);
                }
            }
        }

        /// <summary>
        /// Also called directly from GlobalAvailabilityRefresh after each rebuild, so the hashcoin
        /// list is current before any hashcoin change arrives.
        /// </summary>
        private void HandleHashcoinsChanged(UserData userData, double amount)
        {
            availableHashcoinsActions.Clear();
            foreach (BaseInputAction action in _allHashActions)
            {
                action.Refresh();
                if (action.available)
                {
                    availableHashcoinsActions.Add(action);
                }
            }

            if (availableHashcoinsActions.Count > 0)
            {
                if (_scheduledHashcoinNotifyReq == null)
                {
                    _scheduledHashcoinNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyHashcoinAvailableAction, false);
                    _scheduledHashcoinNotifyReq.id = "HASHCOINS";
                }
                else
                {
                    TimerService.instance.AmendTrigger(_scheduledHashcoinNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyHashcoinAvailableAction);
                }
            }
        }

        /// <summary>
        /// Refreshes all liquor-cost actions on any liquor change; the data and amount arguments
        /// are not used.
        /// </summary>
        private void HandleLiquorChanged(UserData data, double amount)
        {
            availableLiquorActions.Clear();
            foreach (BaseInputAction action in _allLiquorActions)
            {
                action.Refresh();
                if (action.available)
                {
                    availableLiquorActions.Add(action);
                }
            }

            if (availableLiquorActions.Count > 0)
            {
                if (_scheduledLiquorNotifyReq == null)
                {
                    _scheduledLiquorNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyLiquorAvailableAction, false);
                    _scheduledLiquorNotifyReq.id = "LIQUOR";
                }
                else
                {
                    TimerService.instance.AmendTrigger(_scheduledLiquorNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyLiquorAvailableAction);
                }
            }
        }

        /// <summary>
        /// The goal argument is ignored. Availability comes entirely from refreshing the shared
        /// claimGoalAction.
        /// </summary>
        private void HandleGoalReady(GoalTargetData goalTargetData)
        {
            claimGoalAction.Refresh();
            if (claimGoalAction.available)
            {
                if (_scheduledClaimGoalNotifyReq == null)
                {
                    _scheduledClaimGoalNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyClaimGoalAvailableAction, false);
                    _scheduledClaimGoalNotifyReq.id = "GOAL";
                }
                else
                {
                    TimerService.instance.AmendTrigger(_scheduledClaimGoalNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyClaimGoalAvailableAction);
                }
            }
        }

        /// <summary>
        /// A new season changes the active businesses, store crates and character unlock cutoff, so
        /// every action is rebuilt rather than updated.
        /// </summary>
        private void HandleNewSeasonStarted()
        {
            BuildPlayerActionsFromScratch();
        }

        /// <summary>
        /// Always schedules the trigger, without checking availability, at now plus
        /// timeUntilFreeCrate. For example, if that span is four hours, the notification is set for
        /// four simulated hours ahead. Each collection moves the same request.
        /// </summary>
        private void HandleFreeCrateCollected()
        {
            if (_scheduledFreeTrunkNotifyReq == null)
            {
                _scheduledFreeTrunkNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now + UserData.current.timeUntilFreeCrate, NotifyFreeTrunkAvailableAction, false);
                _scheduledFreeTrunkNotifyReq.id = "TRUNK";
            }
            else
            {
                TimerService.instance.AmendTrigger(_scheduledFreeTrunkNotifyReq, TimerService.instance.now, TimerService.instance.now + UserData.current.timeUntilFreeCrate, NotifyFreeTrunkAvailableAction);
            }
        }

        /// <summary>
        /// Reached from GlobalAvailabilityRefresh after each rebuild. A refresh that reports not
        /// available leaves any existing request at its previous time.
        /// </summary>
        private void HandleGlobalBonusChanged()
        {
            videoAdAction.Refresh();
            if (videoAdAction.available)
            {
                //If in Idle push it out until the end of idle...
                var scheduled = TimerService.instance.now;

                // While idle, the notification is held until idleEndTime so the video ad is not
                // offered during the idle span.
                if (Simulator.instance.isIdle == true)
                {
                    scheduled = Simulator.instance.idleEndTime;
                }

                if (_scheduledVideoAdNotifyReq == null)
                {
                    _scheduledVideoAdNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, scheduled, NotifyVideoAdAvailableAction, false);
                    _scheduledVideoAdNotifyReq.id = "VIDEO";
                }
                else
                {
                    TimerService.instance.AmendTrigger(_scheduledVideoAdNotifyReq, TimerService.instance.now, scheduled, NotifyVideoAdAvailableAction, false );
                }
            }
        }

        /// <summary>
        /// Each notify method checks its list again when the trigger fires, because the list may
        /// have been rebuilt empty since scheduling. The null check on the event skips the call
        /// when there are no subscribers.
        /// </summary>
        private void NotifyCharacterReqAvailableAction()
        {
            if (onCharacterReqActionsAvailable != null && availableCharacterReqActions != null && availableCharacterReqActions.Count > 0)
            {
                onCharacterReqActionsAvailable.Invoke();
            }
        }

        private void NotifyCashAvailableAction()
        {
            if (onCashActionsAvailable != null && availableCashActions != null && availableCashActions.Count > 0)
            {
                onCashActionsAvailable.Invoke();
            }
        }

        private void NotifyCardAvailableAction()
        {
            if (onCardActionsAvailable != null && availableCardActions != null && availableCardActions.Count > 0)
            {
                onCardActionsAvailable.Invoke();
            }
        }

        private void NotifyHashcoinAvailableAction()
        {
            if (onHashcoinActionsAvailable != null && availableHashcoinsActions != null && availableHashcoinsActions.Count > 0)
            {
                onHashcoinActionsAvailable.Invoke();
            }
        }

        private void NotifyLiquorAvailableAction()
        {
            if (onLiquorActionsAvailable != null && availableLiquorActions != null && availableLiquorActions.Count > 0)
            {
                onLiquorActionsAvailable.Invoke();
            }
        }

        private void NotifyClaimGoalAvailableAction()
        {
            // Uses the available flag from the most recent refresh in HandleGoalReady; no refresh
            // happens at fire time.
            if (onClaimGoalActionAvailable != null && claimGoalAction != null && claimGoalAction.available == true)
            {
                onClaimGoalActionAvailable.Invoke();
            }
        }

        private void NotifyFreeTrunkAvailableAction()
        {
            // Unlike the other notify methods, this one refreshes first, because the trigger was
            // set ahead of time and availability can change before it fires.
            freeTrunkAction.Refresh();

            // Idle - reschedule!
            if (Simulator.instance.isIdle)
            {
                // Amend last event to happen at the end of idle
                TimerService.instance.AmendTrigger(_scheduledFreeTrunkNotifyReq, TimerService.instance.now, Simulator.instance.idleEndTime, NotifyFreeTrunkAvailableAction, false, true);
            }
            else if (onFreeTrunkActionAvailable != null && freeTrunkAction != null && freeTrunkAction.available == true)
            {
                onFreeTrunkActionAvailable.Invoke();
            }
        }

        /// <summary>
        /// Uses the availability computed in HandleGlobalBonusChanged; when that call was made
        /// during idle, the trigger already runs at idleEndTime.
        /// </summary>
        private void NotifyVideoAdAvailableAction()
        {
            if (onVideoAdAvailable != null && videoAdAction != null && videoAdAction.available == true)
            {
                onVideoAdAvailable.Invoke();
            }
        }

    }
}
