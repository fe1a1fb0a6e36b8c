/*
 * Base card for currency rewards. It holds the title, icon and backing image fields that
 * subclasses fill, and implements each ICardDisplay member as an empty virtual, so a subclass
 * overrides only what it needs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CurrencyCardDisplay : CardDisplayBase, ICardDisplay
{
    /// <summary>
    /// Inspector pair of a currency and the colour to use for it. The defaults are Currency.None
    /// and black, and both values are read-only at run time.
    /// </summary>
    [Serializable]
    protected class CurrencyColor
    {
        [SerializeField]
        private UserData.Currency _currency = UserData.Currency.None;
        public UserData.Currency currency
        {
            get { return _currency; }
        }
        [SerializeField]
        private Color _color = Color.black;
        public Color color
        {
            get { return _color; }
        }
    }

    #region Inspector Data
    [SerializeField]
    protected TextMeshProUGUI _titleText;
    
    [SerializeField]
    protected Image _currencyIconImage;
    
    [SerializeField]
    protected Image _cardBackingImage;
    #endregion
    
    #region ICardDisplay
    public virtual void Setup(IProgressData progressData)
    {
    }

    public virtual void Cleanup()
    {
    }

    public virtual void OnScreenEnter()
    {
    }

    public virtual void Refresh()
    {
    }

    public virtual void SetAffordableNotificationState(bool state)
    {
    }

    public virtual void SetNewNotificationState(bool state)
    {
    }

    /// <summary>
    /// These explicit implementations return this component's own GameObject and Transform.
    /// </summary>
    GameObject ICardDisplay.gameObject
    {
        get { return this.gameObject; }
    }

    Transform ICardDisplay.transform
    {
        get { return this.transform; }
    }
    #endregion

}
