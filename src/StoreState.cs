using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.GenericStore;

/// <summary>
/// The character and business cards on offer in the store for one progress (permanent or event).
/// Every cardResetIntervalSeconds (store configuration) the three slots are filled again with
/// cards of unlocked businesses and characters, and the per-card purchase counts that raise the
/// card prices start over. A refresh is made when the slots are read and the interval has passed,
/// or when Refresh is called; it raises onCardsUpdated and sets cardsRefreshed until
/// ResetCardsFlag.
/// </summary>
public class StoreState : GSObject
{
    private const int SLOT_COUNT = 3;
    private const string LAST_STORE_RESET_TIME_KEY = "lastStoreResetTime";
    private const string CARDS_REFRESHED_KEY = "cardsRefreshed";
    private const string CARD_PURCHASES_KEY = "cardPurchases";

    /// <summary>
    /// How many times each card (by its legacy card type) was bought since the last refresh.
    /// </summary>
    private class CardPurchases : GSObject
    {
        public int GetPurchases(string cardType)
        {
            return GetProperty(0, cardType);
        }

        public void AddPurchase(string cardType)
        {
            SetProperty(GetPurchases(cardType) + 1, cardType);
        }
    }

    public event Action onCardsUpdated;

    public DateTime lastStoreResetTime
    {
        get { return GetProperty(DateTime.MinValue, LAST_STORE_RESET_TIME_KEY); }
        set { SetProperty(value, LAST_STORE_RESET_TIME_KEY); }
    }

    /// <summary>
    /// Set by each refresh and kept (saved) until ResetCardsFlag, so a refresh made while the
    /// player was away is still badged.
    /// </summary>
    public bool cardsRefreshed
    {
        get { return GetProperty(false, CARDS_REFRESHED_KEY); }
        private set { SetProperty(value, CARDS_REFRESHED_KEY); }
    }

    public IProgressData slot1CardData
    {
        get { return GetSlotCardData(0); }
    }

    public IProgressData slot2CardData
    {
        get { return GetSlotCardData(1); }
    }

    public IProgressData slot3CardData
    {
        get { return GetSlotCardData(2); }
    }

    private CardPurchases cardPurchases
    {
        get { return GetProperty<CardPurchases>(() => new CardPurchases(), CARD_PURCHASES_KEY); }
        set { SetProperty(value, CARD_PURCHASES_KEY); }
    }

    public void ResetCardsFlag()
    {
        cardsRefreshed = false;
    }

    public int GetCardPurchases(IProgressData dataAsset)
    {
        if (dataAsset == null)
        {
            return 0;
        }

        return cardPurchases.GetPurchases(dataAsset.GetLegacyCardType());
    }

    public void AddCardPurchase(IProgressData dataAsset)
    {
        if (dataAsset == null)
        {
            return;
        }

        cardPurchases.AddPurchase(dataAsset.GetLegacyCardType());
    }

    /// <summary>
    /// Fills the slots again when the reset interval has passed since lastStoreResetTime (or no
    /// cards were ever dealt). Nothing changes while no business or character can be offered yet,
    /// so the first cards are dealt as soon as one can.
    /// </summary>
    public void Refresh()
    {
        if (!IsRefreshDue())
        {
            return;
        }

        List<IProgressData> candidates = GetCardCandidates();
        if (candidates.Count == 0)
        {
            return;
        }

        // Picks up to three different cards at random (partial Fisher-Yates shuffle).
        int count = Math.Min(SLOT_COUNT, candidates.Count);
        for (int i = 0; i < count; i++)
        {
            int pick = UnityEngine.Random.Range(i, candidates.Count);
            IProgressData picked = candidates[pick];
            candidates[pick] = candidates[i];
            candidates[i] = picked;
        }

        for (int slot = 0; slot < SLOT_COUNT; slot++)
        {
            SetSlotCardData(slot, slot < count ? candidates[slot] : null);
        }

        cardPurchases = new CardPurchases();
        lastStoreResetTime = TimerService.instance.now;
        cardsRefreshed = true;

        if (onCardsUpdated != null)
        {
            onCardsUpdated();
        }
    }

    private bool IsRefreshDue()
    {
        if (DataManager.instance == null || DataManager.instance.storeConfigurationData == null || TimerService.instance == null)
        {
            return false;
        }

        if (lastStoreResetTime == DateTime.MinValue)
        {
            return true;
        }

        // Without an interval the cards dealt first stay.
        double interval = DataManager.instance.storeConfigurationData.cardResetIntervalSeconds;
        if (interval <= 0)
        {
            return false;
        }

        return TimerService.instance.now >= lastStoreResetTime.AddSeconds(interval);
    }

    /// <summary>
    /// The cards the store can deal: those of the content's businesses and characters that can be
    /// awarded a card (the ones the player has unlocked).
    /// </summary>
    private static List<IProgressData> GetCardCandidates()
    {
        IEnumerable<IProgressData> businesses = (DataManager.instance.allBusinessDatas ?? Enumerable.Empty<BusinessData>()).Cast<IProgressData>();
        IEnumerable<IProgressData> characters = (DataManager.instance.allCharacterDatas ?? Enumerable.Empty<CharacterData>()).Cast<IProgressData>();

        return businesses.Concat(characters)
            .Where(data => data != null && data.CanAwardCard())
            .Distinct()
            .ToList();
    }

    private IProgressData GetSlotCardData(int slot)
    {
        Refresh();

        string cardType = GetProperty(string.Empty, GetSlotCardTypeKey(slot));
        if (string.IsNullOrEmpty(cardType))
        {
            return null;
        }

        UpgradeableType type = (UpgradeableType)GetProperty(0, GetSlotUpgradeableTypeKey(slot));
        switch (type)
        {
            case UpgradeableType.Business:
                return DataManager.instance.GetDataFromCardType<BusinessData>(UpgradeableType.Business, cardType);
            case UpgradeableType.Character:
                return DataManager.instance.GetDataFromCardType<CharacterData>(UpgradeableType.Character, cardType);
            default:
                return null;
        }
    }

    private void SetSlotCardData(int slot, IProgressData dataAsset)
    {
        SetProperty(dataAsset != null ? dataAsset.GetLegacyCardType() : string.Empty, GetSlotCardTypeKey(slot));
        SetProperty(dataAsset != null ? (int)dataAsset.GetAssociatedUpgradeableType() : 0, GetSlotUpgradeableTypeKey(slot));
    }

    private static string GetSlotCardTypeKey(int slot)
    {
        return string.Format("slot{0}CardType", slot + 1);
    }

    private static string GetSlotUpgradeableTypeKey(int slot)
    {
        return string.Format("slot{0}UpgradeableType", slot + 1);
    }
}
