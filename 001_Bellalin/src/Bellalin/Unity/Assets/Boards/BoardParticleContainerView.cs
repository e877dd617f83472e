using Bellalin.Common.Models.Boards;
using UnityEngine;

namespace Bellalin.Unity.Assets.Boards
{
    /// <summary>
    /// Shows the particles of a board (or of the overworld): each particle the container adds gets
    /// a pooled BoardParticleView under this object.
    /// </summary>
    public class BoardParticleContainerView : ViewBase<IBoardParticleContainer>
    {
        public GameObject ParticlePrefab;

        protected override void OnInitialize()
        {
        }

        public void Update()
        {
            if (this.DataContext == null || this.IsDestroyed)
            {
                return;
            }

            foreach (IBoardParticle particle in this.DataContext.GetNewParticlesAdded())
            {
                ViewFactory.CreateFromPool<IBoardParticle, BoardParticleView>(particle, this.ParticlePrefab, ViewType.BoardParticle, this.transform);
            }
        }

        public override void SoftDestroyChildren()
        {
            foreach (BoardParticleView view in this.GetComponentsInChildren<BoardParticleView>())
            {
                view.SoftDestroy();
            }
        }
    }
}
