// Stand-in for UnityEngine.UI (Unity is not on this machine): a UI image showing a sprite. Nothing is
// drawn; its sizes follow from the sprite (100 pixels per unit being the canvas reference).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }

		/// <summary>Sprite pixels per canvas pixel.</summary>
		float pixelsPerUnit
		{
			get { return this.sprite != null ? this.sprite.pixelsPerUnit / 100f : 1f; }
		}

		/// <summary>The sprite's width in canvas pixels (0 without a sprite).</summary>
		public float preferredWidth
		{
			get { return this.sprite != null ? this.sprite.rect.width / this.pixelsPerUnit : 0; }
		}

		/// <summary>The sprite's height in canvas pixels (0 without a sprite).</summary>
		public float preferredHeight
		{
			get { return this.sprite != null ? this.sprite.rect.height / this.pixelsPerUnit : 0; }
		}

		/// <summary>Sizes the rect to the sprite's own size.</summary>
		public void SetNativeSize()
		{
			if (this.sprite != null)
			{
				this.rectTransform.sizeDelta = new Vector2(this.preferredWidth, this.preferredHeight);
			}
		}
	}
}
