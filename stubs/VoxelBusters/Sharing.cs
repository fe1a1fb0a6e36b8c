// Stand-in for VoxelBusters Native Plugins' sharing (VoxelBusters.NativePlugins: Sharing, ShareSheet, eShareResult):
// the device's share sheet opens and is closed at once; what it shares (text and picture size) is printed, as
// Application.OpenURL prints its address, and the last sheet shown is kept for a look.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eShareResult { CLOSED }

	public class ShareSheet
	{
		public string Text { get; set; }
		public Texture2D image { get; private set; }

		public void AttachImage(Texture2D texture)
		{
			image = texture;
		}
	}

	public class Sharing
	{
		public ShareSheet lastShown { get; private set; }

		public void ShowView(ShareSheet sheet, Action<eShareResult> onFinished)
		{
			lastShown = sheet;
			Console.Out.WriteLine("[Share] \"" + sheet.Text + "\"" + (sheet.image != null ? " and a picture " + sheet.image.width + "x" + sheet.image.height : ""));
			if (onFinished != null) onFinished(eShareResult.CLOSED);
		}
	}
}
