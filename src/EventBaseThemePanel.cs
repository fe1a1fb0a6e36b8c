/*
 * Themed panel that uses the event theme's base panel sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventBaseThemePanel : BaseEventThemePanel
{
	protected override Sprite ThemedPanel{ get{ return DataManager.instance.eventData.themeSettings.baseThemePanel; } }
}
