using Bellalin.Common.Models.Lobby;
using UnityEngine;

namespace Bellalin.Unity.Assets.Lobby
{
    /// <summary>
    /// Base of the lobby slot views: a pooled view over one lobby slot that the lobby places with
    /// SetPosition, and that runs OnUpdate every frame while it has a slot.
    /// </summary>
    public abstract class SlotViewBase<T> : ViewBase<T>, ISlotView where T : class, ILobbySlot
    {
        public void SetPosition(Vector3 position)
        {
            this.transform.localPosition = position;
        }

        public void Update()
        {
            if (this.DataContext != null && !this.IsDestroyed)
            {
                this.OnUpdate();
            }
        }

        /// <summary>
        /// Runs each frame while the view shows a slot
        /// </summary>
        protected virtual void OnUpdate()
        {
        }
    }
}
