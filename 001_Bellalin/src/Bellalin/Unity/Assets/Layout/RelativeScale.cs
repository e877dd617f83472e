namespace Bellalin.Unity.Assets.Layout
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Scales uniformly so the renderers span DesiredWidth of the screen width, never past a local
    /// scale of 1.
    /// </summary>
    public class RelativeScale : RelativeControl
    {
        public float DesiredWidth = 1;

        public override void Scale(float newHeight, float newWidth)
        {
            //take the difference between our current scale and our desired scale (screenwidth * desiredwidth)
            //multiply by our delta scalar

            // and set it as the new scale factor on the instance

            Bounds bounds = new Bounds(this.transform.position, Vector3.zero);
            foreach (var rend in GetComponentsInChildren<Renderer>())
            {
                bounds.Encapsulate(rend.bounds);
            }

            var min = LayoutManager.Instance.WorldToScreenPoint(bounds.min);
            var max = LayoutManager.Instance.WorldToScreenPoint(bounds.max);

            var scale = this.transform.localScale;

            float delta = 1;
            // Example: width 1920 with DesiredWidth 0.5 targets 960 px; bounds 480 px wide give
            // delta 2 before parent correction.
            float actual = newWidth * this.DesiredWidth;
            float screenWidth = Math.Abs(max.x - min.x);
            // Zero-width bounds or a zero scale leave delta at 1.
            if (0 != screenWidth && 0 != scale.x)
            {
                delta = actual / screenWidth;
                // Divides out the parent's scale so the factor applies to local scale.
                float adjustmentRatio = this.transform.lossyScale.x / scale.x;

                delta /= adjustmentRatio;
            }

            //don't make things bigger than they are in the prefab
            if (scale.x * delta <= 1)
            {
                // Growing past 1 resets every axis to exactly 1, which drops any non-uniform
                // scale.
                scale.x *= delta;
                scale.y *= delta;
                scale.z *= delta;
            }
            else
            {
                scale = new Vector3(1, 1, 1);
            }

            this.transform.localScale = scale;
        }
    }
}
