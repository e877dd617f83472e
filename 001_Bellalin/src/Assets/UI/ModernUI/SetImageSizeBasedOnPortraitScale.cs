/*
 * Only in portrait mode, and only when this object has an Image, Start scales this rect's size by
 * Constants.ScreenScale. It then records the result as the preferred size of a newly added
 * LayoutElement, so layout groups use the scaled size.
 */
using Bellalin.Unity.Assets;
using Bellalin.Unity.Assets.Layout;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.UI.ModernUI
{
	public class SetImageSizeBasedOnPortraitScale : MonoBehaviour
	{
		public void Start()
		{
			if(LayoutManager.Instance.IsInPortraitMode()) {
				var image = this.GetComponent<Image>();
				if(image != null) {
					var rectTransform = this.GetComponent<RectTransform>();
					rectTransform.sizeDelta *= Constants.ScreenScale;

					var layout = this.gameObject.AddComponent<LayoutElement>();
					layout.preferredWidth = rectTransform.sizeDelta.x;
					layout.preferredHeight = rectTransform.sizeDelta.y;

					// Only direct children are scaled, in both size and local position;
					// grandchildren are left alone and children without a RectTransform are
					// skipped.
					for(int i = 0; i < this.transform.childCount; i++) {
						rectTransform = this.transform.GetChild(i).GetComponent<RectTransform>();
						if(rectTransform != null) {
							rectTransform.sizeDelta *= Constants.ScreenScale;

							var lp = rectTransform.localPosition;
							rectTransform.localPosition = lp * Constants.ScreenScale;
						}
					}
				}
			}
		}
	}
}
