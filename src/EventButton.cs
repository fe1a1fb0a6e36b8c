using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SoltaVex;

/// <summary>
/// Base class for all event buttons
/// </summary>
public abstract class EventButton : MonoBehaviour 
{
    private UnityAction _onClick;

/// <summary>
/// Called when this Event Button is initialized. 
/// </summary>
    protected abstract void OnInitialize();

/// <summary>
/// Initializes the specified Event Button. Accepts a function for onClick behavior.
/// </summary>
/// <param name="onClick">The on click actions</param>
    public void Initialize(UnityAction onClick)
    {
        _onClick = onClick;
        // Only the first Button found in children is wired. Without one, clicks never reach
        // _onClick, but OnInitialize still runs.
        Button button = GetComponentInChildren<Button>();
        
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClick);
        }
        
        OnInitialize();
    }
     
/// <summary>
/// Gets the event button.
/// </summary>
/// <returns>The event button.</returns>
    public Button GetEventButton()
    {
        return GetComponentInChildren<Button>();
    }

/// <summary>
/// Raises the button click event.
/// </summary>
    private void OnButtonClick()
    {
        // Clicks are dropped while an async dialog is loading, so no sound plays and _onClick is
        // not called.
        if (ScreenManager.instance.isLoadingAsyncDialog == false)
        {
            AudioClip clip = DataManager.instance.audioConfigurationData.openMenu.asset;
            Singleton<AudioController>.instance.PlayOneShot(clip, 1f);

            if (_onClick != null)
            {
                _onClick();
            }
        }
    }
}
