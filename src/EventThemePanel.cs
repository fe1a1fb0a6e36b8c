/*
 * Themed panel that uses the event theme's panel sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class EventThemePanel : BaseEventThemePanel
{
	protected override Sprite ThemedPanel{ get{ return DataManager.instance.eventData.themeSettings.panelSprite; } }
}
