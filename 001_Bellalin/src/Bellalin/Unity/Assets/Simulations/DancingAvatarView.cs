/*
 * Keeps a sprite renderer showing a dancing avatar each frame: the avatar's character index picks
 * a sprite from the shared DancingAvatars sprite array, and its IsVisible flag switches the
 * renderer on or off.
 */
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Unity.Assets.UI.ModernUI;
using UnityEngine;

namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// A player's dancing avatar: the character's sprite from the atlases, shown while the avatar
    /// is visible. Reads the avatar every frame.
    /// </summary>
    public class DancingAvatarView : ViewBase<DancingAvatar>
    {
        private SpriteRenderer spriteRenderer;

        protected override void OnInitialize()
        {
            this.SupportsReset = true;
            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
            // The object may come without a SpriteRenderer, so one is added here; Refresh can then
            // always set it.
            if (this.spriteRenderer == null)
            {
                this.spriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
            }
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
            Sprite[] sprites = Atlases.Instance.DancingAvatars;
            int characterIndex = this.DataContext.CharacterIndex;
            // With no array, or an index outside it, the sprite already shown stays instead of
            // throwing: index 4 with three sprites keeps the old one, while visibility is still
            // applied.
            if (sprites != null && characterIndex >= 0 && characterIndex < sprites.Length)
            {
                this.spriteRenderer.sprite = sprites[characterIndex];
            }
            this.spriteRenderer.enabled = this.DataContext.IsVisible;
        }
    }
}
