/*
 * Mirrors one particle onto a sprite every frame: OnInitialize finds or adds the SpriteRenderer
 * that UpdateFromParticle writes to, and Update hands the view back once the particle is inactive.
 */
using Bellalin.Common.Models.Boards;
using UnityEngine;

namespace Bellalin.Unity.Assets.Boards
{
    /// <summary>
    /// One board particle: its sprite follows the particle's position, rotation, scale and
    /// opacity, and goes back to the pool once the particle has run out.
    /// </summary>
    public class BoardParticleView : ViewBase<IBoardParticle>
    {
        private SpriteRenderer spriteRenderer;

        protected override void OnInitialize()
        {
            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
            if (this.spriteRenderer == null)
            {
                this.spriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
            }

            this.UpdateFromParticle();
        }

        public void Update()
        {
            if (this.DataContext == null || this.IsDestroyed)
            {
                return;
            }

            // An inactive particle is soft-destroyed and skipped, so its transform is not updated
            // again.
            if (!this.DataContext.IsActive)
            {
                this.SoftDestroy();
                return;
            }

            this.UpdateFromParticle();
        }

        private void UpdateFromParticle()
        {
            IBoardParticle particle = this.DataContext;
            // Y and its offset are negated together because board Y grows downwards; e.g. Y 2 and
            // YOffset 0.5 give local y -2.5.
            this.transform.localPosition = new Vector3(particle.X, -(particle.Y + particle.YOffset), particle.Z + particle.ZOffset);
            this.transform.localEulerAngles = new Vector3(particle.XRotation, particle.YRotation, particle.ZRotation);
            this.transform.localScale = new Vector3(particle.Scale, particle.Scale, 1f);
            // Color is a struct, so the alpha is changed on a copy that is assigned back, keeping
            // the tint.
            Color color = this.spriteRenderer.color;
            color.a = particle.Opacity;
            this.spriteRenderer.color = color;
        }
    }
}
