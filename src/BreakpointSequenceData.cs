/*
 * Holds one breakpoint reward and the state of its on-screen sequence. The private constructor
 * grants the reward at once. Cash, liquor, card crates and other crate contents each take their
 * own path, and cash and liquor also register a currency offset of minus the granted amount.
 * PlaySequence stores a completion callback and hands this object to its owning MapPanelItem.
 * While the sequence runs, TrackExplosion, AddGameObject, AddReward and the two listener getters
 * feed it state. ClearAnyOffsets releases the offset either from the loot-collected listener or
 * from InterruptSequence, which also tears down every tracked object.
 */
using UnityEngine;

public class BreakpointSequenceData
{
    public enum RewardQueueType
    {
        None = -1, // Is used for reward queue position to handle when negative modifiers indicate they should not be placed into the breakpoint sequence.
        Single,
        Start,
        Middle,
        End
    }

    private MapPanelItem  _owner;
    private CrateItemDataBase _crateReward;
    private bool          _rewardIsCash;
    private int           _customerCount;
    private double        _rewardAmount;
    private double        _modifier;
    private System.Collections.Generic.List<GameObject> _gameObjects;
    private LootExplosion _explosion;
    private System.Action _onFinished;
    private BreakpointRewardBase _rewardObject;

    private RewardQueueType _rewardQueuePosition;

    /// <summary>
    /// Cash reward: no crate is passed and the reward is marked as cash.
    /// </summary>
    public BreakpointSequenceData(MapPanelItem owner, double modifier, double cashAmount, int customerCount, string subSource, RewardQueueType rewardQueuePosition)
        : this(owner, null, true, cashAmount, customerCount, modifier, subSource, rewardQueuePosition)
        {
        }

    /// <summary>
    /// Crate reward: crateReward must not be null, because its GetRewardItemQuantity supplies the
    /// stored amount before the constructor body runs.
    /// </summary>
    public BreakpointSequenceData(MapPanelItem owner, double modifier, CrateItemDataBase crateReward, int customerCount, string subSource, RewardQueueType rewardQueuePosition)
        : this(owner, crateReward, false, crateReward.GetRewardItemQuantity(), customerCount, modifier, subSource, rewardQueuePosition)
        {
        }

    /// <summary>
    /// Id of the currency offset group registered by the constructor. A value of -1 means no offset
    /// is held, which ClearAnyOffsets checks before clearing.
    /// </summary>
    int _currencyOffsetGroupId = -1;

    /// <summary>
    /// The reward is granted here, at construction, not when the sequence plays. owner must not be
    /// null on the cash, liquor and card paths, because its businessData is read there.
    /// </summary>
    private BreakpointSequenceData(MapPanelItem owner, CrateItemDataBase crateReward, bool rewardIsCash, double rewardAmount, int customerCount, double modifier, string subSource, RewardQueueType rewardQueuePosition)
    {
        _owner = owner;
        _crateReward = crateReward;
        _rewardIsCash = rewardIsCash;
        _rewardAmount = rewardAmount;
        _rewardQueuePosition = rewardQueuePosition;
        _modifier = modifier;
        _gameObjects = new System.Collections.Generic.List<GameObject>();

        _customerCount = customerCount;

        // The direct cash path and a Cash-content crate behave the same way: adding 500 cash also
        // registers an offset of -500, and the offset's group id is kept.
        if (_rewardIsCash)
        {
            UserData.current.AddCurrency(UserData.Currency.Cash, rewardAmount, true, "Breakpoint", string.Empty, "business", string.Empty, _owner.businessData.displayName, string.Empty, 0, _customerCount);

            // Handles a display issue when opening the first crate in the peek DOD Menu. Custoemrs handles the Main Map Peek DoD Menu display.
            _currencyOffsetGroupId = UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -rewardAmount);
        }
        else
        {
            // The crate's content type picks the branch. Cash and Liquors go through AddCurrency
            // plus an offset, Card goes to the card crate subtypes, and any other type uses the
            // crate's own RewardPlayer.
            if (_crateReward.GetCrateContentType() == CrateContentType.Cash)
            {
                UserData.current.AddCurrency(UserData.Currency.Cash, rewardAmount, true, "Breakpoint", string.Empty, "business", string.Empty, _owner.businessData.displayName, string.Empty, 0, _customerCount);

                // Handles a display issue when opening the first crate in the main map Peek DoD Menu. Custoemrs handles the Main Map Peek DoD Menu display.
                _currencyOffsetGroupId = UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -rewardAmount);
            }
            else if (_crateReward.GetCrateContentType() == CrateContentType.Liquors)
            {
                UserData.current.AddCurrency(UserData.Currency.Liquor, rewardAmount, true, "Breakpoint", string.Empty, "business", string.Empty, _owner.businessData.displayName, string.Empty, 0, _customerCount);

                _currencyOffsetGroupId = UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, -rewardAmount);
            }
            else
            {
                if (_crateReward.GetCrateContentType() == CrateContentType.Card)
                {
                    // A Card crate is tried first as CardCrateItemData and then as
                    // RandomCardCrateItemData. If it is neither, nothing is granted.
                    CardCrateItemData cardCrate = _crateReward as CardCrateItemData;

                    if (cardCrate != null)
                    {
                        int businessLevel = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, owner.businessData).level;
                        cardCrate.RewardPlayer(rewardAmount, "Breakpoint", cardCrate.asset.GetDisplayName(), "business", owner.businessData.name, _customerCount);
                    }
                    else
                    {
                        RandomCardCrateItemData randomCardCrate = _crateReward as RandomCardCrateItemData;

                        if (randomCardCrate != null)
                        {
                            randomCardCrate.RewardPlayer(rewardAmount, "Breakpoint", randomCardCrate.displayName, "business", owner.businessData.name, _customerCount);
                        }
                    }
                }
                else
                {
                    // Only this path passes subSource. The card paths pass a display name and the
                    // business name instead.
                    _crateReward.RewardPlayer(rewardAmount, "Breakpoint", subSource, string.Empty, string.Empty, _customerCount);
                }
            }
        }

    }

    public MapPanelItem owner { get { return _owner; } }
    public CrateItemDataBase crateReward { get { return _crateReward; } }
    /// <summary>
    /// True for the cash constructor and also for a crate whose content type is Cash.
    /// </summary>
    public bool rewardIsCash { get { return _rewardIsCash || (crateReward != null && crateReward.GetCrateContentType() == CrateContentType.Cash); } }
    /// <summary>
    /// For a Cash crate this returns the crate's generatedQuantity instead of the amount captured
    /// from GetRewardItemQuantity at construction. Every other reward returns the stored amount.
    /// </summary>
    public double rewardAmount { get { return crateReward != null && crateReward.GetCrateContentType() == CrateContentType.Cash ? crateReward.generatedQuantity : _rewardAmount; } }
    public double modifier { get { return _modifier; } }
    public RewardQueueType rewardQueuePosition { get { return _rewardQueuePosition; } }

    /// <summary>
    /// The callback is stored first, so an InvokeOnFinished made during the owner's
    /// PlayBreakpointSequence already finds it.
    /// </summary>
    public void PlaySequence(System.Action onFinished)
    {
        _onFinished = onFinished;
        _owner.PlayBreakpointSequence(this);
    }

    public void TrackExplosion(LootExplosion explosion)
    {
        _explosion = explosion;
    }

    /// <summary>
    /// Returns a delegate that, when invoked, removes this data through
    /// mapScreen.RemoveBreakpointSequenceData.
    /// </summary>
    public System.Action GetExplosionCompleteListener()
    {
        return OnExplosionComplete;
    }

    /// <summary>
    /// Returns a delegate whose only effect is to release the currency offset through
    /// ClearAnyOffsets.
    /// </summary>
    public System.Action GetAllLootCollectedAction()
    {
        return OnAllLootCollected;
    }

    /// <summary>
    /// The id is reset to -1 after clearing, so later calls from the loot listener or from
    /// InterruptSequence do nothing.
    /// </summary>
    public void ClearAnyOffsets()
    {
        if (_currencyOffsetGroupId != -1)
        {
            UserData.current.ClearCurrencyOffset(_currencyOffsetGroupId);
            _currencyOffsetGroupId = -1;
        }
    }

    /// <summary>
    /// Duplicates are ignored. Once InterruptSequence has set the list to null, every object is
    /// ignored.
    /// </summary>
    public void AddGameObject(GameObject go)
    {
        if ((_gameObjects != null) && (!_gameObjects.Contains(go)))
        {
            _gameObjects.Add(go);
        }
    }

    public void AddReward(BreakpointRewardBase reward)
    {
        _rewardObject = reward;
    }

    /// <summary>
    /// Tears down in order: it interrupts the reward object, destroys every tracked GameObject that
    /// is still alive, recycles the explosion, then clears the offset. Setting the list to null
    /// means nothing can be tracked afterwards.
    /// </summary>
    public void InterruptSequence()
    {
        if (_rewardObject != null)
        {
            _rewardObject.InterruptSequence();
            _rewardObject = null;
        }

        if (_gameObjects != null)
        {
            foreach (GameObject go in _gameObjects)
            {
                // Unity objects that are already destroyed compare equal to null and are skipped.
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
            _gameObjects.Clear();
            _gameObjects = null;
        }
        
        if (_explosion != null)
        {
            _explosion.RecycleItemsNow();
            _explosion = null;
        }

        ClearAnyOffsets();
    }

    /// <summary>
    /// Does nothing if PlaySequence was never called or was given a null callback.
    /// </summary>
    public void InvokeOnFinished()
    {
        if (_onFinished != null)
        {
            _onFinished();
        }
    }

    private void OnExplosionComplete()
    {
        ScreenManager.instance.mapScreen.RemoveBreakpointSequenceData(this);
    }

    private void OnAllLootCollected()
    {
        ClearAnyOffsets();
    }
}
