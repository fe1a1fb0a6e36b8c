/*
 * Reward-side business card for trades that fills only the icon, the name and a quantity.
 */
using UnityEngine;
using TMPro;

public class TradeRewardBusinessCardDisplay : NonInteractableBusinessCardDisplay, ITradableCardDisplay
{
    #region Inspector Data
	[SerializeField]
    private TextMeshProUGUI _quantityText;
    #endregion

    public override void Setup(IProgressData progressData)
    {
        // Unlike the tradable version, this Setup calls neither base.Setup nor Refresh and
        // subscribes to no events, so the progress widgets keep their prefab state.
        _businessData = DataManager.instance.GetDataFromCardType<BusinessData>(UpgradeableType.Business, progressData.GetLegacyCardType());
        _business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessData);
        _businessIcon.sprite = _businessData.GetDisplayIcon();
        _nameText.text = _businessData.displayName.ToUpper();
    }
        
    /// <summary>
    /// Empty; this class's Setup registers nothing.
    /// </summary>
    public override void Cleanup()
    {
    }

    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
}
