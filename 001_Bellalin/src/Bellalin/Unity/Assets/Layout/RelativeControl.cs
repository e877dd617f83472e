namespace Bellalin.Unity.Assets.Layout
{
    using UnityEngine;

    /// <summary>
    /// This is a base class that fires off Layout functions when the Layout changes
    /// </summary>
    public class RelativeControl : MonoBehaviour
    {
        // We cheat a bit here - we just need to update if screen resolution changes, so we store those
        private float height;
        private float width;

        /// <summary>
        /// Makes the next Update run Scale and Position even when the size is unchanged.
        /// </summary>
        private bool forceUpdate;

        public void Layout()
        {
            // Applies the layout at once instead of waiting for the next frame.
            this.forceUpdate = true;
            this.Update();
        }

        // Use this for initialization
        public void Start()
        {
            this.Update();
        }

        // Update is called once per frame
        public void Update()
        {
            // Nothing is laid out until a LayoutManager exists; the stored size stays 0, so the
            // first frame after it appears lays out.
            if (null == LayoutManager.Instance)
            {
                return;
            }

            float currentHeight = LayoutManager.Instance.Height;
            float currentWidth = LayoutManager.Instance.Width;

            if (currentWidth != this.width
                || currentHeight != this.height
                || this.forceUpdate)
            {
                this.forceUpdate = false;
                this.height = currentHeight;
                this.width = currentWidth;

                // Scale runs before Position because subclasses position from the already scaled
                // renderer bounds.
                this.Scale(currentHeight, currentWidth);
                this.Position(currentHeight, currentWidth);
            }
        }

        /// <summary>
        /// Called to correct the scale of the control in the layout
        /// </summary>
        /// <param name="newHeight"></param>
        /// <param name="newWidth"></param>
        public virtual void Scale(float newHeight, float newWidth)
        {
        }

        /// <summary>
        /// Called to correct the position of the control in the layout
        /// </summary>
        /// <param name="newHeight"></param>
        /// <param name="newWidth"></param>
        public virtual void Position(float newHeight, float newWidth)
        {
        }
    }
}
