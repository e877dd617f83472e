using System.Collections.Generic;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Games;
using Bellalin.Unity.Assets.Simulations;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    /// <summary>
    /// The lobby's dancing avatars: one view per avatar in Versus.DancingAvatars, placed by slot
    /// from left to right; a view goes when its avatar leaves the list.
    /// </summary>
    public class AvatarsView : ViewBase<Versus>
    {
        /// <summary>
        /// Distance between two neighbouring slots, in world units.
        /// </summary>
        private const float SlotSpacing = 4f;

        /// <summary>
        /// The number of slots across the screen.
        /// </summary>
        private const int SlotCount = 4;

        public GameObject DancingAvatarPrefab;

        private readonly Dictionary<DancingAvatar, GameObject> avatarViews = new Dictionary<DancingAvatar, GameObject>();

        protected override void OnInitialize()
        {
        }

        public void Update()
        {
            if (this.DataContext == null)
            {
                return;
            }

            foreach (DancingAvatar avatar in Versus.DancingAvatars)
            {
                GameObject view;
                if (!this.avatarViews.TryGetValue(avatar, out view) || view == null)
                {
                    view = ViewFactory.Create<DancingAvatar, DancingAvatarView>(avatar, this.DancingAvatarPrefab, this.transform);
                    this.avatarViews[avatar] = view;
                }
                view.transform.localPosition = new Vector3((avatar.Slot - (SlotCount - 1) / 2f) * SlotSpacing, view.transform.localPosition.y, view.transform.localPosition.z);
            }

            if (this.avatarViews.Count > Versus.DancingAvatars.Count)
            {
                var gone = new List<DancingAvatar>();
                foreach (KeyValuePair<DancingAvatar, GameObject> entry in this.avatarViews)
                {
                    if (!Versus.DancingAvatars.Contains(entry.Key))
                    {
                        gone.Add(entry.Key);
                    }
                }
                foreach (DancingAvatar avatar in gone)
                {
                    Destroy(this.avatarViews[avatar]);
                    this.avatarViews.Remove(avatar);
                }
            }
        }
    }
}
