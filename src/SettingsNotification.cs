/*
 * Shows a settings message by setting its text, tinting the background by notification type and
 * playing the animator's Notification state. A missing reference is logged as a warning and
 * skipped, so the other steps still run.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsNotification : MonoBehaviour
{
    [SerializeField]
    private Color _errorColor;
    [SerializeField]
    private Color _warningColor;
    [SerializeField]
    private Color _feedbackColor;
    
    [SerializeField]
    private Image _backgroundImage;
    [SerializeField]
    private Text _textField;
    
    [SerializeField]
    private Animator _animator;

    public void ShowMessage(NotificationTypes type, string msg)
    {
        if (_textField)
        {
            _textField.text = msg;
        }
        else
        {
            Debug.LogWarning("Cannot show message text because text field is null");
        }

        // Starts as all-zero transparent black; each enum member has a case, so it is replaced
        // unless an undefined value is cast in.
        Color color = new Color();
        switch (type)
        {
            case NotificationTypes.ERROR:
                color = _errorColor;
                break;
            case NotificationTypes.WARNING:
                color = _warningColor;
                break;
            case NotificationTypes.FEEDBACK:
                color = _feedbackColor;
                break;
        }

        if (_backgroundImage)
        {
            _backgroundImage.color = color;
        }
        else
        {
            Debug.LogWarning("Cannot change background image because that image is null");
        }


        if (_animator)
        {
            _animator.Play("Notification");
        }
        else
        {
            Debug.LogWarning("Cannot change animator because it is null");
        }
    }

    public enum NotificationTypes 
    {
        ERROR,
        WARNING,
        FEEDBACK
    }
}
