using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    /// <summary>
    /// Helpers for UI graphics (images and texts)
    /// </summary>
    public static class GraphicExtensions
    {
        /// <summary>
        /// Sets the alpha of the graphic's colour, keeping its RGB
        /// </summary>
        public static void SetOpacity(this Graphic graphic, float opacity)
        {
            Color color = graphic.color;
            color.a = opacity;
            graphic.color = color;
        }
    }
}
