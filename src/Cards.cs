using System;
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;

/// <summary>
/// Card counts of one progress (permanent or event), stored under each card's legacy card type.
/// onCardsChanged fires after every add and remove.
/// </summary>
public class Cards : GSObject
{
    public event Action onCardsChanged;

    public int GetCardAmount(string cardType)
    {
        return GetProperty(0, cardType);
    }

    /// <summary>
    /// The analytics event is built before the count changes, since it reports the balance as the
    /// stored count plus amount.
    /// </summary>
    public void AddCards(IProgressData dataAsset, int amount, bool logTransaction = false, string reason = "", string objectReference = "", string source = "", string name = "", int level = 0, UserData.Content gameMode = UserData.Content.None)
    {
        string cardType = dataAsset.GetLegacyCardType();

        if (logTransaction)
        {
            TPBCurrencyEvent cardEvent = new TPBCurrencyEvent();
            cardEvent.AddCardsIn(amount, reason, string.IsNullOrEmpty(source) ? objectReference : source, dataAsset, name, level, gameMode == UserData.Content.TimeLimitedEvent);
            Mentor.Instance.SendEvent(cardEvent);
        }

        SetProperty(GetCardAmount(cardType) + amount, cardType);

        if (onCardsChanged != null)
        {
            onCardsChanged();
        }
    }

    /// <summary>
    /// Not clamped: removing more than is held leaves a negative count.
    /// </summary>
    public void RemoveCards(string cardType, int amount, bool logTransaction = false, string reason = "", string objectReference = "", string source = "", string name = "", int level = 0, UserData.Content gameMode = UserData.Content.None)
    {
        if (logTransaction)
        {
            IUpgradeable upgradeable = UserData.current.GetUpgradeableFromCardType(cardType);
            if (upgradeable != null)
            {
                TPBCurrencyEvent cardEvent = new TPBCurrencyEvent();
                cardEvent.AddCardsOut(amount, reason, string.IsNullOrEmpty(source) ? objectReference : source, upgradeable, name, level, gameMode == UserData.Content.TimeLimitedEvent);
                Mentor.Instance.SendEvent(cardEvent);
            }
        }

        SetProperty(GetCardAmount(cardType) - amount, cardType);

        if (onCardsChanged != null)
        {
            onCardsChanged();
        }
    }
}
