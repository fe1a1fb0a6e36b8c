using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card shown on top of a stack, with the stack's count. A tap on the stack reports the card it
/// holds.
/// </summary>
public class CardStack : MonoBehaviour
{
    [SerializeField]
    private Transform _cardContainer;
    [SerializeField]
    private GameObject _stackCountRoot;
    [SerializeField]
    private TextMeshProUGUI _stackCountText;
    [SerializeField]
    private Button _button;

    private CardDisplayBase _card;

    public event Action<CardDisplayBase> onClick;

    public CardDisplayBase card { get { return _card; } }

    private void Awake()
    {
        if (_button != null)
        {
            _button.onClick.AddListener(HandleClick);
        }
    }

    public void InsertCard(CardDisplayBase cardDisplay)
    {
        _card = cardDisplay;
        cardDisplay.transform.SetParent(_cardContainer != null ? _cardContainer : transform, false);
    }

    /// <summary>
    /// A stack of one shows no count.
    /// </summary>
    public void RenderStackCount(int count)
    {
        if (_stackCountRoot != null)
        {
            _stackCountRoot.SetActive(count > 1);
        }
        if (_stackCountText != null)
        {
            _stackCountText.text = "x" + count;
        }
    }

    private void HandleClick()
    {
        if (onClick != null)
        {
            onClick(_card);
        }
    }
}
