/*
 * Builds the store's card sections once, on first entry or after a content or season change, and
 * refreshes every card each time the screen is entered. Setup always clears first: it destroys the
 * trunk, liquor and first-time-buyer cards this screen instantiated and tells the sub-lists to
 * clear. It then rebuilds the sections from season, event and store configuration data. _isSetup
 * records whether the built cards still match the current content. Lookup methods give tutorials a
 * StoreCard for a chosen card. Scroll coroutines bring a target into view, and purchase callbacks
 * reward the player and show a success dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The store: the season's trunks, the character and business cards on offer, liquor and hash
/// coin packs, time skips and, until bought, the first-time buyer pack. Each card on it carries a
/// StoreCard so tutorials can find and point at it.
/// </summary>
public class StoreScreen : ScreenBase
{
    /// <summary>
    /// Seconds a scroll to a target takes.
    /// </summary>
    private const float SCROLL_DURATION = 0.3f;

    #region Inspector Data
    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private ScrollRect _screenScroller;

    [Header("Trunks")]
    [SerializeField]
    private Transform _trunkContainer;
    [SerializeField]
    private GameObject _trunkCardPrefab;
    [SerializeField]
    private GameObject _timerTrunkCardPrefab;
    [SerializeField]
    private GameObject _epicTrunkCardPrefab;

    [Header("Cards")]
    [SerializeField]
    private StoreCardList _cardList;

    [Header("Liquor")]
    [SerializeField]
    private Transform _liquorContainer;
    [SerializeField]
    private GameObject _liquorCardPrefab;

    [Header("Hash Coins")]
    [SerializeField]
    private StoreHashCoinsList _hashCoinsList;

    [Header("Time Skips")]
    [SerializeField]
    private TimeSkipList _timeSkipList;

    [Header("First Time Buyer Pack")]
    [SerializeField]
    private Transform _firstTimeBuyerPackContainer;
    #endregion

    /// <summary>
    /// Cards instantiated and owned by this screen and destroyed in Clear; the sub-lists handle
    /// their own cards.
    /// </summary>
    private readonly List<IStoreTrunkCardDisplay> _trunkCards = new List<IStoreTrunkCardDisplay>();
    private readonly List<StoreLiquorCardDisplay> _liquorCards = new List<StoreLiquorCardDisplay>();
    private FirstTimeBuyerPackCardDisplay _firstTimeBuyerPackDisplay;
    /// <summary>
    /// False until Setup completes, and reset on a content change so the store is rebuilt.
    /// </summary>
    private bool _isSetup;

    public Button closeButton { get { return _closeButton; } }

    public override void Initialize()
    {
        // Subscribed once and released in OnDestroy; this dereferences UserData.current, so it
        // must exist by now.
        UserData.current.onContentChanged += HandleContentChanged;
        UserData.current.onAscensionStarted += HandleNewSeason;
    }

    private void OnDestroy()
    {
        // With no current user data there is nothing to unsubscribe from.
        if (UserData.current != null)
        {
            UserData.current.onContentChanged -= HandleContentChanged;
            UserData.current.onAscensionStarted -= HandleNewSeason;
        }
    }

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        if (ScreenManager.instance.hideHudOnMap)
        {
            HudManager.instance.ShowTopHud(false);
            HudManager.instance.ShowBottomHud(false);
        }
        else
        {
            HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);
        }

        // Builds lazily on first entry, so the cards exist before the refreshes below.
        if (!_isSetup)
        {
            Setup();
        }

        // Every card refreshes on each entry, so its state follows changes made while the store
        // was hidden.
        foreach (IStoreTrunkCardDisplay trunk in _trunkCards)
        {
            trunk.OnScreenEnter();
        }
        foreach (StoreLiquorCardDisplay liquorCard in _liquorCards)
        {
            liquorCard.OnScreenEnter();
        }
        if (_cardList != null)
        {
            _cardList.OnScreenEnter();
        }
        if (_hashCoinsList != null)
        {
            _hashCoinsList.OnScreenEnter();
        }
        if (_timeSkipList != null)
        {
            _timeSkipList.OnScreenEnter();
        }
        if (_firstTimeBuyerPackDisplay != null)
        {
            _firstTimeBuyerPackDisplay.OnScreenEnter();
        }

        if (_screenScroller != null)
        {
            // The store always opens at the top.
            _screenScroller.verticalNormalizedPosition = 1;
        }
    }

    public void HandleCloseButtonPressed()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Map);
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.closeMenu.asset, 1.0f);
    }

    #region Setup
    private void Setup()
    {
        // Clearing first means a rebuild never duplicates cards.
        Clear();

        SetupTrunks();

        if (_cardList != null)
        {
            _cardList.Setup();
        }

        SetupLiquorCards();

        if (_hashCoinsList != null)
        {
            _hashCoinsList.Setup();
        }
        if (_timeSkipList != null)
        {
            _timeSkipList.Setup();
        }

        SetupFirstTimeBuyerPack();

        _isSetup = true;
    }

    private void Clear()
    {
        foreach (IStoreTrunkCardDisplay trunk in _trunkCards)
        {
            DestroyCard(trunk.gameObject);
        }
        _trunkCards.Clear();

        foreach (StoreLiquorCardDisplay liquorCard in _liquorCards)
        {
            DestroyCard(liquorCard.gameObject);
        }
        _liquorCards.Clear();

        if (_cardList != null)
        {
            _cardList.Clear();
        }
        if (_hashCoinsList != null)
        {
            _hashCoinsList.Clear();
        }
        if (_timeSkipList != null)
        {
            _timeSkipList.Clear();
        }

        RemoveFirstTimeBuyerPackDisplay();
        _isSetup = false;
    }

    private static void DestroyCard(GameObject card)
    {
        if (card != null)
        {
            // Detaching first takes the card out of its layout at once, since Destroy only takes
            // effect at the end of the frame.
            card.transform.SetParent(null);
            Destroy(card);
        }
    }

    private void SetupTrunks()
    {
        SeasonData season = SeasonService.instance.currentSeasonData;
        if (season == null || season.storeTrunkCrates == null)
        {
            return;
        }

        foreach (SeasonData.SeasonalStoreCrateData crate in season.storeTrunkCrates)
        {
            // Crate types with no prefab assigned are skipped.
            GameObject prefab = GetTrunkPrefab(crate.crateData.crateType);
            if (prefab == null)
            {
                continue;
            }

            GameObject cardObject = Instantiate(prefab);
            cardObject.transform.SetParent(_trunkContainer, false);
            // Every card gets a StoreCard so tutorial lookups can find it.
            AddStoreCard(cardObject);

            // A card without a trunk display component is not tracked, so it is neither refreshed
            // nor destroyed by Clear.
            IStoreTrunkCardDisplay trunk = cardObject.GetComponent<IStoreTrunkCardDisplay>();
            if (trunk != null)
            {
                trunk.Setup(crate, HandleTrunkPurchased);
                _trunkCards.Add(trunk);
            }
        }
    }

    private GameObject GetTrunkPrefab(CrateType crateType)
    {
        switch (crateType)
        {
            case CrateType.Timer:
                return _timerTrunkCardPrefab;
            case CrateType.StoreLegendary:
                // Legendary crates fall back to the regular trunk prefab when no epic prefab is
                // set; Timer crates have no fallback.
                return _epicTrunkCardPrefab != null ? _epicTrunkCardPrefab : _trunkCardPrefab;
            default:
                return _trunkCardPrefab;
        }
    }

    private void SetupLiquorCards()
    {
        // During a time-limited event with event data loaded, the event theme supplies the liquor
        // cards; otherwise the store configuration does.
        List<StoreLiquorCardData> liquorCards = UserData.current.contentMode == UserData.Content.TimeLimitedEvent && DataManager.instance.eventData != null
            ? DataManager.instance.eventData.themeSettings.GetStoreLiquorCards()
            : DataManager.instance.storeConfigurationData.liquorCardList;

        if (liquorCards == null || _liquorCardPrefab == null)
        {
            return;
        }

        foreach (StoreLiquorCardData cardData in liquorCards)
        {
            if (cardData == null)
            {
                continue;
            }

            GameObject cardObject = Instantiate(_liquorCardPrefab);
            cardObject.transform.SetParent(_liquorContainer, false);
            AddStoreCard(cardObject);

            StoreLiquorCardDisplay display = cardObject.GetComponent<StoreLiquorCardDisplay>();
            if (display != null)
            {
                display.Setup(cardData);
                _liquorCards.Add(display);
            }
        }
    }

    /// <summary>
    /// The pack is offered from its season on, until it is bought.
    /// </summary>
    private void SetupFirstTimeBuyerPack()
    {
        StoreConfigurationData config = DataManager.instance.storeConfigurationData;
        // Example: with firstTimeBuyerPackSeason 3 the pack appears from season index 3 on. It is
        // skipped once bought, or when its prefab or data is missing.
        if (UserData.current.didPurchaseFirstTimeBuyerPack
            || UserData.current.permanentUserDataProgress.seasonIndex < config.firstTimeBuyerPackSeason
            || config.firstTimeBuyerPackPrefab == null
            || config.firstTimeBuyerPackData == null)
        {
            return;
        }

        GameObject packObject = Instantiate(config.firstTimeBuyerPackPrefab);
        packObject.transform.SetParent(_firstTimeBuyerPackContainer, false);
        _firstTimeBuyerPackDisplay = packObject.GetComponent<FirstTimeBuyerPackCardDisplay>();
        if (_firstTimeBuyerPackDisplay != null)
        {
            _firstTimeBuyerPackDisplay.Setup(config.firstTimeBuyerPackData);
        }
    }

    /// <summary>
    /// Returns the existing StoreCard or adds one, so repeated lookups never stack components.
    /// </summary>
    private static StoreCard AddStoreCard(GameObject cardObject)
    {
        StoreCard storeCard = cardObject.GetComponent<StoreCard>();
        if (storeCard == null)
        {
            storeCard = cardObject.AddComponent<StoreCard>();
        }
        return storeCard;
    }

    private void HandleTrunkPurchased(CrateData crateData)
    {
        // Every trunk card refreshes, whichever crate was bought.
        foreach (IStoreTrunkCardDisplay trunk in _trunkCards)
        {
            trunk.Refresh();
            trunk.UpdateNotifications();
        }
    }

    private void HandleContentChanged(UserData.Content newContent, UserData.Content oldContent)
    {
        // Rebuilds at once only while the screen is active in the hierarchy; otherwise the cleared
        // flag makes the next OnScreenEnter rebuild.
        _isSetup = false;
        if (gameObject.activeInHierarchy)
        {
            Setup();
        }
    }

    private void HandleNewSeason()
    {
        // A new season rebuilds the same way as a content change with the mode unchanged, so
        // season trunks and first-time buyer eligibility are read again.
        HandleContentChanged(UserData.current.contentMode, UserData.current.contentMode);
    }
    #endregion

    #region Cards
    /// <summary>
    /// The trunk card selling that crate, or null.
    /// </summary>
    public StoreCard GetTrunkCard(CrateData crateData)
    {
        foreach (IStoreTrunkCardDisplay trunk in _trunkCards)
        {
            if (trunk.CompareCrateData(crateData))
            {
                // Going through AddStoreCard guarantees a StoreCard is returned even if the card
                // had none.
                return AddStoreCard(trunk.gameObject);
            }
        }
        return null;
    }

    public StoreCard GetLiquorCard(int index)
    {
        // An out-of-range index gives null.
        return index >= 0 && index < _liquorCards.Count ? AddStoreCard(_liquorCards[index].gameObject) : null;
    }

    public StoreCard GetHashCoinsCard(int index)
    {
        return GetNthCard<StoreHashCoinDisplay>(_hashCoinsList, index);
    }

    public StoreCard GetTimeSkipCard(int index)
    {
        return GetNthCard<TimeSkipDisplay>(_timeSkipList, index);
    }

    /// <summary>
    /// The index-th card of type T under a list, in layout order, or null.
    /// </summary>
    private static StoreCard GetNthCard<T>(Component list, int index) where T : Component
    {
        if (list == null || index < 0)
        {
            return null;
        }

        // Inactive children are included, so hidden cards still count toward the index.
        T[] cards = list.GetComponentsInChildren<T>(true);
        return index < cards.Length ? AddStoreCard(cards[index].gameObject) : null;
    }
    #endregion

    #region Purchases
    /// <summary>
    /// Arguments for buying a pack of quantity hash coins from the store screen.
    /// </summary>
    public PurchaseArgs GetPurchaseArgs(int quantity)
    {
        // The season number is passed as text, and both callbacks route the purchase result back
        // to this screen.
        return new PurchaseArgs(quantity, UserData.current.permanentSeasonNumber.ToString(), OnPurchaseComplete, OnPurchaseFailed);
    }

    /// <summary>
    /// The bought pack is credited (shown behind an offset until collected) and the purchase
    /// dialog shows it.
    /// </summary>
    private void OnPurchaseComplete(Product product)
    {
        // Maps the product's store ID to purchase data and then to a currency card. A product
        // whose card data isn't fallback-purchasable stops here with no reward and no dialog.
        StorePurchaseData purchaseData = StoreService.instance.GetPurchaseDataByID(product.definition.storeSpecificId);
        IStoreCurrencyCardData cardData = purchaseData != null ? DataManager.instance.storeConfigurationData.GetStoreCurrencyData(purchaseData.referenceName) : null;
        IFallbackPurchasable purchasable = cardData as IFallbackPurchasable;
        if (purchasable == null)
        {
            return;
        }

        purchasable.RewardPlayer(product);

        ScreenManager.instance.ShowDialogAsync<PurchaseSuccessfulDialog>("PurchaseSuccessfulDialog", true, false, dialog =>
        {
            // The dialog receives the card data together with the card's fulfilment callback.
            dialog.Setup(cardData, purchasable.OnPurchaseFulfilled);
        });
    }

    private void OnPurchaseFailed(Product product, PurchaseError purchaseError)
    {
        if (_hashCoinsList != null)
        {
            // On failure the hash coin cards refresh the same way as on screen entry.
            _hashCoinsList.OnScreenEnter();
        }
    }

    /// <summary>
    /// The bought items have reached the HUD: their offset group is released.
    /// </summary>
    public void OnAllPurchasedItemsCollected(int currencyOffsetGroupId)
    {
        UserData.current.ClearCurrencyOffset(currencyOffsetGroupId);
    }

    public void RemoveFirstTimeBuyerPackDisplay()
    {
        if (_firstTimeBuyerPackDisplay != null)
        {
            DestroyCard(_firstTimeBuyerPackDisplay.gameObject);
            _firstTimeBuyerPackDisplay = null;
        }
    }
    #endregion

    #region Scrolling
    /// <summary>
    /// Scrolls the store so the target card is in view.
    /// </summary>
    public IEnumerator ScrollToFrame(GameObject target)
    {
        if (_screenScroller == null || target == null || _screenScroller.content == null)
        {
            yield break;
        }

        // The goal is computed once, so layout changes during the scroll are not followed.
        float goal = GetNormalizedPositionOf(target.transform);
        float start = _screenScroller.verticalNormalizedPosition;
        float time = 0f;

        while (time < SCROLL_DURATION)
        {
            time += Time.deltaTime;
            // Linear ease over SCROLL_DURATION; the assignment after the loop lands exactly on the
            // goal.
            _screenScroller.verticalNormalizedPosition = Mathf.Lerp(start, goal, Mathf.Clamp01(time / SCROLL_DURATION));
            yield return null;
        }

        _screenScroller.verticalNormalizedPosition = goal;
    }

    /// <summary>
    /// The vertical normalized position (1 top, 0 bottom) that brings the target to the top of
    /// the view.
    /// </summary>
    private float GetNormalizedPositionOf(Transform target)
    {
        RectTransform content = _screenScroller.content;
        // Falls back to the scroller's own rect when no viewport is assigned.
        RectTransform viewport = _screenScroller.viewport != null ? _screenScroller.viewport : (RectTransform)_screenScroller.transform;

        float scrollableHeight = content.rect.height - viewport.rect.height;
        // Content no taller than the view cannot scroll; returning 1 keeps it at the top and
        // avoids dividing by zero.
        if (scrollableHeight <= 0f)
        {
            return 1f;
        }

        Vector3 localTarget = content.InverseTransformPoint(target.position);
        // Example: content 2000 tall and view 800 leave 1200 scrollable; a target 600 below the
        // content top gives 1 - 600 / 1200 = 0.5.
        float distanceFromTop = content.rect.yMax - localTarget.y;
        return Mathf.Clamp01(1f - distanceFromTop / scrollableHeight);
    }

    public void ScrollToCharacterCardList(float delay)
    {
        // Without a card list the target is null, and ScrollToFrame ends at once.
        StartCoroutine(ScrollAfterDelay(delay, _cardList != null ? _cardList.gameObject : null));
    }

    /// <summary>
    /// Scrolls to the first trunk of the given type.
    /// </summary>
    public void ScrollToTrunkList(float delay, CrateType crateType)
    {
        GameObject target = null;
        foreach (IStoreTrunkCardDisplay trunk in _trunkCards)
        {
            CrateData crateData = trunk.GetCrateData();
            if (crateData != null && crateData.crateType == crateType)
            {
                target = trunk.gameObject;
                break;
            }
        }

        // Falls back to the trunk container when no trunk of that type is shown.
        StartCoroutine(ScrollAfterDelay(delay, target != null ? target : (_trunkContainer != null ? _trunkContainer.gameObject : null)));
    }

    public void StartScrollToHashCoinsCoroutine()
    {
        StartCoroutine(ScrollAfterDelay(0f, _hashCoinsList != null ? _hashCoinsList.gameObject : null));
    }

    private IEnumerator ScrollAfterDelay(float delay, GameObject target)
    {
        if (delay > 0f)
        {
            // WaitForSeconds uses scaled time, so a zero time scale holds the scroll back.
            yield return new WaitForSeconds(delay);
        }

        // Yielding the nested enumerator runs ScrollToFrame to completion inside this coroutine.
        yield return ScrollToFrame(target);
    }
    #endregion
}
