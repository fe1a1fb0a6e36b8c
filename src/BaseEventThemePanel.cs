/*
 * Swaps the sibling Image's sprite between a themed sprite supplied by a subclass and the sprite
 * the Image started with. Start caches both, subscribes to the user's content-mode change event
 * and applies the choice once. Each later change reapplies it, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public abstract class BaseEventThemePanel : MonoBehaviour
{
	[SerializeField] bool _alwaysShowEventPanel;
	[SerializeField, HideInInspector] private Color _unthemedColor;
	
	private Image _themePanelImage;
	private Sprite _unthemedSprite;
	
	protected abstract Sprite ThemedPanel{ get; }

	void Start()
	{	
		_themePanelImage = GetComponent<Image>();	
		// Whatever sprite the Image holds when Start runs becomes the unthemed fallback.
		_unthemedSprite = _themePanelImage.sprite;
		
		UserData.current.onContentChanged += HandleContentModeChanged;
		
		UpdatePanel();
	}
	
	void OnDestroy()
	{
		UserData.current.onContentChanged -= HandleContentModeChanged;
	}
	
	private void HandleContentModeChanged(UserData.Content newMode, UserData.Content oldMode)
	{
		try
		{
			UpdatePanel();
		}
		catch(System.Exception e)
		{
			Debug.LogError("EventThemePanel.HandleContentModeChanged:\n" + e);
		}
	}

	private void UpdatePanel()
	{
		// assign our themed or unthemed sprite:
		// - if in event mode, assign event sprite
		// - if not, return to our background default sprite
		if(UserData.current.contentMode == UserData.Content.TimeLimitedEvent || _alwaysShowEventPanel)
			_themePanelImage.sprite = ThemedPanel;
		else
			_themePanelImage.sprite = _unthemedSprite;
	}
}
