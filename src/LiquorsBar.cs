/*
 * A HUD bar that shows the user's liquor quantity, re-skins its icon and text for the active
 * content mode, and acts as a loot target. Awake caches the icon's original sprite and text color
 * so that Permanent mode can restore them. It also wires the add button to the store screen.
 * Initialize must be called separately before content changes reach this bar. UpdateHud refreshes
 * the amount and the add button's visibility, and DidCollect calls it after loot lands.
 */
using SoltaVex.Core;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar at the top of the screen that displays the current liquor amount in the user data.
/// </summary>
public class LiquorsBar : MonoBehaviour, ILootTarget, ICurrencyBar
{
    #region Editor
    [SerializeField]
    TextMeshProUGUI _liquorsAmount;
    [SerializeField]
    RectTransform _liquorIcon;
    [SerializeField]
    Animator _liquorAnimator;
    [SerializeField]
    GameObject _addLiquorButton;
    #endregion

    #region Private
    Image _liquorImage;
    Sprite _originalLiquorSprite;
    /// <summary>
    /// This stays black when no amount text is assigned, so restoring the original color then sets
    /// black.
    /// </summary>
    Color _originalTextColor = Color.black;

    /// <summary>
    /// A single optional action; SetInteractionOverride replaces any previous one, and passing null
    /// clears it.
    /// </summary>
    Action _interactionOverride;
    #endregion

    #region Properties
    /// <summary>
    /// The RectTransform of the icon the LootTarget uses.
    /// </summary>
    public RectTransform liquorIcon
    {
        get
        {
            return _liquorIcon;
        }
    }
    #endregion

    void Awake()
    {
        if (_liquorIcon != null)
        {
            _liquorImage = _liquorIcon.GetComponent<Image>();
            if (_liquorImage != null)
            {
                _originalLiquorSprite = _liquorImage.sprite;
            }
        }
        if (_liquorsAmount != null)
        {
            _originalTextColor = _liquorsAmount.color;
        }
        // The add button opens the store.
        if (_addLiquorButton != null)
        {
            _addLiquorButton.GetComponent<Button>().onClick.AddListener(() => ScreenManager.instance.ShowScreen(ScreenID.Store));
        }
    }

    public void Initialize()
    {
        UserData.current.onContentChanged += OnContentChangedHandler;
    }

    private void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        try
        {
            Sprite newLiquorSprite = null;
            Color newTextColor = Color.black;
            // In event mode with no alternative liquor currency, the sprite stays null and is not
            // applied, but the text still turns black.
            switch (newContent)
            {
                case UserData.Content.TimeLimitedEvent:
                    EventData.AltCurrencyData timedContentAltCurrency = DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Liquor);
                    if (timedContentAltCurrency != null)
                    {
                        newLiquorSprite = timedContentAltCurrency.currencySprite;
                        newTextColor = timedContentAltCurrency.hudTextColor;
                    }
                    break;
                case UserData.Content.Permanent:
                // Permanent mode and any unlisted mode restore the values cached in Awake.
                default:
                    newLiquorSprite = _originalLiquorSprite;
                    newTextColor = _originalTextColor;
                    break;
            }
            if (newLiquorSprite != null && _liquorIcon != null)
            {
                _liquorImage.sprite = newLiquorSprite;
            }
            if (_liquorsAmount != null)
            {
                _liquorsAmount.color = newTextColor;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed so that a failure here does not propagate out of the
            // content-change event.
            SoltaVex.Core.Debug.LogError("LiquorsBar.OnContentChangedHandler:\n" + ex.ToString());
        }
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
    /// Unity sends OnMouseDown for clicks on this object's collider; here it only runs the
    /// override, if one is set.
    /// </summary>
    void OnMouseDown()
    {
        TriggerInteractionOverride();
    }

    /// <summary>
    /// Update the values in the HUD.
    /// </summary>
    public void UpdateHud()
    {
        double currentMoney = UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.Liquor);
        if (_liquorsAmount != null)
        {
            // The quantity is truncated toward zero for display, so 1234.9 shows as 1234.
            _liquorsAmount.text = ((long)currentMoney).ToString();
        }
        if (_addLiquorButton != null)
        {
            // SetActive is called only when the button's current state differs from what the
            // configuration permits.
            if (_addLiquorButton.activeSelf == false && DataManager.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
            {
                _addLiquorButton.SetActive(true);
            }
            else if (_addLiquorButton.activeSelf == true && DataManager.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store) == false)
            {
                _addLiquorButton.SetActive(false);
            }
        }
    }

    public Rect GetLootTargetWorldRect()
    {
        // This uses the icon's rect, so _liquorIcon must be assigned for loot to target this bar.
        return _liquorIcon.GetWorldRect();
    }

    public void PlayGlow()
    {
        if (_liquorAnimator != null)
        {
            _liquorAnimator.SetTrigger("Glow");
        }
    }

    public void OnCollectableItemSpawned() { }

    public void DidCollect()
    {
        UpdateHud();
    }
}
