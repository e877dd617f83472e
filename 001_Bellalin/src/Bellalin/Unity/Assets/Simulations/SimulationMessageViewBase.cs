using Bellalin.Common.Models.Simulations;
using UnityEngine;

namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// Base of the views of a simulation's messages (speech bubbles and the like): the child named
    /// "Background" is fitted around the message's content, and the view goes back to the pool
    /// once the message has faded out.
    /// </summary>
    public abstract class SimulationMessageViewBase : ViewBase<SimulationMessage>
    {
        /// <summary>
        /// Gets the height of the content
        /// </summary>
        protected abstract float Height { get; }

        /// <summary>
        /// Gets the margin added above and below the content
        /// </summary>
        protected abstract float YOffset { get; }

        /// <summary>
        /// Gets the centre of the content, in world space
        /// </summary>
        protected abstract Vector3 Center { get; }

        public void Update()
        {
            if (this.DataContext == null || this.IsDestroyed)
            {
                return;
            }

            this.OnUpdate();
            if (this.DataContext.IsGone)
            {
                this.SoftDestroy();
            }
        }

        /// <summary>
        /// Runs each frame while the message is shown
        /// </summary>
        protected virtual void OnUpdate()
        {
        }

        protected override void OnInitialize()
        {
            // The background is centred on the content and as tall as it plus the margins.
            Transform background = this.transform.FindChild("Background");
            if (background != null)
            {
                Vector3 center = this.Center;
                background.position = new Vector3(center.x, center.y, background.position.z);
                Vector3 scale = background.localScale;
                scale.y = this.Height + 2f * this.YOffset;
                background.localScale = scale;
            }

            // The message fades in from nothing.
            this.GameObjectPlus.SetOpacity(this.DataContext.Opacity);
        }
    }
}
