using UnityEngine;

namespace SoltaVex.Core
{
	public static class GeometryExtensions
	{
		/// <summary>
		/// The rect grown by amount on every side (shrunk for a negative amount).
		/// </summary>
		public static Rect Expand(this Rect rect, float amount)
		{
			return new Rect(rect.x - amount, rect.y - amount, rect.width + 2f * amount, rect.height + 2f * amount);
		}

		/// <summary>
		/// The rect moved by offset.
		/// </summary>
		public static Rect Offset(this Rect rect, Vector2 offset)
		{
			return new Rect(rect.position + offset, rect.size);
		}

		/// <summary>
		/// The point in the rect's normalized space, unclamped: (0,0) its min corner, (1,1) its max
		/// corner, beyond 0..1 outside it.
		/// </summary>
		public static Vector2 NormalizeWithin(this Vector2 point, Rect rect)
		{
			float x = rect.width != 0f ? (point.x - rect.x) / rect.width : 0f;
			float y = rect.height != 0f ? (point.y - rect.y) / rect.height : 0f;
			return new Vector2(x, y);
		}

		/// <summary>
		/// The translation part of the matrix.
		/// </summary>
		public static Vector3 GetTranslation(this Matrix4x4 matrix)
		{
			return matrix.MultiplyPoint3x4(Vector3.zero);
		}
	}
}
