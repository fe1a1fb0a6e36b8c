using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a row of reward cards, one card stack per reward. With a fallback generator, rewards the
/// player already owns are shown as what they turn into for that player.
/// </summary>
public class CardGroupRenderer : MonoBehaviour
{
    [SerializeField]
    private Transform _cardContainer;

    private readonly List<GameObject> _cards = new List<GameObject>();

    /// <summary>
    /// The rewards as the cards show them (after the fallback), each holding the quantity drawn for its card.
    /// </summary>
    public List<CrateItemDataBase> shownRewards { get; } = new List<CrateItemDataBase>();

    public void Render(IEnumerable<CrateItemDataBase> rewards, UserProgressData userProgressData = null, CrateItemFallbackGenerator fallbackGenerator = null)
    {
        Clear();

        if (rewards == null)
        {
            return;
        }

        Transform container = _cardContainer != null ? _cardContainer : transform;

        foreach (CrateItemDataBase reward in rewards)
        {
            if (reward == null)
            {
                continue;
            }

            CrateItemDataBase shownReward = fallbackGenerator != null ? fallbackGenerator.GenerateFallback(reward, userProgressData) : reward;

            CardStack cardStack = DataManager.instance.coreConfigurationData.crateCardStackFactory.GenerateCard<CardStack>(shownReward);
            if (cardStack == null)
            {
                continue;
            }

            cardStack.transform.SetParent(container, false);
            cardStack.gameObject.SetActive(true);
            _cards.Add(cardStack.gameObject);
            shownRewards.Add(shownReward);
        }
    }

    private void Clear()
    {
        foreach (GameObject card in _cards)
        {
            if (card != null)
            {
                card.transform.SetParent(null);
                Destroy(card);
            }
        }
        _cards.Clear();
        shownRewards.Clear();
    }

    private void OnDestroy()
    {
        Clear();
    }
}
