// Part of the Unity stand-in: screen capture and the system clipboard. Nothing is drawn, so a screenshot is a blank
// texture of the screen's size; the clipboard is a string kept in memory.
namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}
}
