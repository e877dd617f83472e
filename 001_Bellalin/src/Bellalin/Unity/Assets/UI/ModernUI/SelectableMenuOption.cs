/*
 * Shows a sprite cursor behind this option only while IsSelected is true. Setup must run before
 * Update: it creates a centred Cursor child of the given size, makes it the first sibling so it
 * draws behind the other children, starts it hidden and copies this object's layer to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	class SelectableMenuOption : MonoBehaviour
	{
		Image background;

		public bool IsSelected
		{
			get;
			set;
		}

		public SelectableMenuOption()
		{
		}

		/// <summary>
		/// Each branch checks activeSelf first, so SetActive is called only when the selection
		/// actually changes.
		/// </summary>
		public void Update()
		{
			if(this.IsSelected && !this.background.gameObject.activeSelf) {
				this.background.gameObject.SetActive(true);
			}
			if(!this.IsSelected && this.background.gameObject.activeSelf) {
				this.background.gameObject.SetActive(false);
			}
		}

		public void Setup(int depth, Sprite spriteToUse, Vector2 sizeDelta)
		{
			// Setup Cursor
			var cursor = new GameObject();
			cursor.name = "Cursor";
			cursor.transform.SetParent(this.transform, false);
			var backgroundImage = cursor.AddComponent<Image>();
			backgroundImage.sprite = spriteToUse;
			backgroundImage.color = MenuOption.NormalFontColor;

			var c = Color.white;
			backgroundImage.color = c;
			background = backgroundImage;
			var rectTransform = cursor.GetComponent<RectTransform>();
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.sizeDelta = sizeDelta;

			rectTransform.SetAsFirstSibling();

			cursor.SetActive(false);

			background.gameObject.SetLayerRecursively(this.gameObject.layer);
		}

		public void SetDimensions(float x, float y)
		{
		}
	}
}
