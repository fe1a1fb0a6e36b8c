/*
 * A leaderboard tab button that restyles its label, backing image and height from one of three
 * inspector styles: normal, selected or disabled. Enable picks the normal or disabled style and
 * shows the lock image only when disabled. Focus and Blur apply the selected and normal styles
 * before raising the base events. Each style's material and sprite come from asset references.
 */
using System;
using SoltaVex.Services.AssetManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardTab : SingleTab
{
    [Header("Leaderboard Settings")]
    [SerializeField]
    private RectTransform _tabTransform;
    [SerializeField]
    private TextMeshProUGUI _buttonText;
    [SerializeField]
    private Image _buttonImage;
    [SerializeField]
    private Image _disabledLock;

    [SerializeField] 
    private TabStyle _normalStyle;
    [SerializeField]
    private TabStyle _selectedStyle;
    [SerializeField] 
    private TabStyle _disabledStyle;
    
    /// <summary>
    /// Inspector data for one visual state; the material and sprite are read through each asset
    /// reference's asset property when the style is applied.
    /// </summary>
    [Serializable]
    protected struct TabStyle
    {
        [SerializeField, WeakReference]
        private AssetReferenceMaterial _fontMaterial;
        [SerializeField]
        private Color _fontColour;
        [SerializeField]
        private int _fontSize;
        [SerializeField]
        private FontStyles _fontStyle;
        [SerializeField, WeakReference, Tooltip("If not set, the backing will be turned off")]
        private AssetReferenceSprite _backingSprite;
        [SerializeField]
        private float _height;

        public Material fontMaterial
        {
            get { return _fontMaterial.asset; }
        }

        public Color fontColour
        {
            get { return _fontColour; }
        }

        public int fontSize
        {
            get { return _fontSize; }
        }

        public FontStyles fontStyle
        {
            get { return _fontStyle; }
        }

        public Sprite backing
        {
            get { return _backingSprite.asset; }
        }

        public float height
        {
            get { return _height; }
        }
    }

    /// <summary>
    /// Base Enable changes state only when the value differs, but the style and lock are reapplied
    /// on every call from the resulting isEnabled, so Enable(true) on a selected tab resets it to
    /// the normal style.
    /// </summary>
    public override void Enable(bool value)
    {
        base.Enable(value);
        if (isEnabled)
        {
            SetTabStyle(_normalStyle);
            if (_disabledLock != null)
            {
                _disabledLock.enabled = false;
            }
        }
        else
        {
            SetTabStyle(_disabledStyle);
            if (_disabledLock != null)
            {
                _disabledLock.enabled = true;
            }
        }
    }

    private void SetTabStyle(TabStyle tabStyle)
    {
        // Only the height changes; the current width is kept.
        _tabTransform.sizeDelta = new Vector2(_tabTransform.sizeDelta.x, tabStyle.height);
        _buttonText.fontMaterial = tabStyle.fontMaterial;
        _buttonText.color = tabStyle.fontColour;
        _buttonText.autoSizeTextContainer = false;
        _buttonText.fontSize = tabStyle.fontSize;
        _buttonText.fontStyle = tabStyle.fontStyle;
        // A style whose backing resolves to null hides the image rather than showing it with no
        // sprite.
        _buttonImage.enabled = tabStyle.backing != null;
        _buttonImage.sprite = tabStyle.backing;
    }

    public override void Focus()
    {
        SetTabStyle(_selectedStyle);
        base.Focus();
    }

    public override void Blur()
    {
        SetTabStyle(_normalStyle);
        base.Blur();
    }
}
