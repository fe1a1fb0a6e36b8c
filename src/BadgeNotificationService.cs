/*
 * Keeps the flags that drive badge indicators: items the user gained but has not viewed yet,
 * affordable character, costume and business upgrades, shard character unlocks, trunks and store
 * cards. Setup subscribes handlers to user data events, and each handler recomputes the cached
 * flags. In most paths it then raises OnAffordableItemChanged, so screens re-read the
 * IsNotificationRegistered properties. Card and store events live on per-content progress data, so
 * OnContentChangedHandler moves those subscriptions when content switches; it does nothing until
 * Setup has run. A single timer request, created on demand, wakes the service when a timed trunk's
 * cooldown ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BadgeNotificationService : ServiceBase, IResettable {

	#region consts and static vars

	private static BadgeNotificationService _instance;

	#endregion

	#region events

	/// <summary>
	/// Raised with no arguments after flags are recomputed; listeners re-read the properties to
	/// refresh their badges.
	/// </summary>
	public event Action OnAffordableItemChanged;

	#endregion

	#region properties

	public bool isSetup {
		get { return this._isSetup; }
	}

	public bool HasBreakpoints {
		get { 
			return false;
		}
	}

	public bool HasAffordableBusinessUpgrades {
		get { return this._hasAffordableBusinessUpgrades; }
	}

	public bool HasAffordableCharacterUpgrades {
		get { return this._hasAffordableCharacters || this._hasAffordableCostumes; }
	}

	public bool HasTimedTrunks {
		get { return this._hasTimedTrunks; }
	}

	public bool HasAffordableNonTimedTrunks {
		get { return this._hasAffordableNonTimedTrunks; }
	}

	public bool HasAffordableTrunks {
		get { return this._hasAffordableTrunks; }
	}

	public bool HasAffordableStoreCards {
		get { return this._hasAffordableStoreCards; }
	}

    public bool IsNotificationRegisteredForBusinessUpgradeScreen {
		get { return this.HasAffordableBusinessUpgrades; }
	}

	public bool IsNotificationRegisteredForCharacterScreen {
		// Besides affordable upgrades, the character screen badge stays lit while any new
		// character, costume or shard is unviewed, or while a shard character unlock is
		// affordable.
		get { return this.HasAffordableCharacterUpgrades || this._newCharacterAdded || this._newCostumeAdded || this._newShardAdded || this._hasAffordableCharacterUnlock; }
	}

	public bool IsNotificationRegisteredForStore {
		// The store badge lights for affordable trunks or for a card refresh not yet cleared by
		// ResetCardsUpdatedFlag; affordable store cards are exposed separately through
		// HasAffordableStoreCards.
		get { return this.HasAffordableTrunks || this.HasAffordableNonTimedTrunks || this._storeCardsRefreshed; }
	}

	#endregion

	#region private vars

	/// <summary>
	/// Items gained since the user last viewed them; each ResetNew...Flag method removes one and
	/// sets the matching _new...Added flag to whether any remain.
	/// </summary>
	private List<Character> _newCharacterList = new List<Character>();
	private List<Costume> _newCostumeList = new List<Costume>();
	private List<Shard> _newShardList = new List<Shard>();

	private bool _hasAffordableCharacters, _hasAffordableCostumes;
	private bool _hasAffordableCharacterUnlock;
	private bool _hasAffordableBusinessUpgrades;
	private bool _hasTimedTrunks;
	private bool _hasAffordableNonTimedTrunks;
	private bool _hasAffordableTrunks;
	private bool _hasAffordableStoreCards;
	private bool _storeCardsRefreshed;

	private bool _isSetup;

	private bool _newCharacterAdded;
	private bool _newCostumeAdded;
	private bool _newShardAdded;

	/// <summary>
	/// One trigger request serves the trunk cooldown: it is created on first need, then amended
	/// rather than recreated.
	/// </summary>
	private TimerService.TimerEventRequest _timerTrunks;

	#endregion

	#region setup

	/// <summary>
	/// Found lazily in the scene on first access and registered for reset, so IResettable.Reset
	/// clears the cache and the next access searches again.
	/// </summary>
	public static BadgeNotificationService instance {
		get {
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType<BadgeNotificationService>();
				_instance.RegisterForReset();
			}
			return _instance;
		}
	}

	void IResettable.Reset() {
		_instance = null;
	}

	/// <summary>
	/// Must run before OnContentChangedHandler has any effect. It subscribes first, computes the
	/// initial flags, then consumes any pending store refresh, and sets _isSetup last.
	/// </summary>
	public void Setup() {
		Debug.Log("BadgeNotificationService: Setup.");
		UserData.current.onCharacterAdded += this.HandleCharacterAdded;
		UserData.current.onCostumeAdded += this.HandleCostumeAdded;
		// Removing a shard only recomputes the unlock flag; the new shard list is left as is.
		UserData.current.shards.onShardAdded += this.HandleShardAdded;
		UserData.current.shards.onShardRemoved += this.HandleShardsChanged;
		UserData.current.onHashCoinsChanged += this.UserCurrencyChanged;
		UserData.current.onLiquorsChanged += this.UserCurrencyChanged;
		UserData.current.onAscensionStarted += this.NewSeasonStarted;
		UserData.current.onCrateOpened += this.TrunkOpened;
		// These two subscriptions target the current content's progress data and are the ones
		// OnContentChangedHandler moves.
		UserData.current.cards.onCardsChanged += this.CardsChanged;
		UserData.current.storeState.onCardsUpdated += this.HandleCardsUpdated;
		this.CheckNotifications();
		this.CheckCardsRefreshed();
		this._isSetup = true;
	}

	public void OnContentChangedHandler (UserData.Content newContent, UserData.Content oldContent) {
		if (!this._isSetup) {
			return;
		}

		// Detach from the old content's card and store events so its data stops driving badges;
		// the progress data or either part may be null, so each is checked.
		UserProgressData oldContentUserProgressData = UserData.current.GetUserProgressDataFromContent(oldContent);
		if (oldContentUserProgressData != null) {
			if (oldContentUserProgressData.cards != null) {
				oldContentUserProgressData.cards.onCardsChanged -= this.CardsChanged;
			}

			if (oldContentUserProgressData.storeState != null) {
				oldContentUserProgressData.storeState.onCardsUpdated -= this.HandleCardsUpdated;
			}
		}

		UserProgressData newContentUserProgressData = UserData.current.GetUserProgressDataFromContent(newContent);
		if (newContentUserProgressData != null) {
			if (newContentUserProgressData.cards != null) {
				newContentUserProgressData.cards.onCardsChanged += this.CardsChanged;
			}

			if (newContentUserProgressData.storeState != null) {
				newContentUserProgressData.storeState.onCardsUpdated += this.HandleCardsUpdated;
			}
		}

		// Flags are rebuilt for the new content, and a refresh pending on its store state is
		// consumed.
		this.CheckNotifications();
		this.CheckCardsRefreshed();

		Debug.Log("Content changed to " + newContent + ": BadgeNotificationService updated.");
	}

	#endregion

	#region new features handling

	public bool IsNewCharacter(Character character) {
		return this._newCharacterList.Contains(character);
	}

	public bool IsNewCostume(Costume costume) {
		return this._newCostumeList.Contains(costume);
	}

	public bool IsNewShard(Shard shard) {
		return this._newShardList.Contains(shard);
	}

	/// <summary>
	/// Moves a pending refresh from the store state into this service: when cardsRefreshed is set,
	/// the local flag is raised and the store flag cleared, so the badge stays lit until
	/// ResetCardsUpdatedFlag runs.
	/// </summary>
	private void CheckCardsRefreshed() {
		if (UserData.current.storeState.cardsRefreshed) {
			this.HandleCardsUpdated();
			UserData.current.storeState.ResetCardsFlag();
		}
	}

	private void HandleCardsUpdated() {
		this._storeCardsRefreshed = true;
		if (this.OnAffordableItemChanged != null) {
			this.OnAffordableItemChanged();
		}
	}

	public void ResetCardsUpdatedFlag() {
		this._storeCardsRefreshed = false;
		if (this.OnAffordableItemChanged != null) {
			this.OnAffordableItemChanged();
		}
	}

	private void HandleCharacterAdded(Character character) {
		// Special characters are ignored. A character with shard data may be the target of a shard
		// unlock that is now already unlocked, so the unlock flag is recomputed.
		if (character.characterData.specialCharacter == SpecialCharacter.None) {
			this._newCharacterAdded = true;
			this._newCharacterList.Add(character);
			if (character.characterData.shardData != null) {
				this.RecalculateAffordableCharacterUnlock();
			}
			if (this.OnAffordableItemChanged != null) {
				this.OnAffordableItemChanged();
			}
		}
	}

	private void HandleCostumeAdded(Costume costume) {
		// Default costumes never count as new.
		if (!costume.costumeData.IsDefault()) {
			this._newCostumeAdded = true;
			this._newCostumeList.Add(costume);
			if (this.OnAffordableItemChanged != null) {
				this.OnAffordableItemChanged();
			}
		}
	}

	private void HandleShardAdded(Shard shard, bool isNew) {
		// Only brand-new shards are marked as new, but any gain may change unlock affordability,
		// so the recompute runs either way.
		if (isNew) {
			this._newShardAdded = true;
			this._newShardList.Add(shard);
		}
		this.HandleShardsChanged();
	}

	private void HandleShardsChanged() {
		this.RecalculateAffordableCharacterUnlock();
		if (this.OnAffordableItemChanged != null)
		{
			this.OnAffordableItemChanged();
		}
	}

	public void ResetNewCharacterFlag(Character character) {
		// Removing an item not in the list changes nothing. Example: with two new characters,
		// viewing one leaves a count of 1, so the flag stays true.
		this._newCharacterList.Remove(character);
		this._newCharacterAdded = this._newCharacterList.Count > 0;
		if (this.OnAffordableItemChanged != null) {
			this.OnAffordableItemChanged();
		}
	}

	public void ResetNewCostumeFlag(Costume costume) {
		this._newCostumeList.Remove(costume);
		this._newCostumeAdded = this._newCostumeList.Count > 0;
		if (this.OnAffordableItemChanged != null) {
			this.OnAffordableItemChanged();
		}
	}

	public void ResetNewShardFlag(Shard shard) {
		this._newShardList.Remove(shard);
		this._newShardAdded = this._newShardList.Count > 0;
		if (this.OnAffordableItemChanged != null) {
			this.OnAffordableItemChanged();
		}
	}

	#endregion

	#region user data handling

	private void NewSeasonStarted() {
		this.CheckNotifications();
		// TrunkOpened ignores the crate type, so None only fills the parameter.
		this.TrunkOpened(CrateType.None);
	}

	public void CheckNotifications() {
		UserData user = UserData.current;
		// UserCurrencyChanged ignores both arguments; cash only satisfies the signature.
		this.UserCurrencyChanged(user, user.cash);
	}

	/// <summary>
	/// Shared by both currency events. Trunk and store-card flags are set first because
	/// CardsChanged raises the event, so listeners see every flag current.
	/// </summary>
	private void UserCurrencyChanged(UserData user, double newValue) {
		this.UpdateTrunkStatus();
		this.UpdateStoreCardNotification();
		this.CardsChanged();
	}

	/// <summary>
	/// Each loop stops at the first affordable entry, since only whether any exists matters.
	/// </summary>
	private void CardsChanged() {
		// characters (batched operation)...
		this._hasAffordableCharacters = false;
		List<Character> characters = UserData.current.characters.ToList();
		for (int i = 0; i < characters.Count; i++) {
			if (UserData.current.CanAffordUpgrade(characters[i])) {
				this._hasAffordableCharacters = true;
				break;
			}
		}
		this._hasAffordableCostumes = UserData.current.costumes.Any(x => {
	        return UserData.current.CanAffordUpgrade(x);
	    });

		this._hasAffordableBusinessUpgrades = false;
		List<Business> businesses = UserData.current.businesses.ToList();
		for (int i = 0; i < businesses.Count; i++) {
			// Unpurchased businesses are skipped, and so are businesses inactive in the current
			// season when season data exists. With no season data, every purchased business
			// counts.
			if (!businesses[i].purchased || (SeasonService.instance.currentSeasonData != null && !SeasonService.instance.currentSeasonData.IsBusinessActive(businesses[i].businessData))) {
				continue;
			}
			if (UserData.current.CanAffordUpgrade(businesses[i])) {
				this._hasAffordableBusinessUpgrades = true;
				break;
			}
		}
		this.RecalculateAffordableCharacterUnlock();
		if (this.OnAffordableItemChanged != null) {
			this.OnAffordableItemChanged();
		}
	}

	private void RecalculateAffordableCharacterUnlock() {
		this._hasAffordableCharacterUnlock = false;
		// Only Permanent content mode can have an affordable unlock; in any other mode the flag
		// stays false.
		if (UserData.current.contentMode == UserData.Content.Permanent) {
			foreach (ShardData shardData in DataManager.instance.allShardDatas) {
				if (shardData.rewardType == ShardData.RewardType.CharacterUnlock && shardData.characterUnlockData.characterData != null) {
					bool hasShards = shardData.CanAfford();
					bool alreadyUnlocked = shardData.characterUnlockData.characterData.IsUnlocked();
					// Example: an affordable shard whose character is already unlocked does not
					// count; the first shard that is affordable and still locked sets the flag.
					if (!alreadyUnlocked && hasShards) {
						this._hasAffordableCharacterUnlock = true;
						break;
					}
				}
			}
		}
	}

    private void TrunkOpened(CrateType crateType) {
        this.UpdateTrunkStatus();
    }

	/// <summary>
	/// Timer callback for the trunk cooldown. UpdateTrunkStatus never raises the event itself, so
	/// it is raised here.
	/// </summary>
	private void HandleTrunkTimer() {
		this.UpdateTrunkStatus();
		if (this.OnAffordableItemChanged != null) {
			this.OnAffordableItemChanged();
		}
	}

    private void UpdateTrunkStatus() {
		// Timed trunks exist only when the current season has timed crates.
		if ( (null != SeasonService.instance) && (null != SeasonService.instance.currentSeasonData) && SeasonService.instance.currentSeasonData.HasTimedCrates() ) {
	        // Remaining cooldown = last collect time + interval (truncated to whole seconds) -
	        // now. Example: a collection 600 s ago with a 3600 s interval leaves 3000 s, so the
	        // trigger is set 3000 s from now; zero or less means a trunk is ready.
	        TimeSpan span = UserData.current.lastCrateCollectTime.Add(new TimeSpan(0, 0, (int)DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds)) - TimerService.instance.now;
	        if (span.TotalSeconds <= 0) {
	            this._hasTimedTrunks = true; // available now, even if not visited
	        } else {
	            this._hasTimedTrunks = false;
				// edit it if it exists, otherwise create it
	            if (this._timerTrunks != null) {
					// AmendTrigger reschedules the existing request, so repeated calls keep a
					// single pending trigger.
					TimerService.instance.AmendTrigger(this._timerTrunks, TimerService.instance.now, TimerService.instance.now.AddSeconds(span.TotalSeconds), this.HandleTrunkTimer);
				} else {
					this._timerTrunks = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(span.TotalSeconds), this.HandleTrunkTimer);
					this._timerTrunks.id = "TRUNK TIMER";
				}
	        }
			this._hasAffordableNonTimedTrunks = SeasonService.instance.currentSeasonData.HasAffordableCrates();
			this._hasAffordableTrunks = this._hasTimedTrunks || this._hasAffordableNonTimedTrunks;
		} else {
			this._hasTimedTrunks = false;
		}

		// Recomputed after both branches, so with no season service or season data every trunk
		// flag ends false.
		this._hasAffordableNonTimedTrunks = false;
		if ( (null != SeasonService.instance) && (null != SeasonService.instance.currentSeasonData) ) {
			this._hasAffordableNonTimedTrunks = SeasonService.instance.currentSeasonData.HasAffordableCrates();
		}

		this._hasAffordableTrunks = this._hasTimedTrunks || this._hasAffordableNonTimedTrunks;
	}

	#endregion

	#region affordability handling

	/// <summary>
	/// Returns false at the first missing piece: no user data, no upgradeable for the asset, no
	/// store configuration, or a rarity mapped to no currency. Otherwise the user's quantity of
	/// that currency must be at least the cost; an equal amount is enough.
	/// </summary>
	public bool CanAffordStoreCard(IProgressData dataAsset) {
		if (UserData.current == null) {
			return false;
		}

		IUpgradeable upgradeable = UserData.current.GetUpgradeableFromData(dataAsset);
		if (upgradeable == null) {
			return false;
		}

		if (DataManager.instance == null || DataManager.instance.storeConfigurationData == null) {
			return false;
		}

		ItemRarity cardRarity = upgradeable.GetRarity();
		UserData.Currency cardCurrency = DataManager.instance.storeConfigurationData.GetCurrencyForCardRarity(cardRarity);
		if (cardCurrency == UserData.Currency.None) {
			return false;
		}

		double upgradeableCost = DataManager.instance.storeConfigurationData.GetCostForUpgradeable(upgradeable);
		return UserData.current.GetCurrencyQuantity(cardCurrency) >= upgradeableCost;
	}

	/// <summary>
	/// Slots are checked in order 1 to 3, and empty slots are skipped; any affordable slot sets the
	/// flag, and none clears it. No event is raised here.
	/// </summary>
	public void UpdateStoreCardNotification() {
		if (UserData.current.storeState.slot1CardData != null && this.CanAffordStoreCard(UserData.current.storeState.slot1CardData)) {
			this._hasAffordableStoreCards = true;
		}
		else if (UserData.current.storeState.slot2CardData != null && this.CanAffordStoreCard(UserData.current.storeState.slot2CardData)) {
			this._hasAffordableStoreCards = true;
		}
		else if (UserData.current.storeState.slot3CardData != null && this.CanAffordStoreCard(UserData.current.storeState.slot3CardData)) {
			this._hasAffordableStoreCards = true;
		}
		else {
			this._hasAffordableStoreCards = false;
		}
	}

	#endregion

}
