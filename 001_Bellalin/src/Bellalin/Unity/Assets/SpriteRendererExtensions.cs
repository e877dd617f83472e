using UnityEngine;

namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// Helpers for sprite renderers.
    /// </summary>
    public static class SpriteRendererExtensions
    {
        /// <summary>
        /// Sets the alpha of the sprite's colour, keeping its RGB.
        /// </summary>
        public static void SetOpacity(this SpriteRenderer spriteRenderer, float opacity)
        {
            Color color = spriteRenderer.color;
            color.a = opacity;
            spriteRenderer.color = color;
        }
    }
}
