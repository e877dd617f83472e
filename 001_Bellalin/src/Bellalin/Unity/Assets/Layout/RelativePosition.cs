/*
 * Places the object at a fraction of the screen, with DesiredX and DesiredY measured from the
 * bottom left, and then nudges it so that its combined renderer bounds stay inside a margin of
 * MinX and MinY screen fractions. It inherits RelativeScale, so each layout pass runs Scale first
 * and then this Position with the same size. Screen and world conversions go through
 * LayoutManager.Instance.
 */
namespace Bellalin.Unity.Assets.Layout
{
    using UnityEngine;

    public class RelativePosition : RelativeScale
    {
        // 0,0 is bottom left
        public float DesiredX;
        public float DesiredY;
        public float MinX;
        public float MinY;

        public override void Position(float newHeight, float newWidth)
        {
            Vector3 loc = this.transform.localPosition;
            Vector3 pos = this.transform.position;

            float desiredScreenX = newWidth * this.DesiredX;
            float desiredScreenY = newHeight * this.DesiredY;

            Vector3 target = LayoutManager.Instance.ScreenToWorldPoint(desiredScreenX, desiredScreenY);

            // Subtracting the current world-minus-local offset turns the world target into a local
            // position. The z value is kept from the current local position.
            var targetPos = new Vector3(
                target.x - (pos.x - loc.x),
                target.y - (pos.y - loc.y),
                loc.z);

            this.transform.localPosition = targetPos;

            // The bounds start with zero size at the object's pivot, so the pivot is always inside
            // them, even with no renderers.
            Bounds bounds = new Bounds(this.transform.position, Vector3.zero);
            foreach (var rend in GetComponentsInChildren<Renderer>())
            {
                bounds.Encapsulate(rend.bounds);
            }

            var min = LayoutManager.Instance.WorldToScreenPoint(bounds.min);
            var max = LayoutManager.Instance.WorldToScreenPoint(bounds.max);

            bool changed = false;
            float minXTarget = newWidth * this.MinX;
            // Worked example: with width 1000 and MinX 0.05 the margin is 50 pixels. A left edge
            // at 30 moves the target right by 20. Only one side is corrected per axis, and the
            // left or bottom edge is checked first.
            if (min.x < minXTarget)
            {
                // Move right
                desiredScreenX += minXTarget - min.x;
                changed = true;
            }
            else if (max.x > (newWidth - minXTarget))
            {
                // move left
                desiredScreenX -= max.x - (newWidth - minXTarget);
                changed = true;
            }

            float minYTarget = newHeight * this.MinY;
            if (min.y < minYTarget)
            {
                // Move up
                desiredScreenY += minYTarget - min.y;
                changed = true;
            }
            else if (max.y > (newHeight - minYTarget))
            {
                // move down
                desiredScreenY -= max.y - (newHeight - minYTarget);
                changed = true;
            }

            if (changed)
            {
                // The second placement reuses pos and loc from before the first move, so the same
                // world-to-local offset is applied again.
                target = LayoutManager.Instance.ScreenToWorldPoint(desiredScreenX, desiredScreenY);
                targetPos = new Vector3(
                    target.x - (pos.x - loc.x),
                    target.y - (pos.y - loc.y),
                    loc.z);

                this.transform.localPosition = targetPos;
            }
        }
    }
}
