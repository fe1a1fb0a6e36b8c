/*
 * Shows a loading dialog that switches the player between main park and event content. It loads or
 * unloads the event costume bundle and then runs a two-second progress bar. The content mode flips
 * halfway through the bar, after which the completion callback runs and the dialog closes itself.
 */
using System;
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventLoadingDialog : DialogBase
{
	[SerializeField] private RectTransform _eventBackgroundContainer = null;
	[SerializeField] private TextMeshProUGUI _titleText = null;
    [SerializeField] private TextMeshProUGUI _loadingText = null;
    [SerializeField] private TextMeshProUGUI _loadingMessageText = null;
	[SerializeField] private TextMeshProUGUI _loadingProgressText = null;
	[SerializeField] private Image _loadingProgressImage = null;
    /// <summary>
    /// Called once loading finishes, just before closing; may be null.
    /// </summary>
    private Action _onComplete;
    
    public void Initialize(string loadingMessage, Action onComplete)
    {
        _onComplete = onComplete;
	    var eventLocalization = DataManager.instance.eventData.localizationSettings;
	    _titleText.text = eventLocalization.displayName;
        _loadingText.text = eventLocalization.loading;
        _loadingMessageText.text = loadingMessage;
        if (_eventBackgroundContainer != null)
        {
	        var eventBackground = DataManager.instance.eventData.themeSettings.leaderboardBackgroundPrefab;
	        if (eventBackground != null)
	        {
		        Instantiate(eventBackground, _eventBackgroundContainer);
	        }
        }
        // Permanent means the player is in the main park, so this load enters the event. Any other mode
        // loads back to permanent content.
        if (UserData.current.contentMode == UserData.Content.Permanent)
        {
			StartCoroutine(FakeLoad(UserData.Content.TimeLimitedEvent));
        }
        else
        {
			StartCoroutine(FakeLoad(UserData.Content.Permanent));
        }
    }

	private IEnumerator FakeLoad(UserData.Content contentType)
    {
	    switch (contentType)
	    {
		    case UserData.Content.Permanent:
			    AssetManager.Instance.UnloadBundleAssets("eventcostumes");
			    break;
		    case UserData.Content.TimeLimitedEvent:
			    // Only entering the event waits on the bundle load. Leaving unloads without
			    // waiting.
			    yield return AssetManager.Instance.LoadBundle("eventcostumes", null, UnityEngine.Debug.LogException);
			    break;
	    }
        
	    var timer = 0f;
	    while (timer < 1)
	    {
		    // Progress is timer / 2, so the bar covers 0 to about 1 across the two one-second
		    // phases.
		    UpdateLoadingGraphics(timer / 2f);
		    timer += Time.deltaTime;
		    yield return null;
	    }
        
	    // Content mode changes at the midpoint, when timer first reaches 1 and the bar shows about
	    // 50%.
	    UserData.current.contentMode = contentType;
        
	    while (timer < 2)
	    {
		    UpdateLoadingGraphics(timer / 2f);
		    timer += Time.deltaTime;
		    yield return null;
	    }

        _onComplete?.Invoke();
        Close();
    }
    
	private void UpdateLoadingGraphics(float progress)
	{
		_loadingProgressImage.fillAmount = progress;
		// The percentage is truncated, so progress 0.456 shows 45%.
		_loadingProgressText.text = String.Format("{0}%", ((int) (progress * 100)));
	}
	
	/// <summary>
	/// Does nothing, so the back button does not interrupt loading in this dialog.
	/// </summary>
	protected override void HandleBackButtonPressed()
	{
	}
}
