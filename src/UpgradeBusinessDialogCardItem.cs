/*
 * Shows a card icon with the owned count against a required count, e.g. 4 owned of 10 needed reads
 * "4/10".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBusinessDialogCardItem : MonoBehaviour
{
    [SerializeField] Image _icon;
    [SerializeField] TextMeshProUGUI _text;

    public void Setup( IProgressData dataAsset, int amountRequired )
    {
        _icon.sprite = dataAsset.GetDisplayIcon();
        _text.text = string.Format( "{0}/{1}", UserData.current.cards.GetCardAmount( dataAsset.GetLegacyCardType() ), amountRequired );
    }
}
