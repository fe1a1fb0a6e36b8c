/*
 * Fills a container with up to three store card displays, one for each store-state slot (slot1 to
 * slot3, in that order). The prefab for each display is chosen by the card's upgradeable type.
 * Setup builds the list and subscribes to liquor and card changes. Clear destroys the displays and
 * unsubscribes. Pressing a card opens a StoreCardDialog for it. While the object is inactive,
 * change events are ignored, and OnScreenEnter catches up on entry.
 */
using SoltaVex.Core;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class StoreCardList : MonoBehaviour
{
    /// <summary>
    /// Maps an upgradeable type to the prefab used to display it. It is filled in through
    /// serialized fields.
    /// </summary>
    [System.Serializable]
    private class CardDisplayPrefab
    {
        [SerializeField]
        private GameObject _prefab;

        [SerializeField]
        private UpgradeableType _upgradeableType = UpgradeableType.Character;

        public UpgradeableType upgradeableType
        {
            get { return _upgradeableType; }
        }

        public GameObject prefab
        {
            get { return _prefab; }
        }
    }

    [SerializeField]
    private Transform _cardContainer;

    [SerializeField]
    private List<CardDisplayPrefab> _cardPrefabs = new List<CardDisplayPrefab>();

    /// <summary>
    /// These are the live displays under _cardContainer. Clear empties the list, and AddCard
    /// appends to it.
    /// </summary>
    private List<IStoreCardDisplay> _items = new List<IStoreCardDisplay>();

    public void Setup()
    {
        // Refresh calls Clear, which unsubscribes both handlers. Subscribing after Refresh means a
        // repeated Setup still leaves exactly one subscription of each handler.
        Refresh();
        UserData.current.onLiquorsChanged += this.HandleLiquorChanged;
        UserData.current.cards.onCardsChanged += HandleCardsChanged;
    }

    public void Clear()
    {
        while (_cardContainer.childCount > 0)
        {
            // Always takes child 0. Detaching it with SetParent(null) lowers childCount at once,
            // because Destroy only takes effect at the end of the frame; without the detach the
            // loop would not end.
            Transform child = _cardContainer.GetChild(0);
            if (child != null)
            {
                IStoreCardDisplay cardDisplay = child.GetComponent<IStoreCardDisplay>();
                if (cardDisplay != null)
                {
                    cardDisplay.Cleanup();
                }

                child.transform.SetParent(null);
                GameObject.Destroy(child.gameObject);
            }
        }

        _items.Clear();

        UserData.current.onLiquorsChanged -= this.HandleLiquorChanged;
        UserData.current.cards.onCardsChanged -= HandleCardsChanged;
    }

    public void OnScreenEnter()
    {
        HandleCardsChanged();
        UpdateNotifications();
    }

    public void UpdateNotifications()
    {
        // Sets every display's affordable notification to off; liquor changes call this.
        foreach (IStoreCardDisplay item in _items)
        {
            item.SetAffordableNotificationState(false);
        }
    }

    private void Refresh()
    {
        Clear();

        // A slot that is empty, or whose data resolves to no upgradeable, is skipped, so the list
        // can hold fewer than three cards.
        if (UserData.current.storeState.slot1CardData != null)
        {
            IUpgradeable upgradeable = UserData.current.GetUpgradeableFromData(UserData.current.storeState.slot1CardData);
            if (upgradeable != null)
            {
                AddCard(upgradeable);
            }
        }

        if (UserData.current.storeState.slot2CardData != null)
        {
            IUpgradeable upgradeable = UserData.current.GetUpgradeableFromData(UserData.current.storeState.slot2CardData);
            if (upgradeable != null)
            {
                AddCard(upgradeable);
            }
        }

        if (UserData.current.storeState.slot3CardData != null)
        {
            IUpgradeable upgradeable = UserData.current.GetUpgradeableFromData(UserData.current.storeState.slot3CardData);
            if (upgradeable != null)
            {
                AddCard(upgradeable);
            }
        }
    }

    private void AddCard(IUpgradeable upgradeable)
    {
        // Find returns the first entry for the type. If none exists, a warning is logged and no
        // display is added.
        CardDisplayPrefab match = _cardPrefabs.Find((candidate) =>
        {
            return candidate.upgradeableType == upgradeable.GetUpgradeableType();
        });

        if (match != null)
        {
            GameObject card = GameObject.Instantiate(match.prefab);
            // Passing false keeps the prefab's local position, rotation and scale instead of its
            // world values.
            card.transform.SetParent(_cardContainer, false);

            IStoreCardDisplay cardDisplay = card.GetComponent<IStoreCardDisplay>();
            _items.Add(cardDisplay);
            IProgressData upgradeableData = upgradeable.GetDataAsset();
            cardDisplay.Setup(upgradeableData, CardProgressDisplayMode.PROGRESS_BAR);
            cardDisplay.SetCardPressedListener(HandleCardPressed);
        }
        else
        {
            Debug.LogWarningFormat("Unable to find CardDisplayPrefab for UpgradeableType {0}!", upgradeable.GetUpgradeableType());
        }
    }

    private void HandleCardPressed(IUpgradeable cardUpgradeable)
    {
        ScreenManager.instance.ShowDialogAsync<StoreCardDialog>("Store Card Dialog", true, false, (dialog) =>
        {
            dialog.Setup(cardUpgradeable);
        }, 0);
    }

    private void HandleLiquorChanged(UserData user, double value)
    {
        // Changes are ignored while the list is hidden.
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        UpdateNotifications();
    }

    private void HandleCardsChanged()
    {
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        foreach (IStoreCardDisplay item in _items)
        {
            item.Refresh();
        }
    }
}
