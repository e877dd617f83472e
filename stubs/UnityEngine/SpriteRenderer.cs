// Stand-in for UnityEngine (Unity is not on this machine): draws a sprite; nothing is drawn, sprite and colour are
// plain values.
namespace UnityEngine
{
	/// <summary>Draws a sprite: sprite and colour are plain values.</summary>
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;

		public override Bounds bounds
		{
			get
			{
				if (this.sprite == null)
				{
					return base.bounds;
				}
				Bounds local = this.sprite.bounds;
				Vector3 scale = this.transform.lossyScale;
				return new Bounds(this.transform.TransformPoint(local.center), Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))));
			}
		}
	}
}
