/*
 * Deactivates its GameObject at Start when the layout is narrower than MinimumWidth, shorter than
 * MinimumHeight, or in portrait while HideWhenPortrait is set.
 */
using Bellalin.Unity.Assets.Layout;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    public class HideWhenSmall : MonoBehaviour
    {
        public bool HideWhenPortrait = false;
        /// <summary>
        /// Zero or negative, as in the -1 default, turns that size check off.
        /// </summary>
        public float MinimumWidth = -1;
        public float MinimumHeight = -1;

        public void Start()
        {
            if ((MinimumWidth > 0 && MinimumWidth > LayoutManager.Instance.Width) ||
                (MinimumHeight > 0 && MinimumHeight > LayoutManager.Instance.Height) ||
                (HideWhenPortrait && LayoutManager.Instance.IsInPortraitMode()))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
