/*
 * Fills one list entry with a business's icon sprite and display name.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewSeasonDialogBusinessItem : MonoBehaviour
{
    public void Initialize(BusinessData businessData)
    {
        this._icon.sprite = businessData.iconSprite;
        this._text.text = businessData.displayName;
    }
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private TMPro.TextMeshProUGUI _text;
}
