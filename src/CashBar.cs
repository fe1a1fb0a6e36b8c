using SoltaVex.Core;
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// A bar at the top of the screen that displays the current cash amount in the user data.
/// </summary>
public class CashBar : MonoBehaviour, ILootTarget, ICurrencyBar
{
    #region Editor
    [SerializeField]
    TextMeshProUGUI _amountText;
    [SerializeField]
    RectTransform _cashIcon;
    [SerializeField]
    Animator _animator;
    #endregion

    Action _interactionOverride;

    public RectTransform cashIcon
    {
        get { return _cashIcon; }
    }

    public void SetInteractionOverride(Action interactionOverride)
    {
        _interactionOverride = interactionOverride;
    }

    public bool InteractionOverrideExists()
    {
        return _interactionOverride != null;
    }

    public void TriggerInteractionOverride()
    {
        if (_interactionOverride != null)
        {
            _interactionOverride();
        }
    }

    /// <summary>
    /// A click on the bar runs the override a plot point set; with none set, nothing happens.
    /// </summary>
    void OnMouseDown()
    {
        TriggerInteractionOverride();
    }

    /// <summary>
    /// Shows the cash of the current user, less any offsets of loot still in flight.
    /// </summary>
    public void UpdateHud()
    {
        if (UserData.current == null)
        {
            return;
        }

        double amount = UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.Cash);
        if (_amountText != null)
        {
            _amountText.text = FormattingUtilities.GetFormattedNumber(amount);
        }
    }

    public Rect GetLootTargetWorldRect()
    {
        return (_cashIcon != null ? _cashIcon : (RectTransform)transform).GetWorldRect();
    }

    public void PlayGlow()
    {
        if (_animator != null)
        {
            _animator.SetTrigger("Glow");
        }
    }

    public void OnCollectableItemSpawned() { }

    /// <summary>
    /// Refreshes the amount once loot reaches this target.
    /// </summary>
    public void DidCollect()
    {
        UpdateHud();
    }
}
