/*
 * Reward-side character card for trades. It keeps the base setup but leaves event handling,
 * cleanup and the card-count widget empty, adding only a quantity label.
 */
using UnityEngine;
using TMPro;

public class TradeRewardCharacterCardDisplay : NonInteractableCharacterCardDisplay, ITradableCardDisplay
{
    #region Inspector Data
    [SerializeField]
    private TextMeshProUGUI _quantityText;
    #endregion
    
    public override void Cleanup()
    {
    }

    protected override void SetEventHandlers()
    {
    }

    #region ITradableCardDisplay
    public void SetQuantity(double quantity)
    {
        // Shows a whole-number quantity; for example, 2.0 shows "x2".
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
    #endregion

    public override void UpdateCardCountWidget()
    {
    }
}
