/*
 * Crate card for trades that adds a quantity label, rounded to a whole number and prefixed with
 * "x".
 */
using UnityEngine;
using TMPro;

public class TradableCrateCardDisplay : CrateCardDisplay, ITradableCardDisplay
{
    #region Inspector Data
    [SerializeField]
    private TextMeshProUGUI _quantityText;
    #endregion
    
    #region ITradableCardDisplay
    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
    #endregion
}
