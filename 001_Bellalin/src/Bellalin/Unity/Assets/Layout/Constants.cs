using UnityEngine;

namespace Bellalin.Unity.Assets.Layout
{
    /// <summary>
    /// Sizes shared by the menus. ScreenScale follows the screen's density (1 at 96 dpi, 2 at
    /// 192 dpi); in portrait mode menus are drawn at that scale, in landscape at 1.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Font size of titles and title commands; a menu row is this tall.
        /// </summary>
        public const float FontSize = 60f;

        /// <summary>
        /// Font size of ordinary options such as the footer's back prompt.
        /// </summary>
        public const float OptionFontSize = 36f;

        /// <summary>
        /// Width of a menu in portrait mode.
        /// </summary>
        public const float PortraitMenuWidth = 1000f;

        public static float ScreenScale
        {
            get { return LayoutManager.GetScale(); }
        }

        public static float PortraitMenuScale
        {
            get { return LayoutManager.Instance != null && LayoutManager.Instance.IsInPortraitMode() ? ScreenScale : 1f; }
        }
    }
}
