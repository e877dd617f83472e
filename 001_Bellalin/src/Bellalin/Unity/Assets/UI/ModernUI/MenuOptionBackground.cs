/*
 * Adds a child GameObject named "Background" to the row, holding an Image tinted black at 0.6
 * alpha. The child sits at (-4, 8) from the parent's origin, and a reference to the image is kept.
 */
using Bellalin.Unity.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    internal class MenuOptionBackground : MonoBehaviour
    {
        private Image background;

        public void Setup(int depth)
        {
            var go = new GameObject();
            go.name = "Background";
            go.transform.SetParent(this.transform, false);

            var image = go.AddComponent<Image>();
            image.color = MenuOption.NormalFontColor;
            image.transform.localScale = Vector3.one;

            var color = Color.black;
            color.a = .6f;
            image.color = color;

            background = image;

            go.transform.localPosition = new Vector3(-4f, 8f, 0);
        }

        public void SetDimensions(float x, float y)
        {
        }
    }
}
