/*
 * Stretches a PortraitTitleButton image over its parent, reaching 10 units past the top and
 * bottom, and starts it fully transparent so its owner can fade it in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    class LabelBackground: MonoBehaviour
    {
        /// <summary>
        /// Null until Start runs.
        /// </summary>
        public Image Image { get; private set; }

        public void Start()
        {
            RectTransform trans = gameObject.AddComponent<RectTransform>();
            trans.anchorMin = new Vector2(0, 0);
            trans.anchorMax = new Vector2(1, 1);
            trans.offsetMin = new Vector2(0, -10);
            trans.offsetMax = new Vector2(0, 10);

            Image image = gameObject.AddComponent<Image>();
            image.sprite = Atlases.Instance.PortraitTitleButton;
            Image = image;
            Image.CrossFadeAlpha(0, 0, true);
        }
    }
}
