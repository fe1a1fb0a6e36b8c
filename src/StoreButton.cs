/*
 * A MonoBehaviour that holds a serialized notification Image and exposes a public
 * CheckNotifications entry point.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreButton : MonoBehaviour
{
    #region Editor
    [SerializeField]
    Image _notificationImage;
    #endregion

    public void CheckNotifications()
    {
        
    }
}
