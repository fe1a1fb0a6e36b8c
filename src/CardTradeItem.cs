/*
 * Fills one card row of a trade or reward view. It shows the player's own upgradeable copy of the
 * card when one exists, otherwise the plain data asset. It prints the traded quantity, and in
 * reward view it hides the "you have" bar and label.
 */
using UnityEngine;
using TMPro;

public class CardTradeItem : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] private CardListItem _cardItem;
    [SerializeField] private TextMeshProUGUI _givesAmount;
    [SerializeField] private TextMeshProUGUI _youHaveLabel;
    [SerializeField] private GameObject _youHaveBar;
    #endregion // Serialized Fields

    #region Public Methods
    public void Setup(IProgressData dataAsset, double amount, bool isRewardView = false)
    {
        IUpgradeable upgradeableInstance = UserData.current.GetUpgradeableFromData(dataAsset, null);

        if (upgradeableInstance != null)
        {
            _cardItem.Setup(upgradeableInstance, null, true);
        }
        else
        {
            _cardItem.Setup(dataAsset);
        }
        
        // F0 rounds to a whole number, so an amount of 2.6 shows as "x3" and 4.0 shows as "x4".
        _givesAmount.text = string.Format("x{0:F0}", amount);

        if (isRewardView)
        {
            _youHaveBar.SetActive(false);
            _youHaveLabel.gameObject.SetActive(false);
        }
        else
        {
            _youHaveLabel.text = UILocalizationSettings.main.tradeDialogYouHaveText.GetLocalized();
        }
    }
    #endregion // Public Methods
}
