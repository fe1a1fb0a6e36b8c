/*
 * Base tab: holds the content transform a tab group shows and hides, an enabled flag mirrored onto
 * the required Button, and events for enable, disable, focus and blur. Subclasses restyle in Focus
 * and Blur, then call base so the events still fire.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SingleTab : MonoBehaviour
{
    public Action OnEnabled;
    public Action OnDisabled;
    public Action OnFocus;
    public Action OnBlur;

    [SerializeField]
    protected Transform _tabDisplay;
    
    [NonSerialized]
    protected bool _isEnabled = true;

    public Transform tabDisplay => _tabDisplay;
    public bool isEnabled => _isEnabled;

    public virtual void Enable(bool value)
    {
        // Calls with the current value do nothing, so the events fire only on real changes.
        if (_isEnabled != value)
        {
            _isEnabled = value;

            var button = GetComponent<Button>();
            button.enabled = _isEnabled;

            if (_isEnabled)
            {
                OnEnabled?.Invoke();
            }
            else
            {
                OnDisabled?.Invoke();
            }
        }
    }

    public virtual void Focus()
    {
        OnFocus?.Invoke();
    }

    public virtual void Blur()
    {
        OnBlur?.Invoke();
    }
}
