/*
 * Shows a map-screen character under an image once the player has unlocked it, and keeps that
 * image's marker on the map notifications panel in step with ShouldShowNotification. Character
 * data is looked up from the map configuration by the serialized key on first use and cached until
 * Cleanup. Setup draws the character, syncs the notification, then subscribes to user and costume
 * events that redraw it. Cleanup removes the marker, unsubscribes and drops the cache, so a later
 * Setup resolves the data again. Subclasses hook in through Setup, Cleanup, HandleCostumeAdded and
 * ShouldShowNotification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapCharacter : MonoBehaviour
{
	[Header("Map Character Settings"), SerializeField] protected string _mapSettingsCharacterKey;
	[SerializeField] protected Image _mainCharacterImage;

	[NonSerialized] private CharacterData _characterData;

	public string mapSettingsCharacterKey { get { return _mapSettingsCharacterKey; } }
	public CharacterData characterData
	{
		get
		{
			// Only a found asset is cached; a failed lookup leaves the field null, so the lookup
			// is tried again on every access.
			if(_characterData == null)
			{
				AssetReferenceCharacterData characterAssetReference = DataManager.instance.mapConfigurationData.GetMapScreenCharacterForKey(_mapSettingsCharacterKey);
				if(characterAssetReference != null)
				{
					_characterData = characterAssetReference.asset;
				}
			}
			return _characterData;
		}
	}
	public Image mainCharacterImage { get { return _mainCharacterImage; } }

	public virtual void Setup()
	{
		UpdateCharacterDisplay();
		RefreshNotifications();
		try
		{
			UserData.current.onCharacterAdded += HandleCharacterAdded;
			// If characterData is null this line throws, the catch only logs a warning, and the
			// subscription below it is not made.
			characterData.onCostumeEquip += HandleCostumeEquipped;
			UserData.current.onContentChanged += HandleContentChanged;
		}
		catch(Exception)
		{
			Debug.LogWarning("There was an error displaying character");
		}
	}

	private void UpdateCharacterDisplay()
	{
		if(characterData != null)
		{
			// A missing or locked character hides the whole object, not just the image.
			if(UserData.current.IsUnlocked(UpgradeableType.Character, characterData))
			{
				// The small prefab is placed under the image's transform, and the returned object
				// is handed to HandleCostumeAdded for subclasses.
				GameObject costume = CostumeDisplay.AddAndScalePrefabToTransform(characterData.smallPrefab, _mainCharacterImage.transform, false);
				this.gameObject.SetActive(true);
				HandleCostumeAdded(costume);
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}

	protected virtual void HandleCostumeAdded(GameObject costumeGameObject)
	{
		// empty
	}

	public virtual void Cleanup()
	{
		// Remove notification (if any)
		MapNotificationsPanel panel = ScreenManager.instance.mapScreen.notificationsPanel;
		// RemoveNotification indexes the panel's dictionary, which throws for an unregistered key,
		// so registration is checked first.
		if(panel != null && panel.IsNotificationRegistered(_mainCharacterImage))
		{
			panel.RemoveNotification(_mainCharacterImage);
		}

		UserData.current.onCharacterAdded -= HandleCharacterAdded;
		UserData.current.onContentChanged -= HandleContentChanged;
		// Reading characterData here may run the lookup again if it was never cached.
		if(characterData != null)
		{
			characterData.onCostumeEquip -= HandleCostumeEquipped;
		}
		// Clearing the cache makes the next Setup look the character up again.
		_characterData = null;
	}

	private void HandleCharacterAdded(Character character)
	{
		UpdateCharacterDisplay();
		RefreshNotifications();
	}

	/// <summary>
	/// A costume change only redraws; notification state is left as it was.
	/// </summary>
	private void HandleCostumeEquipped()
	{
		UpdateCharacterDisplay();
	}

	private void HandleContentChanged(UserData.Content newContent, UserData.Content oldContent)
	{
	}

	public void ShowSparkle()
	{
		GameObject mainCharacterGameObject = _mainCharacterImage.gameObject;
		// Activates the image even for a character that UpdateCharacterDisplay would hide as
		// locked.
		mainCharacterGameObject.SetActive(true);

		// Give it a costume if it isn't already.
		if(characterData != null)
		{
			CostumeDisplay.AddAndScalePrefabToTransform(characterData.smallPrefab, _mainCharacterImage.transform, false);
		}

		_mainCharacterImage.preserveAspect = true;

		RectTransform customerRectTransform = mainCharacterGameObject.GetComponent<RectTransform>();
		if(null != customerRectTransform)
		{
			// The sparkle is placed at the image's world position and sized from its local rect.
			ScreenManager.instance.mapScreen.ShowCharacterSparkle(mainCharacterGameObject.transform.position, customerRectTransform.rect);
		}
	}

	protected void RefreshNotifications()
	{
		MapNotificationsPanel panel = ScreenManager.instance.mapScreen.notificationsPanel;
		if(panel != null)
		{
			bool displayNotification = ShouldShowNotification();
			// Acts only when the wanted state differs, because the panel's AddNotification throws
			// on a duplicate key and RemoveNotification throws on a missing one.
			if(displayNotification != panel.IsNotificationRegistered(_mainCharacterImage))
			{
				if(displayNotification)
				{
					// The image is the notification key, this object is the scroll target, and the
					// image's RectTransform is the pin point.
					panel.AddNotification(_mainCharacterImage, this.gameObject, _mainCharacterImage.GetComponent<RectTransform>());
				}
				else
				{
					panel.RemoveNotification(_mainCharacterImage);
				}
			}
		}
	}

	protected virtual bool ShouldShowNotification()
	{
		// The base class never shows a notification; subclasses override this.
		return false;
	}
}
