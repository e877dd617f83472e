using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	/// <summary>
	/// Background of a menu entry in portrait mode: a "Background" image behind the entry that is
	/// always shown, dark while unselected and the selection sprite while IsSelected. Setup must
	/// run before Update.
	/// </summary>
	class PortraitMenuOptionBackground : MonoBehaviour
	{
		static readonly Color UnselectedColor = new Color(0, 0, 0, .6f);

		Image background;
		Sprite selectedSprite;

		public bool IsSelected
		{
			get;
			set;
		}

		public void Update()
		{
			if(this.IsSelected && this.background.sprite != this.selectedSprite) {
				this.background.sprite = this.selectedSprite;
				this.background.color = Color.white;
			}
			if(!this.IsSelected && this.background.sprite != null) {
				this.background.sprite = null;
				this.background.color = UnselectedColor;
			}
		}

		public void Setup(int depth, Sprite spriteToUse, Vector2 sizeDelta)
		{
			var go = new GameObject();
			go.name = "Background";
			go.transform.SetParent(this.transform, false);
			var image = go.AddComponent<Image>();
			image.color = UnselectedColor;
			this.background = image;
			this.selectedSprite = spriteToUse;

			var rectTransform = go.GetComponent<RectTransform>();
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.sizeDelta = sizeDelta;

			// As the first sibling, the background is drawn behind the option's other children.
			rectTransform.SetAsFirstSibling();

			// Copies this object's layer so the same camera renders the background.
			go.SetLayerRecursively(this.gameObject.layer);
		}

		/// <summary>
		/// Stretches the background to the entry's size.
		/// </summary>
		public void SetDimensions(float x, float y)
		{
			this.background.GetComponent<RectTransform>().sizeDelta = new Vector2(x, y);
		}
	}
}
