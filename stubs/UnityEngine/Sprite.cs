// Stand-in for UnityEngine (Unity is not on this machine): a part of a texture to draw. Nothing is
// drawn; the sprite keeps its texture, rect and pivot, and its bounds follow from them.
namespace UnityEngine
{
	/// <summary>A rectangle of a texture with a pivot, measured in world units of pixelsPerUnit pixels.</summary>
	public sealed class Sprite : Object
	{
		Sprite()
		{
		}

		public Texture2D texture { get; private set; }

		public Rect rect { get; private set; }

		/// <summary>The pivot in pixels from the rect's lower-left corner.</summary>
		public Vector2 pivot { get; private set; }

		public float pixelsPerUnit { get; private set; } = 100f;

		/// <summary>The sprite's box in its own space (world units, around the pivot).</summary>
		public Bounds bounds
		{
			get
			{
				Vector2 size = this.rect.size / this.pixelsPerUnit;
				Vector2 center = (this.rect.size / 2f - this.pivot) / this.pixelsPerUnit;
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>A sprite over part of a texture; the pivot is given relative to the rect (0..1).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = new Sprite();
			sprite.name = texture != null ? texture.name : "";
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = Vector2.Scale(pivot, rect.size);
			sprite.pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}
	}
}
