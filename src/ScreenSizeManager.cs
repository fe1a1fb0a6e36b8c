using System;

using UnityEngine;

/// <summary>
/// Singleton class to detect the size of the game screen
/// </summary>
public class ScreenSizeManager : MonoBehaviour, IResettable
{
    #region Private Vars

    private static ScreenSizeManager _instance = null;

    private float _previousWidth = 0.0f;

    private float _previousHeight = 0.0f;

    #endregion

    #region Properties

    /// <summary>
    /// Access to the singleton instance
    /// </summary>
	public static ScreenSizeManager Instance
	{
		get { return _instance; }
	}

    #endregion

    #region Interface Methods

    void IResettable.Reset()
    {
        _instance = null;
        Destroy( gameObject );
    }

    #endregion

    #region Events

    /// <summary>
    /// Event that fires when the screen has changed size
    /// </summary>

    public event Action OnSizeChanged;
    
    #endregion

    #region Unity Methods

    private void Awake()
    {
        // A second instance stays alive but is not kept across loads or registered, and Instance
        // keeps pointing at the first.
        if( _instance == null )
        {
            _instance = this;
            DontDestroyOnLoad( gameObject );

            this.RegisterForReset();
        }
    }

	private void Update ()
    {
        int width = Screen.width;
        int height = Screen.height;

        // The previous size starts at 0 x 0, so the first Update with a subscriber reports a
        // change.
        if ( OnSizeChanged != null )
        {
            if (_previousWidth != width || _previousHeight != height)
            {
                OnSizeChanged();
            }
        }

        // The size is recorded even with no subscribers, so a listener added later hears only
        // about later changes.
        _previousWidth = width;
        _previousHeight = height;
	}

    #endregion
}
