// Stand-in for Unity's Sprite: a rectangle of a texture with a pivot. Blank art: a sprite loaded as an asset
// carries only its name and size.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		[SerializeField] Texture2D _texture;
		[SerializeField] Rect _rect;
		[SerializeField] Vector2 _pivot;

		public Texture2D texture => _texture;
		public Rect rect => _rect;
		public Vector2 pivot => _pivot;

		// pivot is given normalized (0..1 of the rect), as in Unity; the property reports it in pixels
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite
			{
				_texture = texture,
				_rect = rect,
				_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				name = texture != null ? texture.name : ""
			};
	}
}
