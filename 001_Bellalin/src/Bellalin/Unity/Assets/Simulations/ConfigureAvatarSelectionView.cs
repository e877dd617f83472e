using System;
using Bellalin.Common.Models.Lobby;
using Bellalin.Unity.Assets.Graphics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// The avatar picker of a lobby slot: shows the avatar being chosen, whether it is still
    /// locked, and where it is in the list of available avatars ("3/12"). Reads the selector every
    /// frame.
    /// </summary>
    public class ConfigureAvatarSelectionView : ViewBase<AvatarSelector>
    {
        public Image AvatarImage;
        public GameObject LockedIcon;
        public TMP_Text PositionText;

        protected override void OnInitialize()
        {
            this.SupportsReset = true;
            this.Refresh();
        }

        public void Update()
        {
            if (this.DataContext != null && !this.IsDestroyed)
            {
                this.Refresh();
            }
        }

        private void Refresh()
        {
            var avatar = this.DataContext.CurrentAvatar;
            this.AvatarImage.sprite = ProfileSpriteFactory.Instance.GetProfileSpriteForAvatarType(avatar);
            this.LockedIcon.SetActive(!this.DataContext.IsUnlocked(avatar));
            int position = Array.IndexOf(this.DataContext.AvailableAvatars, avatar) + 1;
            this.PositionText.text = string.Format("{0}/{1}", position, this.DataContext.AvailableAvatars.Length);
        }
    }
}
