/*
 * Holds notification content as an asset and turns it into a cross-platform local notification,
 * localizing the text at conversion time. The body text is chosen per platform, and the Android
 * title and ticker are filled in on every platform. referenceName and notificationDuration are
 * exposed for the callers that schedule it.
 */
using UnityEngine;
using SoltaVex.Services.Localization;
using SoltaVex.Core;
using VoxelBusters.NativePlugins;

[CreateAssetMenu(menuName="Data/Notification Data")]
public class NotificationData : ScriptableObject
{
	[SerializeField]
	private LocalizableString _androidContent;
	[SerializeField]
	private LocalizableString _iosContent;

	[Header("Android Specific Properties")]
	[SerializeField]
	private LocalizableString _androidTitle;
	[SerializeField]
	private LocalizableString _androidTickerText;

	[Header("Notification Properties")]
	[SerializeField]
	private string _referenceName = string.Empty;
	[SerializeField]
	private string _soundName = string.Empty;
	[SerializeField]
	private SerializableTimeSpan _notificationDuration = SerializableTimeSpan.zero;

	// Properties
	public string referenceName	{ get { return _referenceName; } }
	/// <summary>
	/// Returns the stored span in whole seconds; the cast to long drops any fraction, so 90.7
	/// seconds gives 90.
	/// </summary>
	public long notificationDuration { get { return (long)_notificationDuration.totalSeconds; } }

	// Methods
	public CrossPlatformNotification ToCrossPlatformNotification()
	{
		CrossPlatformNotification notification = new CrossPlatformNotification();

		// Cross platform properties
		notification.SoundName = _soundName;
		// Only the iPhone player uses the iOS text; every other platform, the editor included,
		// gets the Android text.
		notification.AlertBody = (Application.platform == RuntimePlatform.IPhonePlayer ? _iosContent : _androidContent).GetLocalized();

		// Android specific properties
		var androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
		androidProperties.ContentTitle	= _androidTitle.GetLocalized();
		androidProperties.TickerText	= _androidTickerText.GetLocalized();
		notification.AndroidProperties	= androidProperties;

		return notification;
	}
}
