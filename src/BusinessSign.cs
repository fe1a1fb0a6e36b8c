/*
 * Shows the sign image matching a business orientation and hides the other; any orientation other
 * than Left or Right leaves both images as they were.
 */
using UnityEngine;
using UnityEngine.UI;


public class BusinessSign :  MonoBehaviour
{
    [SerializeField]
    private Image _LeftSign;

    [SerializeField]
    private Image _RightSign;

    public void SetSign(MapPanelItem.BusinessOrientation direction)
    {
        if (direction == MapPanelItem.BusinessOrientation.Left)
        {
            _LeftSign.gameObject.SetActive(true);
            _RightSign.gameObject.SetActive(false);
        }
        if (direction == MapPanelItem.BusinessOrientation.Right)
        {
            _RightSign.gameObject.SetActive(true);
            _LeftSign.gameObject.SetActive(false);
        }
    }
}
