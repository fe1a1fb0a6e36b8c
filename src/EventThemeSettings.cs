/*
 * Holds one event's theme as an asset made from the Events/Theme menu: UI colours, replacement
 * sprites, loot types, store liquor cards and leaderboard panel styles. Most sprite and asset
 * fields are weak asset references, and their properties return the reference's asset at the time
 * of the call. The lookups by currency scan a list in order and give back the first match, or null
 * when there is none. Preload waits only on the panel sprite's load task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Events/Theme")]
public class EventThemeSettings : ScriptableObject
{
    #region Nested Types
    /// <summary>
    /// UI colours edited inline on the theme asset; every entry starts as white, so an unset colour
    /// leaves the tinted graphic with its own colours.
    /// </summary>
    [Serializable]
    public class ColourPalette
    {
        [SerializeField] private Color _cashPrimaryColour = Color.white;
        [SerializeField] private Color _cashSecondaryColour = Color.white;
        [SerializeField] private Color _cashCardColour = Color.white;
        [SerializeField] private Color _cardCornerColour = Color.white;
        [SerializeField] private Color _addCashColour = Color.white;
        [SerializeField] private Color _addCashShadowColour = Color.white;
        [SerializeField] private Color _pulldownTabColour = Color.white;
        [SerializeField] private Color _pulldownTabShadowColour = Color.white;
        [SerializeField] private Color _panelColour = Color.white;
        [SerializeField] private Color _panelShadowColour = Color.white;
        [SerializeField] private Color _panelHighlightColour = Color.white;
        [SerializeField] private Color _loadingCircleColour = Color.white;
        
        /// <summary>
        /// The former-name attributes let assets saved under the old "leaderBoard" spelling keep
        /// their colours; removing them would reset those values to white.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_leaderBoardPanelColour")] private Color _leaderboardPanelColour = Color.white;
        [SerializeField, FormerlySerializedAs("_leaderBoardPanelShadowColour")] private Color _leaderboardPanelShadowColour = Color.white;
        [SerializeField, FormerlySerializedAs("_leaderBoardPanelHighlightColour")] private Color _leaderboardPanelHighlightColour = Color.white;
        [SerializeField] private Color _leaderboardFriendsPanelColour = Color.white;
        [SerializeField] private Color _leaderboardFriendsPanelShadowColour = Color.white;
        [SerializeField] private Color _leaderboardFriendsPanelHighlightColour = Color.white;
        
        public Color cashPrimaryColour => _cashPrimaryColour;
        public Color cashSecondaryColour => _cashSecondaryColour;
        public Color cashCardColour => _cashCardColour;
        public Color cardCornerColour => _cardCornerColour;
        public Color addCashColour => _addCashColour;
        public Color addCashShadowColour => _addCashShadowColour;
        public Color pulldownTabColour => _pulldownTabColour;
        public Color pulldownTabShadowColour => _pulldownTabShadowColour;
        public Color panelColour => _panelColour;
        public Color panelShadowColour => _panelShadowColour;
        public Color panelHighlightColour => _panelHighlightColour;
        public Color loadingCircleColour => _loadingCircleColour;
        
        public Color leaderboardPanelColour => _leaderboardPanelColour;
        public Color leaderboardPanelShadowColour => _leaderboardPanelShadowColour;
        public Color leaderboardPanelHighlightColour => _leaderboardPanelHighlightColour;
        public Color leaderboardFriendsPanelColour => _leaderboardFriendsPanelColour;
        public Color leaderboardFriendsPanelShadowColour => _leaderboardFriendsPanelShadowColour;
        public Color leaderboardFriendsPanelHighlightColour => _leaderboardFriendsPanelHighlightColour;
    }

    /// <summary>
    /// Groups up to four sprite variants for one currency; nothing stops two entries from sharing a
    /// currency, and then the lookups only ever see the first one.
    /// </summary>
    [Serializable]
    public class CurrencyIcons
    {
        [SerializeField] private UserData.Currency _currency;
        [SerializeField, WeakReference] private AssetReferenceSprite _icon;
        [SerializeField, WeakReference] private AssetReferenceSprite _altIcon;
        /// <summary>
        /// Data saved under the old large-icon name still loads into this crate icon field.
        /// </summary>
        [SerializeField, WeakReference, FormerlySerializedAs("_largeIcon")] private AssetReferenceSprite _crateIcon;
        [SerializeField, WeakReference] private AssetReferenceSprite _promoIcon;

        public UserData.Currency currency => _currency;
        public Sprite icon => _icon.asset;
        public Sprite altIcon => _altIcon.asset;
        public Sprite crateIcon => _crateIcon.asset;
        public Sprite promoIcon => _promoIcon.asset;
    }

    /// <summary>
    /// Private, so its sprites are reached only through GetCurrencyBacking.
    /// </summary>
    [Serializable]
    private class CurrencyCardBacking
    {
        [SerializeField] private UserData.Currency _currency;
        [SerializeField, WeakReference] private AssetReferenceSprite _cardBacking;

        public UserData.Currency currency => _currency;
        public Sprite cardBacking => _cardBacking.asset;

        /// <summary>
        /// Wraps the reference's async load in a TaskManager task, starts it at once, and returns
        /// the Coroutine so a caller can yield until the sprite is loaded.
        /// </summary>
        public Coroutine Preload()
        {
            return TaskManager.CreateTask(
                _cardBacking.LoadAsyncCoroutine()
            ).Start();
        }
    }
    #endregion
    
    [Tooltip("Used for Global Promo Button")]
    [SerializeField] private Color _mainThemeColor = Color.white;
    
    [SerializeField] private ColourPalette _uiColourPalette;
    
    [HeaderAttribute("Panel Replacements")]
    [SerializeField, WeakReference] private AssetReferenceSprite _panelSprite;
    /// <summary>
    /// Saved under its former theme-panel name in older assets, and exposed through the
    /// baseThemePanel property.
    /// </summary>
    [SerializeField, WeakReference, FormerlySerializedAs("_themePanel")] private AssetReferenceSprite _baseThemeSprite;
    [SerializeField, WeakReference] private AssetReferenceSprite _cashPerSecSprite;
    
    [HeaderAttribute("Loot Replacements")]
    [SerializeField, WeakReference] private AssetReferenceCurrencyLootType _cashLootType;
    [SerializeField, WeakReference] private AssetReferenceCurrencyLootType _liquorLootType;
    /// <summary>
    /// Searched by the four GetXxxSpriteFromCurrency methods; the former name keeps lists saved as
    /// crate currency icons.
    /// </summary>
    [SerializeField, FormerlySerializedAs("_crateCurrencyIcons")] private List<CurrencyIcons> _currencyIcons;
    
    [HeaderAttribute("Cards")]
    [SerializeField, WeakReference] private AssetReferenceSprite _characterCardBacking;
    [SerializeField, WeakReference] private AssetReferenceSprite _characterCardBackingMini;
    [SerializeField, WeakReference] private AssetReferenceSprite _businessCardBacking;
    [SerializeField, WeakReference] private AssetReferenceSprite _businessCardBackingMini;
    [SerializeField, WeakReference] private AssetReferenceSprite _costumeCardBacking;
    [SerializeField, WeakReference] private AssetReferenceSprite _costumeCardBackingMini;
    /// <summary>
    /// Not marked as a weak reference itself; each entry holds its own weak sprite reference
    /// instead.
    /// </summary>
    [SerializeField] private List<CurrencyCardBacking> _currencyCardBackings;
    [SerializeField, WeakReference] private AssetReferenceSprite _rarityBacking;
    [SerializeField, WeakReference] private AssetReferenceSprite _cardCorners;
    
    [HeaderAttribute("Text")]
    [SerializeField] private Color _goalTargetTextColor = Color.white;

    [HeaderAttribute("Store Replacements")]
    [SerializeField, WeakReference] private List<AssetReferenceLiquorCardData> _liquorCards;

    [HeaderAttribute("Video Ad Replacements")]
    [SerializeField, WeakReference] private AssetReferenceSprite _videoAdScreen;
    
    /// <summary>
    /// Older assets stored this prefab under the event background name.
    /// </summary>
    [SerializeField, WeakReference, FormerlySerializedAs("_eventBackgroundPrefab")] private AssetReferencePrefab _leaderboardBackgroundPrefab;

    [SerializeField, Tooltip("Currently not used")] private AbstractLeaderboardPanel.PanelStyle _leaderboardUserPanelStyle;
    [SerializeField, Tooltip("Currently not used")] private AbstractLeaderboardPanel.PanelStyle _leaderboardUserFirstPlacePanelStyle;
    [SerializeField, Tooltip("Currently not used")] private AbstractLeaderboardPanel.PanelStyle _leaderboardFirstPlacePanelStyle;
    /// <summary>
    /// Both fields list the same former name, so an asset saved with the old single field gives
    /// that style to both the global and the friends panel.
    /// </summary>
    [FormerlySerializedAs("_leaderboardOtherPlacePanelStyle")] [SerializeField] private AbstractLeaderboardPanel.PanelStyle _leaderboardGlobalPlayerPanelStyle;
    [FormerlySerializedAs("_leaderboardOtherPlacePanelStyle")] [SerializeField] private AbstractLeaderboardPanel.PanelStyle _leaderboardFriendsPanelStyle;
    
    public Color mainThemeColor => _mainThemeColor;
    
    public ColourPalette uiColourPalette => _uiColourPalette;

    public Sprite panelSprite => _panelSprite.asset;
    public Sprite baseThemePanel => _baseThemeSprite.asset;
    public Sprite cashPerSecSprite => _cashPerSecSprite.asset;

    public CurrencyLootType cashLootType => _cashLootType.asset;
    public CurrencyLootType liquorLootType => _liquorLootType.asset;
    
    public List<CurrencyIcons> currencyIcons => _currencyIcons;

    public Color goalTargetTextColor => _goalTargetTextColor;

    public Sprite characterCardBacking => _characterCardBacking.asset;
    public Sprite characterCardBackingMini => _characterCardBackingMini.asset;
    public Sprite businessCardBacking => _businessCardBacking.asset;
    public Sprite businessCardBackingMini => _businessCardBackingMini.asset;
    public Sprite costumeCardBacking => _costumeCardBacking.asset;
    public Sprite costumeCardBackingMini => _costumeCardBackingMini.asset;

    public Sprite rarityBacking => _rarityBacking.asset;
    public Sprite cardCorners => _cardCorners.asset;

    public Sprite videoAdScreen => _videoAdScreen.asset;

    public GameObject leaderboardBackgroundPrefab => _leaderboardBackgroundPrefab.asset;

    public AbstractLeaderboardPanel.PanelStyle leaderboardUserPanelStyle => _leaderboardUserPanelStyle;
    public AbstractLeaderboardPanel.PanelStyle leaderboardUserFirstPlacePanelStyle => _leaderboardUserFirstPlacePanelStyle;
    public AbstractLeaderboardPanel.PanelStyle leaderboardFirstPlacePanelStyle => _leaderboardFirstPlacePanelStyle;
    public AbstractLeaderboardPanel.PanelStyle leaderboardGlobalPlayerPanelStyle => _leaderboardGlobalPlayerPanelStyle;
    public AbstractLeaderboardPanel.PanelStyle leaderboardFriendsPanelStyle => _leaderboardFriendsPanelStyle;
    
    /// <summary>
    /// Returns the backing of the first entry whose currency matches. For example, with no entry
    /// for the given currency, Find yields null and the method returns null rather than throwing.
    /// </summary>
    public Sprite GetCurrencyBacking(UserData.Currency currency)
    {
        CurrencyCardBacking backing = _currencyCardBackings.Find(match => match.currency == currency);
        return backing == null ? null : backing.cardBacking;
    }

    /// <summary>
    /// Builds a new list on each call, in the same order as the references, each element being the
    /// reference's asset.
    /// </summary>
    public List<StoreLiquorCardData> GetStoreLiquorCards()
    {
        return _liquorCards.ConvertAll(reference => reference.asset);
    }

    /// <summary>
    /// This and the three methods below share one lookup: find the first CurrencyIcons entry for
    /// the currency, then return one sprite variant, or null if there is no entry.
    /// </summary>
    public Sprite GetCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        CurrencyIcons icon = _currencyIcons.Find(match => match.currency == currencyType);
        return icon == null ? null : icon.icon;
    }
    
    /// <summary>
    /// Same lookup as above, returning the alternate icon.
    /// </summary>
    public Sprite GetAltCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        CurrencyIcons icon = _currencyIcons.Find(match => match.currency == currencyType);
        return icon == null ? null : icon.altIcon;
    }

    /// <summary>
    /// Same lookup, returning the crate icon, which was formerly stored as the large icon.
    /// </summary>
    public Sprite GetCrateCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        CurrencyIcons icon = _currencyIcons.Find(match => match.currency == currencyType);
        return icon == null ? null : icon.crateIcon;
    }

    /// <summary>
    /// Same lookup, returning the promo icon.
    /// </summary>
    public Sprite GetPromoCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        CurrencyIcons icon = _currencyIcons.Find(match => match.currency == currencyType);
        return icon == null ? null : icon.promoIcon;
    }

    /// <summary>
    /// Rarity matters only for costumes. Business and character backings ignore it, and any other
    /// type throws NotImplementedException.
    /// </summary>
    public Sprite GetCardBackingForUpgradeableType(UpgradeableType upgradeableType, ItemRarity rarity)
    {
        switch (upgradeableType)
        {
            case UpgradeableType.Business:
                return businessCardBacking;
            case UpgradeableType.Character:
                return characterCardBacking;
            case UpgradeableType.Costume:
                // If the theme has no costume backing, it falls back to the core configuration's
                // permanent-mode backing for this rarity. For example, a Costume with an empty
                // slot returns the core sprite for its rarity.
                return costumeCardBacking == null
                    ? DataManager.instance.coreConfigurationData.GetPermanentModeCardBackingForRarity(upgradeableType,
                        rarity)
                    : costumeCardBacking;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Unlike the full-size lookup, the costume mini backing has no fallback, so an empty slot
    /// returns null; any type other than these three throws.
    /// </summary>
    public Sprite GetCardBackingMiniForUpgradeableType(UpgradeableType upgradeableType)
    {
        switch (upgradeableType)
        {
            case UpgradeableType.Business:
                return businessCardBackingMini;
            case UpgradeableType.Character:
                return characterCardBackingMini;
            case UpgradeableType.Costume:
                return costumeCardBackingMini;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Yields the task created around the panel sprite's load coroutine; no other reference on this
    /// asset is loaded here.
    /// </summary>
    public IEnumerator Preload()
    {
        yield return TaskManager.CreateTask(
            _panelSprite.LoadAsyncCoroutine()
        );
    }
}
