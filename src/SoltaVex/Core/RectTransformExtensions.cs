using UnityEngine;

namespace SoltaVex.Core
{
	public static class RectTransformExtensions
	{
		/// <summary>
		/// The rect the RectTransform covers in world space (the bounds of its four world corners).
		/// </summary>
		public static Rect GetWorldRect(this RectTransform rectTransform)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			return GetBounds(corners);
		}

		/// <summary>
		/// The rect the RectTransform covers on screen, as seen by the camera (null: screen space).
		/// </summary>
		public static Rect GetScreenRect(this RectTransform rectTransform, Camera camera)
		{
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			for (int i = 0; i < corners.Length; i++)
			{
				corners[i] = RectTransformUtility.WorldToScreenPoint(camera, corners[i]);
			}
			return GetBounds(corners);
		}

		/// <summary>
		/// The move that brings this rect's centre onto the source rect's centre, in world space.
		/// </summary>
		public static Matrix4x4 GetRectTransformFitMatrix(this RectTransform rectTransform, RectTransform source)
		{
			Vector2 translation = source.GetWorldRect().center - rectTransform.GetWorldRect().center;
			return Matrix4x4.TRS(translation, Quaternion.identity, Vector3.one);
		}

		private static Rect GetBounds(Vector3[] corners)
		{
			Vector2 min = corners[0];
			Vector2 max = corners[0];
			for (int i = 1; i < corners.Length; i++)
			{
				min = Vector2.Min(min, corners[i]);
				max = Vector2.Max(max, corners[i]);
			}

			return new Rect(min, max - min);
		}
	}
}
